/*
 * Shows floating "+N" score labels at screen points, drawn from a pool of copies of one template
 * object. SetPointsPopupOriginal must run first: it stores the template, builds ten copies under
 * its parent, puts them on the stack and hides the template. Each ShowPointsPopup takes a copy
 * from the stack, pins it at a normalised anchor point and starts a coroutine that moves it up and
 * fades it, then returns it to the stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointsPopupPool : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so callers must reach the pool through this only after that.
    /// </summary>
    public static PointsPopupPool instance = null;

    GameObject original;
    RecycleStack pointsPopupStack = new RecycleStack();

    /// <summary>
    /// Added to the anchor y each second: with the defaults a label rises 0.2 × 0.5 = 0.1 of its
    /// parent's height before it has fully faded.
    /// </summary>
    [Header("Screen height percentage per second")]
    [SerializeField]
    float riseSpeed = 0.2f;
    [SerializeField]
    float fadeTime = 0.5f;

    Vector2 vec2Up = Vector2.up;

    void Awake()
    {
        instance = this;
    }


    public void SetPointsPopupOriginal(GameObject obj)
    {
        // Only the first call has any effect, and later calls with another object are ignored;
        // ShowPointsPopup reads original, so this must have run before it.
        if (original == null)
        {
            original = obj;
            for(int i = 0; i < 10; i++)
            {
                GameObject newObj = pointsPopupStack.ForceCreate(original, original.transform.parent);
                pointsPopupStack.Recycle(newObj);
            }
            original.SetActive(false);
        }
    }

    public void ShowPointsPopup(int points, Vector2 screenPos)
    {
        GameObject newPointsPopupObj = pointsPopupStack.RetrieveOrCreate(original, original.transform.parent);
        PointsPopupNotifier newPointsPopup = newPointsPopupObj.GetComponent<PointsPopupNotifier>();
        newPointsPopup.Init();
        RectTransform newPopupTransform = newPointsPopup.rectTrans;

        // Pixels become 0–1 fractions for anchoring: (540, 960) on a 1080×1920 screen gives (0.5,
        // 0.5). Both anchors get the same point, so the label is pinned there.
        screenPos.x /= Screen.width;
        screenPos.y /= Screen.height;

        newPopupTransform.anchorMin = newPopupTransform.anchorMax = screenPos;
        newPointsPopup.textObj.text = "+" + points.ToString();

        StartCoroutine(RaiseAndFadeText(newPointsPopup.canvasGroup, newPopupTransform));
    }

    IEnumerator RaiseAndFadeText(CanvasGroup canvasGroup, RectTransform rectTrans)
    {
        float currentFadeTimer = 0.0f;
        while (currentFadeTimer < fadeTime)
        {
            currentFadeTimer += Time.deltaTime;
            // Both anchors move together, so the label keeps its size while rising.
            rectTrans.anchorMax = rectTrans.anchorMin = rectTrans.anchorMax + (vec2Up*riseSpeed*Time.deltaTime);
            // Lerp clamps its fraction, so alpha ends at exactly 0 on the frame the timer passes
            // fadeTime.
            canvasGroup.alpha = Mathf.Lerp(1, 0, currentFadeTimer / fadeTime);
            yield return null;
        }
        // After the fade the object goes back on the stack for the next ShowPointsPopup.
        pointsPopupStack.Recycle(rectTrans.gameObject);
    }

}
