/*
 * One step of the FTUE. When enabled, it runs its configured events, focuses a highlight and arrow
 * on a mapped button, opens a popup and sets the game state to FTUEPanel. When autoProgress is
 * set, it asks FTUEManager to complete the screen after a delay. Init assigns the key and slot.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System;

#pragma warning disable 0618
public class UI_FTUEScreen : MonoBehaviour
{
  [HideInInspector]
  public bool isLastFTUEScreen;

  [HideInInspector]
  public FTUEManager.BookmarkTriggerType bookmarkTriggerType;

  [HideInInspector]
  public bool bookmarkStart;

  [HideInInspector]
  public bool bookmarkEnd;

  [HideInInspector]
  public UI_FTUEScreen screenToShowOnComplete;

  [HideInInspector]
  public bool autoProgress;

  [HideInInspector] public float secondsBeforeAutoProgressing;

  [HideInInspector]
  public bool disableMapControls;

  [HideInInspector]
  public Transform arrowLocator;

  public string screenKey { get; private set; }

  public int Index
  {
    get { return index; }
  }

  private int index;
  private float autoProgressTracker;

  public UnityEvent OnScreenEnable;
  public UnityEvent OnConfirm;

  [HideInInspector]
  public FTUEManager.FTUEButtons btnToFocusOn = FTUEManager.FTUEButtons.None;
  [HideInInspector]
  public FTUEManager.ArrowTypes arrowDirection = FTUEManager.ArrowTypes.None;
  [HideInInspector]
  public float arrowOffset = 1f;
  [HideInInspector]
  public PopupWindowContainer.PopupIDs popupID = PopupWindowContainer.PopupIDs.None;
  [HideInInspector]
  public string popupTitle = string.Empty;
  [HideInInspector]
  public string popupMessage = string.Empty;
  [HideInInspector]
  public string popupImage = string.Empty;

  /// <summary>
  /// When true, the OnScreenEnable events are invoked on the frame after the screen is enabled.
  /// Toggle this bool off for screens that need logic to run in the same frame they're enabled.
  /// </summary>
  public bool delayedEnableCall = true;

  void OnEnable ()
  {
    // Only listeners assigned in the inspector are counted, so listeners added only at runtime are
    // never invoked here.
    if (OnScreenEnable.GetPersistentEventCount() != 0)
    {
      if(delayedEnableCall)
      {
        StartCoroutine(CallEnableOnNextFrame());
      } else
      {
        OnScreenEnable.Invoke();
      }
    }

    if(btnToFocusOn != FTUEManager.FTUEButtons.None)
      InitFocus();

    if(popupID != PopupWindowContainer.PopupIDs.None)
    {
      // The popup image is loaded by name from the FTUE Resources folder; if no such sprite
      // exists, the result is null.
      Sprite sprite = Resources.Load("FTUE/" + popupImage, typeof(Sprite)) as Sprite;
      PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo(popupTitle, sprite, popupMessage, string.Empty, popupID, PopupConfirmCallback));
    }

    if(OnConfirm.GetPersistentEventCount() != 0)
    {
      // Hands OnConfirm to the popup window as its confirm callback.
      PopupWindowUI.instance.SetConfirmCallback(OnConfirm.Invoke);
    }

    GameController.currentState = GameStates.FTUEPanel;

    AudioController.Play("UI_Tab");
  }

  private IEnumerator CallEnableOnNextFrame()
  {
    yield return null;
    OnScreenEnable.Invoke();
  }

  void OnDisable()
  {
    // Resetting the timer lets the countdown start over if the screen is enabled again.
    autoProgressTracker = 0f;

    AudioController.Play("UI_Select");
  }

  public void Init (int _slot)
  {
    // The key is taken from the GameObject's name at Init time.
    screenKey = gameObject.name;
    index = _slot;
  }

  private void InitFocus()
  {
    FTUEManager.instance.SpawnHighlight(btnToFocusOn);
    FTUEManager.instance.SpawnArrow(arrowDirection, btnToFocusOn, arrowOffset);
  }

  void Update()
  {
    if (autoProgress)
    {
      autoProgressTracker += Time.deltaTime;
      // Once the delay has passed, the completion request repeats every frame until the screen is
      // disabled.
      if (autoProgressTracker >= secondsBeforeAutoProgressing)
        FTUEManager.instance.CompleteFTUEScreenIfNecessary();
    }
  }

  public void PopupConfirmCallback()
  {
  }
}
