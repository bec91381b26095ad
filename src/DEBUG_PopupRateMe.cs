/*
 * Queues the rate-us popup on demand, for testing.
 */
using UnityEngine;

public class DEBUG_PopupRateMe : MonoBehaviour
{
    public void PopupRateMe()
    {
        PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.RateUsEnjoy);
    }
}
