/*
 * Forwards UI events to RateUsPanel.instance and queues the RateUsPrompt popup, so buttons need no
 * direct reference to those objects.
 */
using UnityEngine;

public class RateUsNotifier : MonoBehaviour
{
    public void Rate()
    {
        RateUsPanel.instance.Rate();
    }

    public void ScheduleNextPopup()
    {
        RateUsPanel.instance.ScheduleNextPopup();
    }

    public void OpenRatePrompt()
    {
        PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.RateUsPrompt);
    }
}
