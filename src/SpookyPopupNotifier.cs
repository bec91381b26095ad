/*
 * Component with a public popup method that is empty, so calling it does nothing.
 */
using UnityEngine;

public class SpookyPopupNotifier : MonoBehaviour
{
    public void ShowSecondPopup()
    {
    }
}
