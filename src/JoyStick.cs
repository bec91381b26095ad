/*
 * Shows an on-screen thumbstick while a touch is held and turns the drag into an axis of length at
 * most 1, broadcast through OnAxisChange. Start subscribes to touch down, move and up and
 * OnDestroy unsubscribes; touch down shows the stick and records where the touch began, moves
 * update the knob and axis, and touch up hides the stick and sends a zero axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoyStick : MonoBehaviour
{

    public delegate void AxisChange(Vector2 axis);
    public static AxisChange OnAxisChange = null;

    [SerializeField]
    private RectTransform foregroundJoystick;
    [SerializeField, Range(0f, 1f)]
    private float maxRangeFromCentre;

    [SerializeField, Range(0f, 1f)]
    private float maxScreenPos;

    private RectTransform m_trans;

    private Vector2 screenRes;
    private Vector2 movementRect;

    private Vector2 thumbstickAnchor;
    private Vector2 foreGroundThumbstickAnchor;
    private Vector2 touchStart;

    public static JoyStick instance;

    private Vector2 realAxis = new Vector2();

    void Awake() {
        instance = this;
    }
    // Use this for initialization
    void Start ()
    {
        m_trans = GetComponent<RectTransform>();

        screenRes.x = Screen.width;
        screenRes.y = Screen.height;

        InputHandler.onTouchMove += UpdateJoystick;
        InputHandler.onTouchUp += DisableThumbstick;
        InputHandler.onTouchDown += EnableThumbstick;

        gameObject.SetActive(false);

        movementRect = foregroundJoystick.parent.GetComponent<RectTransform>().rect.size * 0.5f;
    }

    void OnDestroy()
    {
        InputHandler.onTouchMove -= UpdateJoystick;
        InputHandler.onTouchUp -= DisableThumbstick;
        InputHandler.onTouchDown -= EnableThumbstick;
    }

    public void ForceJoystickValue(Vector2 dir) {
        // The start point shifts away from dir by half the screen size per axis, so the next move
        // reads as a drag toward dir.
        touchStart -= IcyUtils.ScaleVec(dir, screenRes) * 0.5f;
    }

    void UpdateJoystick(Vector2 startPos, Vector2 currentPos)
    {
        thumbstickAnchor.x = (touchStart.x / screenRes.x);
        thumbstickAnchor.y = (touchStart.y / screenRes.y);
        
        // Touches starting in the top maxScreenPos fraction of the screen hide the stick and send
        // no axis.
        if (thumbstickAnchor.y > 1-maxScreenPos)
        {
            gameObject.SetActive(false);
            return;
        }

        // Offset from the touch start, measured in half-sizes of the knob's parent.
        foreGroundThumbstickAnchor.x = ((currentPos.x - touchStart.x) / movementRect.x);
        foreGroundThumbstickAnchor.y = ((currentPos.y - touchStart.y) / movementRect.y);

        float magnitude = foreGroundThumbstickAnchor.magnitude;

        // Dragging past 1.5 times the range moves the start point toward the finger by the
        // overshoot.
        if (magnitude > maxRangeFromCentre * 1.5f) {
            touchStart += Vector2.Scale(foreGroundThumbstickAnchor.normalized *(magnitude - maxRangeFromCentre*1.5f),foregroundJoystick.rect.size);
        }

        foreGroundThumbstickAnchor = Vector2.ClampMagnitude(foreGroundThumbstickAnchor, maxRangeFromCentre);
        // Dividing by the range maps the clamped offset to length 0 to 1; a drag of half the range
        // gives 0.5.
        realAxis = foreGroundThumbstickAnchor / maxRangeFromCentre;

        // Anchors are fractions of the parent, so adding 0.5 centres the knob when the offset is
        // zero.
        foreGroundThumbstickAnchor.x += 0.5f;
        foreGroundThumbstickAnchor.y += 0.5f;

        foregroundJoystick.anchorMin = foreGroundThumbstickAnchor;
        foregroundJoystick.anchorMax = foreGroundThumbstickAnchor;

        if (OnAxisChange != null)
        {
            OnAxisChange(realAxis);
        }
    }

    void DisableThumbstick()
    {
        gameObject.SetActive(false);
        realAxis.x = 0;
        realAxis.y = 0;

        if (OnAxisChange != null)
        {
            OnAxisChange(realAxis);
        }
    }

    void EnableThumbstick()
    {
        gameObject.SetActive(true);

        touchStart = InputHandler.GetTouchPos();
    }
}
