/*
 * A floating points label. Init fetches its parts when they are not set and makes it fully
 * visible again, ready for PointsPopupPool to place and fade it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointsPopupNotifier : MonoBehaviour
{
    public RectTransform rectTrans;
    public Text textObj;
    public CanvasGroup canvasGroup;

    public void Init()
    {
        if (rectTrans == null)
            rectTrans = GetComponent<RectTransform>();
        if (textObj == null)
            textObj = GetComponentInChildren<Text>(true);
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1f;
    }
}
