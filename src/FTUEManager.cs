/*
 * Drives the first-time user experience as a set of UI_FTUEScreen objects found under this
 * object's parent, keyed by screenKey. Progress is stored through SaveHandler under three kinds of
 * key: a per-screen shown flag, an all-finished flag, and a per-chapter bookmark written for
 * screens marked as chapter starts. ShowScreenIfNecessary activates one unseen screen inside the
 * FTUE panel. CompleteFTUEScreenIfNecessary marks it shown, saves at chapter ends and chains to
 * its next screen. Arrows and highlights are spawned as children of the current screen and placed
 * with button locators registered by UI_FTUEMapButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main first time user experience controller
/// Handles the singular FTUE and timing of its animations
/// </summary>
public class FTUEManager : MonoBehaviour
{
    public static FTUEManager instance;

    /// <summary>
    /// A screen is shown when this prefix plus its screenKey holds 1.
    /// </summary>
    const string PlayerPrefsKey = "FTUE_Finished_"; // + screenKey to save per screen
    public enum ArrowTypes
    {
        None = -1,
        Downward,
        Upward,
        Left,
        Right,
    }
    public enum BookmarkTriggerType
    {
        None,
        AutomaticallyPlay,
        Standalone,
    }
    public enum ScrollRectsToDisable
    {
        None,
        Feed,
        Wash
    }
    public enum DisableMapControls
    {
        None,
        Camera,
    }
    public enum FTUEButtons
    {
        None = -1,
        TapToPlay,
        EOREggHatch,
        ClaimEgg,
        TapPodium,
        UnlockEgg,
        TankButton,
        TankCollect,
        FishScreenButton,
        BuyFoodButton,
        HundredFoodButton,
        FeedFishButton,
        ClaimCharacterButton,
        TankCollectOptionsPanel,
        PlayButton,
    }
    const string PlayerPrefsKeyAll = "FTUE_Finished_All";
    /// <summary>
    /// Set to 1 once a chapter starting at that bookmark screen has been saved, after which
    /// ShowAppropriateChapter skips that chapter.
    /// </summary>
    const string PlayerPrefsBookmark = "FTUE_BOOKMARK_"; // + screenKey to save per screen

    [Header("FTUE Sequence")] public GameObject highlightPrefab;
    public GameObject arrowPrefab;

    Dictionary<string, UI_FTUEScreen> screens;
    /// <summary>
    /// Resolves each FTUEButtons value to the scene object holding its highlight and arrow
    /// locators.
    /// </summary>
    Dictionary<FTUEButtons, UI_FTUEMapButton> ftueButtonMap;
    /// <summary>
    /// screenKeys and allScreens are parallel snapshots of the dictionary, taken once in Init.
    /// </summary>
    string[] screenKeys;
    UI_FTUEScreen currentScreen;
    string currentScreenKey;
    UI_FTUEScreen lastScreenShown;

    UI_FTUEScreen[] bookmarkScreens;
    UI_FTUEScreen[] allScreens;

    DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.None);

    public UI_FTUEScreen LastScreenShown
    {
        get
        {
            return lastScreenShown;
        }
    }

    public bool IsFTUECompleted => SaveHandler.GetInt(PlayerPrefsKeyAll, 0) == 1;

    readonly Vector3 Vector3Zero = Vector3.zero;

    /// <summary>
    /// Init runs here, so other components must not use the manager before this Awake.
    /// </summary>
    void Awake()
    {
        instance = this;
        Init();
    }

    public void Init()
    {
        // Running Init twice would rebuild the maps, so a second call throws instead.
        if (screens != null) throw new UnityException("Init is being called multiple times on UIFTUEManager");
        screens = new Dictionary<string, UI_FTUEScreen>();
        ftueButtonMap = new Dictionary<FTUEButtons, UI_FTUEMapButton>();
        List<UI_FTUEScreen> ftueBookMarks = new List<UI_FTUEScreen>();

        // Searches the parent, including inactive children, so screens and buttons that are
        // siblings of this object are found.
        Transform ftueRoot = this.transform.parent;

        UI_FTUEScreen[] screens_search = ftueRoot.GetComponentsInChildren<UI_FTUEScreen>(true);
        UI_FTUEMapButton[] FTUEButtonMappings_Tmp = ftueRoot.GetComponentsInChildren<UI_FTUEMapButton>(true);

        foreach (UI_FTUEMapButton btn in FTUEButtonMappings_Tmp)
        {
            if (ftueButtonMap.ContainsKey(btn.buttonToMap))
            {
                // Duplicate tags throw. A None tag is only logged but still added, so a second
                // None-tagged button throws here.
                throw new UnityException("Duplicate UIFTUEMapButtons are tagged as " + btn.buttonToMap);
            }
            else if (btn.buttonToMap == FTUEButtons.None)
                Debug.LogError("UIFTUEMapButton with name " + btn.transform.name + " is marked as NONE");

            ftueButtonMap.Add(btn.buttonToMap, btn);
        }

        for (int i = 0; i < screens_search.Length; i++)
        {
            // Each screen receives its index in search order; ResetChapter walks allScreens from
            // that Index.
            screens_search[i].Init(i);

            if (screens.ContainsKey(screens_search[i].screenKey))
            {
                throw new UnityException("Duplicate FTUE Screen found with name " + screens_search[i].screenKey);
            }

            screens.Add(screens_search[i].screenKey, screens_search[i]);
            if (screens_search[i].bookmarkStart)
            {
                // this is the FTUE chapter marker
                ftueBookMarks.Add(screens_search[i]);
            }
        }
        
        bookmarkScreens = ftueBookMarks.ToArray();
        List<string> screenKeyList = new List<string>(screens.Keys);
        List<UI_FTUEScreen> allScreensList = new List<UI_FTUEScreen>(screens.Values);
        screenKeys = screenKeyList.ToArray();
        allScreens = allScreensList.ToArray();
        // Throws after setup when no screens were found, since every lookup below would then fail.
        if (screens == null || screens.Count == 0)
        {
            throw new UnityException("Could not find any child screens under '" + gameObject.name + "' with UIFTUEScreen component attached");
        }
    }

    /// <summary>
    /// Clears the all-finished flag and every per-screen flag, then forces a save; chapter bookmark
    /// keys are left in place.
    /// </summary>
    public void ResetAll()
    {
        SaveHandler.DeleteKey(PlayerPrefsKeyAll);

        for (int i = 0; i < screenKeys.Length; i++)
        {
            SaveHandler.DeleteKey(PlayerPrefsKey + screenKeys[i]);
        }

        SaveHandler.Flush(true);
    }

    public RectTransform GetHighlightLocatorForButton(FTUEButtons _ftueButton)
    {
        if(!ftueButtonMap.ContainsKey(_ftueButton))
        {
            throw new UnityException("No button mapped to " + _ftueButton);
        }

        return ftueButtonMap[_ftueButton].highlightLocator;
    }

    public Transform GetArrowLocatorForButton(FTUEButtons _ftueButton)
    {
        if (!ftueButtonMap.ContainsKey(_ftueButton))
        {
            throw new UnityException("No button mapped to " + _ftueButton);
        }

        return ftueButtonMap[_ftueButton].arrowLocator;
    }

    public bool HasScreenAlreadyBeenShown(string screenKey)
    {
        return SaveHandler.GetInt(PlayerPrefsKey + screenKey, 0) == 1;
    }

    public void SetScreenAsShown(string screenKey, bool save = true)
    {
        SaveHandler.SetInt(PlayerPrefsKey + screenKey, 1);
        logger.Log("Screen with key " + screenKey + " has been set as shown");
        if (save)
        {
            SaveHandler.Flush();
        }
    }

    public void SetScreenAsNotShown(string screenKey, bool save = true)
    {
        SaveHandler.SetInt(PlayerPrefsKey + screenKey, 0);
        logger.Log("Screen with key " + screenKey + " has been set as shown");
        if (save)
        {
            SaveHandler.Flush();
        }
    }

    public bool IsScreenBeingShown()
    {
        return currentScreen != null;
    }

    public void SpawnArrow(ArrowTypes _arrowType, Transform _locator, float _arrowDistance, Vector3 _offset)
    {
        float direction;

        // Pushes the arrow away from its target along the axis it points; for example, Downward
        // with distance 2 raises it 2 units so it points down at the locator. Direction selects
        // the animator's arrow orientation, and None spawns nothing.
        switch (_arrowType)
        {
            case ArrowTypes.None:
                return;
            case ArrowTypes.Downward:
                direction = 1;
                _offset.y += _arrowDistance;
                break;
            case ArrowTypes.Upward:
                direction = 0;
                _offset.y += -_arrowDistance;
                break;
            case ArrowTypes.Left:
                direction = 3;
                _offset.x += _arrowDistance;
                break;
            case ArrowTypes.Right:
                direction = 2;
                _offset.x += -_arrowDistance;
                break;
            default:
                throw new UnityException("Unhandled FTUE Arrow Type '" + _arrowType + "' coming from screen " + currentScreenKey);
        }

        GameObject arrowObj = SpawnOverlay(arrowPrefab);

        StickToOtherTransformsPosition stickScript = arrowObj.GetComponent<StickToOtherTransformsPosition>();

        if (stickScript == null)
        {
            throw new UnityException("Could not find StickToOtherTransformsPosition component on '" + arrowObj.name + "'");
        }

        // The arrow follows the locator with the offset, so it tracks buttons that move.
        stickScript.Follow(_locator, _offset);

        Animator arrowAnim = arrowObj.GetComponent<Animator>();
        arrowAnim.SetFloat("Direction", direction);
    }
    
    public void SpawnHighlight(FTUEButtons _btnToFocusOn)
    {
        GameObject highlightObject = SpawnOverlay(highlightPrefab);

        UI_FTUEHighlight highlightScript = highlightObject.GetComponent<UI_FTUEHighlight>();
        highlightScript.Init(GetHighlightLocatorForButton(_btnToFocusOn));
    }

    public void SpawnArrow(ArrowTypes _arrowType, FTUEButtons _locator, float _arrowDistance = 2f)
    {
        SpawnArrow(_arrowType, GetArrowLocatorForButton(_locator), _arrowDistance, Vector3Zero);
    }

    /// <summary>
    /// Needs a current screen, because the overlay is parented under currentScreen and destroyed or
    /// hidden with it.
    /// </summary>
    public GameObject SpawnOverlay(GameObject _prefab)
    {
        var overlayObject = Instantiate(_prefab);
        Utils.ParentAndResetTransform(overlayObject.transform, currentScreen.transform);
        return overlayObject;
    }

    /// <summary>
    /// An unknown key throws. An already shown screen returns false and changes nothing. Otherwise
    /// this screen becomes the only active one and the FTUE panel is enabled if needed.
    /// </summary>
    public bool ShowScreenIfNecessary(string screenKey)
    {
        if (!screens.ContainsKey(screenKey))
        {
            throw new UnityException("No screen found with name " + screenKey);
        }

        bool screenAlreadyShown = HasScreenAlreadyBeenShown(screenKey);

        if (!screenAlreadyShown)
        {
            currentScreenKey = screenKey;
            currentScreen = screens[currentScreenKey];

            for (int i = 0; i < screenKeys.Length; i++)
            {
                screens[screenKeys[i]].gameObject.SetActive(screenKeys[i] == currentScreenKey);
            }

            if(!PanelManager.Instance.IsScreenEnabled(PanelID.FTUE))
            {
                PanelManager.Instance.EnableScreen(PanelID.FTUE);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false when everything is complete or no screen is showing. Otherwise it hides and
    /// records the current screen, and saves at a chapter end. It then either chains to the next
    /// screen or closes the FTUE panel and pops the game state.
    /// </summary>
    public bool CompleteFTUEScreenIfNecessary()
    {
        if (IsFTUECompleted)
        {
            return false;
        }

        if (currentScreen == null)
        {
            return false;
        }

        if (!screens.ContainsKey(currentScreenKey))
        {
            throw new UnityException("Invalid FTUE screen '" + currentScreenKey + "' - check name in StaticStrings?");
        }

        currentScreen.gameObject.SetActive(false);

        SetScreenAsShown(currentScreenKey);

        if (currentScreen.bookmarkEnd)
        {
            Save();
        }

        if (currentScreen.isLastFTUEScreen)
        {
            PanelManager.Instance.DisableScreen(PanelID.FTUE);

            SetAllComplete();
        }

        // The current screen is cleared before chaining so ShowScreenIfNecessary can set the next
        // one. If that next screen was already shown, nothing appears and the FTUE panel stays as
        // it is.
        var localCopy = currentScreen;
        currentScreenKey = string.Empty;
        currentScreen = null;

        lastScreenShown = localCopy;

        // if this particular screen has another one to show
        if (localCopy.screenToShowOnComplete != null)
        {
            ShowScreenIfNecessary(localCopy.screenToShowOnComplete.screenKey);
        }
        else
        {
            PanelManager.Instance.DisableScreen(PanelID.FTUE);
            GameController.PopState();
        }

        // Screens tied to a popup also confirm that popup when finished.
        if(localCopy.popupID != PopupWindowContainer.PopupIDs.None)
        {
            PopupWindowUI.instance.PopupConfirmed();
        }

        return true;
    }

    /// <summary>
    /// Starts the first auto-playing chapter that has no saved bookmark, clearing its screens'
    /// shown flags first so it plays from the start; at most one chapter starts per call.
    /// </summary>
    public void ShowAppropriateChapter()
    {
        if(IsFTUECompleted)
        {
            return;
        }

        for (int i = 0; i < bookmarkScreens.Length; i++)
        {
            if (!SaveHandler.HasKey(PlayerPrefsBookmark + bookmarkScreens[i].screenKey) && bookmarkScreens[i].bookmarkTriggerType == BookmarkTriggerType.AutomaticallyPlay)
            {
                ResetChapter(bookmarkScreens[i]);
                ShowScreenIfNecessary(bookmarkScreens[i].screenKey);
                return;
            }
        }
    }

    /// <summary>
    /// Bookmarks only the first unsaved auto-play chapter, so chapters are recorded in order, one
    /// per call.
    /// </summary>
    public void SaveBookmark(bool _forceFlush = false)
    {
        for (int i = 0; i < bookmarkScreens.Length; i++)
        {
            if (!SaveHandler.HasKey(PlayerPrefsBookmark + bookmarkScreens[i].screenKey) && bookmarkScreens[i].bookmarkTriggerType == BookmarkTriggerType.AutomaticallyPlay)
            {
                 SaveHandler.SetInt(PlayerPrefsBookmark + bookmarkScreens[i].screenKey, 1);
                SaveHandler.Flush(_forceFlush);
                return;
            }
        }
    }

    public void Save()
    {
        SaveBookmark();
        Inventory.Save();
        SaveHandler.Flush(true);
    }

    /// <summary>
    /// Marks every screen shown without a flush each time; the single forced flush happens in
    /// CompleteAllChapters, which also bookmarks every chapter whatever its trigger type.
    /// </summary>
    public void SetAllComplete()
    {
        logger.Log("FTUE: All complete!");
        for (int i = 0; i < screenKeys.Length; i++)
        {
            SetScreenAsShown(screenKeys[i], false);
        }

        SaveHandler.SetInt(PlayerPrefsKeyAll, 1);

        CompleteAllChapters();
    }

    /// <summary>
    /// Clears the shown flag from the starting screen up to and including the first chapter-end
    /// screen, flushing after each one.
    /// </summary>
    public void ResetChapter(UI_FTUEScreen _startingScreen)
    {
        for (int i = _startingScreen.Index; i < allScreens.Length; i++)
        {
            SetScreenAsNotShown(allScreens[i].screenKey, true);
            if (allScreens[i].bookmarkEnd)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Walks the direct children of this object, using each child's GameObject name as a screen
    /// key, and marks them shown until the named one, then saves a bookmark. If the name is never
    /// found it throws, but the earlier children have already been marked without a flush.
    /// </summary>
    public void CompleteAllScreensTo(string screenToStopBefore)
    {
        foreach (Transform child in transform)
        {
            string childName = child.gameObject.name;
            if (childName == screenToStopBefore)
            {
                SaveBookmark(true);
                return;
            }
            else
            {
                SetScreenAsShown(childName, false);
            }
        }

        throw new UnityException("Could not find screen '" + screenToStopBefore + "' to complete up to");
    }

    public void CompleteAllChapters()
    {
        for (int i = 0; i < bookmarkScreens.Length; i++)
        {
            if (!SaveHandler.HasKey(PlayerPrefsBookmark + bookmarkScreens[i].screenKey))
            {
                SaveHandler.SetInt(PlayerPrefsBookmark + bookmarkScreens[i].screenKey, 1);
            }
        }
        SaveHandler.Flush(true);
    }

    /// <summary>
    /// Unlike Init, a second registration for the same ID is ignored rather than thrown, so the
    /// first registration wins.
    /// </summary>
    public void SubscribeFTUEMapButton(FTUEButtons btnID, UI_FTUEMapButton btn)
    {
        if (!ftueButtonMap.ContainsKey(btnID))
            ftueButtonMap.Add(btnID, btn);
    }
}
