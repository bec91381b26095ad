/*
 * Makes a horizontal ScrollRect snap to evenly spaced items and reports the item index whenever it
 * changes. Init must run first to fetch the ScrollRect and its content and to store the sizes. The
 * index is worked out from the content's x during a drag, and after release for as long as inertia
 * stays faster than stoppingSpeed. Then the velocity is zeroed, the content is eased onto that
 * index's exact position and a voice clip for the index is played.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    [SerializeField]
    float lerpTime = 0.2f;

    [SerializeField]
    float stoppingSpeed = 300f;

    ScrollRect rect;
    RectTransform content;

    float totalSize;
    float intervals;
    int currentPos;
    int numItems;

    /// <summary>
    /// Called with the new index only when it differs from currentPos, and always from
    /// SetScrollPos.
    /// </summary>
    public Action<int> OnValueChange;

    float currentLerpTime = 0f;
    
    public void Init(float size, float a_intervals, int _numItems, Action<int> _OnValueChange)
    {
        rect = GetComponent<ScrollRect>();
        content = rect.content;

        totalSize = size;

        intervals = a_intervals;

        numItems = _numItems;

        OnValueChange = _OnValueChange;
    }

    public void OnBeginDrag(PointerEventData data)
    {
        // A new drag stops both the inertia watch and any snap still in progress.
        StopAllCoroutines();
    }

    public void OnDrag(PointerEventData data)
    {
        // The index is round((totalSize/2 − x − intervals/2) / intervals). With totalSize 1000,
        // intervals 200 and x 150, that is 250 / 200 = 1.25, so the index is 1.
        int pos = Mathf.RoundToInt((totalSize - (content.anchoredPosition.x + totalSize*0.5f) - intervals * 0.5f) / intervals);

        // Clamped to the range 0 through numItems, both ends included.
        pos = Mathf.Clamp(pos, 0, numItems);

        if(pos != currentPos)
        {
            if(OnValueChange != null)
            {
                OnValueChange(pos);
            }

            currentPos = pos;
        }
    }

    public void OnEndDrag(PointerEventData data)
    {
        StartCoroutine(WaitForSpeedThreshold());
    }

    IEnumerator WaitForSpeedThreshold()
    {
        int pos = 0;

        // Lets ScrollRect inertia carry on while the index is tracked, until the speed falls to
        // stoppingSpeed.
        while (Mathf.Abs(rect.velocity.x) > stoppingSpeed)
        {
            pos = Mathf.RoundToInt((totalSize - (content.anchoredPosition.x + (totalSize*0.5f)) - intervals * 0.5f) / intervals);

            pos = Mathf.Clamp(pos, 0, numItems);

            if (pos != currentPos)
            {
                if(OnValueChange != null)
                {
                    OnValueChange(pos);
                }

                currentPos = pos;
            }

            yield return null;
        }

        currentLerpTime = 0;
        // Zeroing the velocity stops inertia from moving the content during the snap. The lerp
        // timer is reset here because MoveScrollToPosition counts from it.
        rect.velocity = Vector2.zero;

        // The snap x is totalSize/2 − intervals/2 − intervals × index, the inverse of the index
        // formula: with the sizes above, index 2 gives x 0 and index 0 gives 400.
        float offset = (-totalSize * 0.5f) + (intervals*0.5f);
        StartCoroutine(MoveScrollToPosition(content.anchoredPosition, new Vector2(-(offset + (intervals * currentPos)), content.anchoredPosition.y)));
    }

    IEnumerator MoveScrollToPosition(Vector2 start, Vector2 end)
    {
        while (currentLerpTime < lerpTime)
        {
            currentLerpTime += Time.deltaTime;

            // Lerps from the current position rather than from start, with a fraction that reaches
            // 1 on the last frame, so the content ends exactly at end.
            content.anchoredPosition = Vector2.Lerp(content.anchoredPosition, end, (currentLerpTime / lerpTime));
            yield return null;
        }

        // Reached only after a full snap; a drag that starts earlier stops the coroutine, and the
        // clip is skipped.
        AudioController.Play(CharacterArtLoader.GetArtObj(currentPos).VOSpawn);
    }

    public void SetScrollPos(int id)
    {
        // Jumps with no easing and raises OnValueChange even when id equals the current index.
        // Init must have run first.
        currentPos = id;

        float offset = (-totalSize * 0.5f) + (intervals * 0.5f);

        content.anchoredPosition = new Vector2(-(offset + (intervals * currentPos)), content.anchoredPosition.y);

        if(OnValueChange != null)
        {
            OnValueChange(id);
        }
    }
}
