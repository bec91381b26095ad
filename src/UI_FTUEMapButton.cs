/*
 * Registers this UI element with FTUEManager under its button id, so FTUE screens can place a
 * highlight and arrow on it.
 */
using UnityEngine;

#pragma warning disable 0618
public class UI_FTUEMapButton : MonoBehaviour {
  [Header("Optional Locators, if blank it will use this objects pivot as locator")]
  public RectTransform highlightLocator;
  public RectTransform arrowLocator;

  public FTUEManager.FTUEButtons buttonToMap = FTUEManager.FTUEButtons.None;

  void Awake()
  {
    RectTransform rectTrans = GetComponent<RectTransform>();
    if (highlightLocator == null)
      highlightLocator = rectTrans;
    if (arrowLocator == null)
      arrowLocator = rectTrans;
    // FTUEManager.instance must already be set when this Awake runs.
    FTUEManager.instance.SubscribeFTUEMapButton(buttonToMap, this);
  }
}
