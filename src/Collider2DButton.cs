/*
 * Makes a 2D collider act as a tap button. While enabled it listens to InputHandler's touch events
 * and converts touch positions through the tank camera. A press counts only inside the collider,
 * and OnClick fires, with a click sound, only if the release is inside too.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Collider2DButton : MonoBehaviour
{
    [SerializeField]
    private Collider2D col;
    public bool shouldIgnoreUI;

    [SerializeField]
    private UnityEvent OnClick;

    private bool touchDown;

    public bool interactable = true;

    void OnEnable()
    {
        InputHandler.onTouchDown += OnTouchDown;
        InputHandler.onTouchUp += OnTouchRelease;
    }

    void OnDisable()
    {
        InputHandler.onTouchDown -= OnTouchDown;
        InputHandler.onTouchUp -= OnTouchRelease;
    }

    void OnTouchDown()
    {
        // Unless shouldIgnoreUI is set, a press over any UI object, checked for pointer 0 and the
        // default pointer, is ignored.
        if (shouldIgnoreUI || 
            (!EventSystem.current.IsPointerOverGameObject(0) && !EventSystem.current.IsPointerOverGameObject()))
        {
            if (interactable)
            {
                var pos = InputHandler.GetTouchPos();
                if (col.OverlapPoint(FishTank.instance.cam.ScreenToWorldPoint(pos)))
                {
                    touchDown = true;
                }
            }
        }
    }

    void OnTouchRelease()
    {
        if (interactable)
        {
            if (touchDown)
            {
                var pos = InputHandler.GetTouchPos();
                if (col.OverlapPoint(FishTank.instance.cam.ScreenToWorldPoint(pos)))
                {
                    if (OnClick != null)
                        OnClick.Invoke();
                    AudioController.Play("UI_Select");
                }
            }
        }
        // Cleared on every release, so a later release cannot fire on an old press.
        touchDown = false;
    }
}
