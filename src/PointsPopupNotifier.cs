/*
 * A floating points label. Init fetches its parts when they are not set and makes it fully
 * visible again, ready for PointsPopupPool to place and fade it. At Start, the label in the scene
 * registers itself as the pool's template.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointsPopupNotifier : MonoBehaviour
{
    public RectTransform rectTrans;
    public Text textObj;
    public CanvasGroup canvasGroup;

    private void Start()
    {
        PointsPopupPool.instance.SetPointsPopupOriginal(gameObject);
    }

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
