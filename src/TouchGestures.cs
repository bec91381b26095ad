/*
 * Reads the first touch each frame and names the gesture. While the finger is down the gesture is
 * Dragging. On the frame it lifts, a move that took at most maxSwipeTime and went at least
 * minSwipeDistance (a fraction of the screen width) mostly sideways is a swipe: SwipeLeft when the
 * finger moved left, SwipeRight when it moved right. touchDownTime and touchUpTime hold when the
 * last touch began and ended.
 */
using System;
using UnityEngine;

[Serializable]
public class TouchGestures
{
    public enum GestureTypes
    {
        None,
        Dragging,
        SwipeLeft,
        SwipeRight
    }

    [SerializeField]
    private float maxSwipeTime = 0.5f;
    [Header("Fraction of the screen width")]
    [SerializeField]
    private float minSwipeDistance = 0.1f;

    [NonSerialized]
    public float touchDownTime;
    [NonSerialized]
    public float touchUpTime;

    private Vector2 touchStartPos;
    private bool touching;

    public GestureTypes UpdateGestures()
    {
        if (Input.touchCount == 0)
        {
            // A touch that vanished without an Ended phase counts as lifted where it was.
            if (touching)
            {
                touching = false;
                touchUpTime = Time.time;
            }
            return GestureTypes.None;
        }

        Touch touch = Input.GetTouch(0);
        switch (touch.phase)
        {
            case TouchPhase.Began:
                touching = true;
                touchDownTime = Time.time;
                touchStartPos = touch.position;
                return GestureTypes.Dragging;

            case TouchPhase.Ended:
            case TouchPhase.Canceled:
                if (!touching)
                    return GestureTypes.None;
                touching = false;
                touchUpTime = Time.time;
                return touch.phase == TouchPhase.Ended ? GetSwipe(touch.position - touchStartPos) : GestureTypes.None;

            default:
                return touching ? GestureTypes.Dragging : GestureTypes.None;
        }
    }

    private GestureTypes GetSwipe(Vector2 move)
    {
        if (touchUpTime - touchDownTime > maxSwipeTime)
            return GestureTypes.None;
        if (Mathf.Abs(move.x) < minSwipeDistance * Screen.width || Mathf.Abs(move.x) < Mathf.Abs(move.y))
            return GestureTypes.None;
        return move.x < 0 ? GestureTypes.SwipeLeft : GestureTypes.SwipeRight;
    }
}
