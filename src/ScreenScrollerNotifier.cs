/*
 * Goes on a control inside a scroll page. When disableOnDrag is set, pressing or dragging the
 * control clears ScreenScroller.Instance.scrollEnabled, and releasing it or ending the drag sets
 * it again, so the control's own drags don't change pages. ScreenScroller.Instance must exist
 * before any of these events arrive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScreenScrollerNotifier : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    bool disableOnDrag = false;

    public void OnBeginDrag(PointerEventData data)
    {
        if (disableOnDrag)
        {
            ScreenScroller.Instance.scrollEnabled = false;
        }
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (disableOnDrag)
        {
            ScreenScroller.Instance.scrollEnabled = true;
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (disableOnDrag)
        {
            ScreenScroller.Instance.scrollEnabled = false;
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        if (disableOnDrag)
        {
            ScreenScroller.Instance.scrollEnabled = true;
        }
    }
}
