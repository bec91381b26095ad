/*
 * Polls Unity's touches each frame and rebroadcasts them as static events that any code can
 * subscribe to without a reference to the component. Update first checks the newest touch. If that
 * touch has just begun, it fires any callback registered through OnTouchNDown for the current
 * number of touches. It then follows only the touch whose fingerId is 0, storing it in static
 * state that IsTouching, GetTouchInfo and GetTouchPos read back. Began, Ended or Canceled, Moved,
 * and the held phases of that touch drive onTouchDown, onTouchUp, onTouchMove and
 * onTouchMoveDelta, and onTouchPersist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InputHandler : MonoBehaviour
{
    public static InputHandler instance = null;

    public static Action onTouchDown;
    public static Action onTouchUp;
    public static Action onTouchPersist;
    public static Action onDoubleTap;

    public static Action<Vector2, Vector2> onTouchMove;
    public static Action<Vector2> onTouchMoveDelta;

    /// <summary>
    /// Handlers keyed by the number of simultaneous touches; filled only through OnTouchNDown.
    /// </summary>
    static Dictionary<int, Action> onTouchNDown = new Dictionary<int, Action>();

    static Touch touchZero;
    Touch testTouch;

    void Awake( )
    {
        instance = this;
    }

    static Vector2 touchStart = Vector2.zero;
    static Vector2 lastPos = Vector2.zero;
    static bool found = false;

    float currentTouchStart = 0.0f;
    float lastTouchStart = 0.0f;
    public float doubleTapTime;

    void Update( )
    {
        if ( Input.touchCount > 0 ) {
            // The newest touch decides the count event, so a second finger landing fires the
            // handler stored under 2.
            Touch testTouch = Input.GetTouch( Input.touchCount - 1 );

            //new touch!
            if ( testTouch.phase == TouchPhase.Began &&
            onTouchNDown.ContainsKey( Input.touchCount ) ) {
                onTouchNDown[Input.touchCount]( );
            }
        }

        // Cleared every frame so IsTouching turns false as soon as finger 0 is gone.
        found = false;

        //find correct touch
        for ( int i = 0; i < Input.touchCount; i++ ) {
            testTouch = Input.GetTouch( i );

            //if we find the first touch then set it to the current touch
            if ( testTouch.fingerId == 0 ) {
                touchZero = testTouch;
                found = true;
                break;
            }
        }

        // Without finger 0 no single-touch event fires, even while other fingers are down.
        if ( found == false ) {
            return;
        }


        if ( touchZero.phase == TouchPhase.Began ) {
            if ( onTouchDown != null ) {
                onTouchDown( );
            }

            lastTouchStart = currentTouchStart;
            currentTouchStart = Time.time;

            // Compares this start with the previous one. For example, with doubleTapTime 0.3 and
            // starts at 5.0 and 5.2, the gap of 0.2 fires onDoubleTap right after onTouchDown.
            if ( currentTouchStart - lastTouchStart < doubleTapTime && onDoubleTap != null ) {
                onDoubleTap( );
            }

            // Kept as the first argument of onTouchMove until the next touch begins.
            touchStart = touchZero.position;
        } else if ( touchZero.phase == TouchPhase.Ended || touchZero.phase == TouchPhase.Canceled ) {
            if ( onTouchUp != null ) {
                onTouchUp( );
            }

        } else {
            if ( touchZero.phase == TouchPhase.Moved ) {
                if ( onTouchMove != null ) {
                    onTouchMove( touchStart, touchZero.position );
                }

                if ( onTouchMoveDelta != null ) {
                    onTouchMoveDelta( touchZero.deltaPosition );
                }


            }

            // Runs for Moved and Stationary frames alike, after any move events.
            if ( onTouchPersist != null ) {
                onTouchPersist( );
            }
        }

    }

    public static bool IsTouching( )
    {
        return found;
    }

    public static Touch GetTouchInfo( )
    {
        return touchZero;
    }

    public static Vector2 GetTouchPos( )
    {
        return touchZero.position;
    }



    /// <summary>
    /// A repeated n chains the new handler with +=, so the same delegate added twice runs twice.
    /// </summary>
    public static void OnTouchNDown( int n, Action func )
    {
        if ( onTouchNDown.ContainsKey( n ) == false ) {
            onTouchNDown.Add( n, func );
        } else {
            onTouchNDown[n] += func;
        }
    }


}
