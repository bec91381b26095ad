/*
 * Sizes a highlight to match a target rect and keeps it on that target through the follow script.
 */
using UnityEngine;
public class UI_FTUEHighlight : MonoBehaviour {
  [SerializeField] private StickToOtherTransformsPosition followScript;
  [SerializeField] private RectTransform rectTransform;

  public void Init(RectTransform _highlightLocator)
  {
    rectTransform.sizeDelta = _highlightLocator.sizeDelta;
    Follow(_highlightLocator);
  }

  public void Follow(Transform _centralLocator)
  {
    // The follow script is optional; without it the highlight stays where it is.
    if (followScript)
      followScript.Follow(_centralLocator, Vector3.zero);
  }
}
