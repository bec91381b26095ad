/*
 * Shrinks the items of a horizontal ScrollRect as they move away from the centre of its view:
 * an item at the centre has scale 1 and one at the view's edge edgeScale. Items wholly outside
 * the view get -1, which ScollShrinkItem takes as off screen. Initialize gathers the items under
 * the content; from then on LateUpdate rescales them every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShrinkScrollEdgeItems : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollRect = null;
    [Range(0f, 1f)]
    [SerializeField]
    private float edgeScale = 0.5f;

    private RectTransform view;
    private ScollShrinkItem[] items;

    public void Initialize()
    {
        if (scrollRect == null)
            scrollRect = GetComponent<ScrollRect>();
        view = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform;
        items = scrollRect.content.GetComponentsInChildren<ScollShrinkItem>(true);
        UpdateScales();
    }

    private void LateUpdate()
    {
        if (items != null)
            UpdateScales();
    }

    private void UpdateScales()
    {
        Rect viewRect = view.rect;
        float halfWidth = viewRect.width * 0.5f;
        if (halfWidth <= 0f)
            return;

        for (int i = 0; i < items.Length; i++)
        {
            // Items whose component was destroyed since Initialize (the blank spacers) are skipped.
            if (items[i] == null)
                continue;

            Transform itemTrans = items[i].transform;
            RectTransform itemRect = itemTrans as RectTransform;
            float itemHalfWidth = itemRect != null ? itemRect.rect.width * 0.5f : 0f;
            float distance = Mathf.Abs(view.InverseTransformPoint(itemTrans.position).x - viewRect.center.x);

            if (distance - itemHalfWidth > halfWidth)
                items[i].SetScale(-1f);
            else
                items[i].SetScale(Mathf.Lerp(1f, edgeScale, distance / halfWidth));
        }
    }
}
