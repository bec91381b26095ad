/*
 * Fires OnEvent once on press, then again and again while the pointer stays down and inside. The
 * wait before each repeat is read from the timeBetweenEvents curve at the number of repeats so
 * far. Releasing, leaving or ForceCancel stops it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PressAndHoldButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    [SerializeField]
    UnityEvent OnEvent;

    [SerializeField]
    AnimationCurve timeBetweenEvents;

    /// <summary>
    /// Positive means held; ResetSettings sets it to -1 so Update stops counting.
    /// </summary>
    float timeButtonHeldFor = 0;
    int eventsCalled = -1;

    private void Update()
    {
        if (timeButtonHeldFor > 0)
        {
            timeButtonHeldFor += Time.deltaTime;
            // With curve values 0.5 at 0 and 0.2 from 1 on, repeats come about 0.49 s after the
            // press and then every 0.2 s. Subtracting instead of zeroing keeps the leftover time.
            if (timeButtonHeldFor >= timeBetweenEvents.Evaluate(eventsCalled))
            {
                timeButtonHeldFor -= timeBetweenEvents.Evaluate(eventsCalled);
                InvokeEvent();
            }
        }
    }

    public void ForceCancel()
    {
        ResetSettings();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        ResetSettings();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ResetSettings();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        InvokeEvent();
        // InvokeEvent has just raised it from -1 to 0; setting it again makes repeats always start
        // at curve position 0.
        eventsCalled = 0;
        // A small positive value switches on the Update timer, which is why the first wait is 0.01
        // s shorter than the curve value.
        timeButtonHeldFor = .01f;
    }

    void InvokeEvent()
    {
        OnEvent.Invoke();
        ++eventsCalled;
    }

    void ResetSettings()
    {
        timeButtonHeldFor = -1;
        eventsCalled = -1;
    }
}
