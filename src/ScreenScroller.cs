/*
 * Runs the swipeable main menu. Each panel in scrollPanelList fills its parent's width, and panel
 * i is placed by horizontal anchors at i minus currentPanelIndex, so the current one sits at 0–1
 * and the rest lie off to the sides. Update reads TouchGestures, changes the index on swipes or
 * shifts all panels by offset while dragging, then eases the anchors toward their targets while
 * scrolling is set. When the ease ends, only the current panel and its neighbours stay enabled
 * through PanelManager, and UIMainNav highlights the matching button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ScreenScroller : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is kept; later ones leave Instance alone.
    /// </summary>
    public static ScreenScroller Instance = null;

    //Controlling the speed
    [Header("Scroll Speed")]
    public float scrollSpeed = 10.0f;
    public float screenMaxSwipeDuration = 0.5f;
    /// <summary>
    /// While true, Update eases every panel toward its target each frame. It is cleared during
    /// drags and when the ease finishes.
    /// </summary>
    bool scrolling = false;
    [SerializeField]
    PanelID startPanel;

    //Arrays for containing panels
    List<Panel> panelsToDisable = new List<Panel>();
    /// <summary>
    /// Index into both scrollPanelList and scrollRectTransList, which line up one to one.
    /// </summary>
    public int currentPanelIndex = 0;
    /// <summary>
    /// Compared in OnValueChanged so that its steps run once per change of currentPanelIndex.
    /// </summary>
    public int previousPanelIndex = 0;
    public int viewingIndex = 0;
    /// <summary>
    /// Hidden in the inspector but still serialized. It must be filled before Awake, which caches
    /// each panel's RectTransform in the same order.
    /// </summary>
    [HideInInspector]
    public List<Panel> scrollPanelList;

    /// <summary>
    /// When true, Update ignores gestures and EnableCurrentAndNeighbours keeps only the current
    /// panel enabled; an ease already under way still finishes.
    /// </summary>
    public bool forceDisableScroll = false;

    RectTransform[] scrollRectTransList;

    //User input vars
    [SerializeField]
    TouchGestures touchGestures;
    float swipeDurationCount = 0f;

    /// <summary>
    /// Cleared by ScreenScrollerNotifier while a pointer is down on a marked control, so swipes and
    /// drags there don't move pages.
    /// </summary>
    public bool scrollEnabled = true;

    //Object position control vars
    public float targetMinPosX = 0;
    /// <summary>
    /// Horizontal shift, in panel widths, used while dragging. This class never gives it a nonzero
    /// value; it only zeroes or clamps it.
    /// </summary>
    public float offset = 0;
    /// <summary>
    /// Updated only in SetCurrentPanel, so after swipes it still holds the index last set there.
    /// </summary>
    int prevPanelIndex = 0;
    /// <summary>
    /// Reused for every anchor write. The y values stay 0 and 1, so panels always fill the full
    /// height.
    /// </summary>
    Vector2 anchorMin;
    Vector2 anchorMax;
    TouchGestures.GestureTypes gesture = TouchGestures.GestureTypes.None,
                               prevGesture = TouchGestures.GestureTypes.None;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        targetMinPosX = 0.0f;
        anchorMin = new Vector2(0.0f, 0.0f);
        anchorMax = new Vector2(1.0f, 1.0f);

        // Built once, so panels added to the list after Awake are never moved.
        scrollRectTransList = new RectTransform[scrollPanelList.Count];
        for (int i = 0; i < scrollPanelList.Count; ++i)
        {
            scrollRectTransList[i] = scrollPanelList[i].GetComponent<RectTransform>();
        }
    }

    void Start()
    {
        StartCoroutine("LateStart");
    }

    /// <summary>
    /// Enables every scroll panel and selects startPanel. One frame-end later it snaps all anchors
    /// straight to their final places, with no easing: with three panels and index 1, the x anchors
    /// become -1–0, 0–1 and 1–2.
    /// </summary>
    IEnumerator LateStart()
    {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < scrollPanelList.Count; ++i)
        {
            PanelManager.Instance.EnableScreen(scrollPanelList[i].id);
        }

        SetCurrentPanel(startPanel);

        yield return new WaitForEndOfFrame();
        for (int i = 0; i < scrollRectTransList.Length; ++i)
        {
            targetMinPosX = i - currentPanelIndex;
            anchorMin.x = targetMinPosX;
            anchorMax.x = anchorMin.x + 1;
            scrollRectTransList[i].anchorMin = anchorMin;
            scrollRectTransList[i].anchorMax = anchorMax;
        }
    }

    void Update()
    {
        if (forceDisableScroll == false)
        {
            //Get the user's swipe direction
            gesture = touchGestures.UpdateGestures();

            switch (gesture)
            {
                case TouchGestures.GestureTypes.None:
                    // A nonzero offset with no gesture means a drag has just ended: the panels
                    // ease back to the current index and its nav button is highlighted again.
                    if (offset != 0)
                    {
                        offset = 0;
                        UIMainNav.Instance.SetButtonHighlighted(scrollPanelList[currentPanelIndex].id);
                        scrolling = true;
                    }
                    break;
                default:
                    if(scrollEnabled)
                    {
                        // When touchUpTime is no more than 0.02 s after touchDownTime, only
                        // dragging is handled here, and the break below skips the swipe checks.
                        if (touchGestures.touchDownTime + 0.02f >= touchGestures.touchUpTime)
                        {
                            if (gesture == TouchGestures.GestureTypes.Dragging)
                            {
                                //drag the panel in proportionate to our drag
                                if (offset != 0)
                                {
                                    // On the last panel a negative offset would pull in a next
                                    // panel that does not exist, so it is clamped to 0.
                                    if (currentPanelIndex == scrollRectTransList.Length - 1)
                                    {
                                        if (offset < 0)
                                        {
                                            offset = 0;
                                        }
                                    }

                                    // Stops the ease so it doesn't fight the drag positions set
                                    // below.
                                    scrolling = false;
                                    for (int i = 0; i < scrollRectTransList.Length; ++i)
                                    {
                                        targetMinPosX = i - currentPanelIndex;
                                        // With index 1 and an offset of -0.3, panel 1 sits at
                                        // -0.3–0.7 and panel 2 at 0.7–1.7.
                                        targetMinPosX += offset;
                                        anchorMin.x = targetMinPosX;
                                        anchorMax.x = targetMinPosX + 1;
                                        scrollRectTransList[i].anchorMin = anchorMin;
                                        scrollRectTransList[i].anchorMax = anchorMax;
                                    }
                                }
                            }
                            break;
                        }

                        switch (gesture)
                        {
                            // A right swipe brings in the panel on the left, so the index goes
                            // down. Both directions stop at the ends of the list.
                            case TouchGestures.GestureTypes.SwipeRight:
                                if (currentPanelIndex > 0)
                                {
                                    currentPanelIndex -= 1;
                                    UIMainNav.Instance.SetButtonHighlighted(scrollPanelList[currentPanelIndex].id);
                                    scrolling = true;
                                }
                                break;
                            case TouchGestures.GestureTypes.SwipeLeft:
                                if (currentPanelIndex < scrollPanelList.Count - 1)
                                {
                                    currentPanelIndex += 1;
                                    UIMainNav.Instance.SetButtonHighlighted(scrollPanelList[currentPanelIndex].id);
                                    scrolling = true;
                                }
                                break;
                        }
                    }

                    break;
            }
        }

        if (scrolling == true)
        {
            for (int i = 0; i < scrollRectTransList.Length; ++i)
            {
                // Any leftover drag shift is dropped once easing runs.
                offset = 0;

                targetMinPosX = i - currentPanelIndex;

                // SmoothStep is given the per-frame fraction, so each frame moves a share of the
                // remaining gap. With scrollSpeed 10 at 60 fps, t ≈ 0.167 and each frame covers
                // about 7.4% of the gap. If deltaTime × scrollSpeed reaches 1, the panels land in
                // a single frame.
                anchorMin.x = Mathf.SmoothStep(scrollRectTransList[i].anchorMin.x, targetMinPosX, Time.deltaTime * scrollSpeed);
                anchorMax.x = anchorMin.x + 1;
                scrollRectTransList[i].anchorMin = anchorMin;
                scrollRectTransList[i].anchorMax = anchorMax;
            }

            // anchorMin and targetMinPosX still hold the last panel's values, so only that panel
            // is tested against the 0.001 tolerance.
            if (FastApproximately(anchorMin.x, targetMinPosX, 0.001f))
            {
                scrolling = false;
                EnableCurrentAndNeighbours();
            }
        }

        prevGesture = gesture;
        // Runs every frame, but does nothing unless the index has changed.
        OnValueChanged();
    }

    /// <summary>
    /// With index 2 of five panels, panels 1, 2 and 3 are enabled and 0 and 4 disabled; at index 0
    /// only 0 and 1 stay on. Checking activeSelf first avoids calling PanelManager for panels
    /// already in the right state.
    /// </summary>
    public void EnableCurrentAndNeighbours()
    {
        for (int i = 0; i < scrollPanelList.Count; ++i)
        {
            // With scrolling forced off no neighbours are needed, so only the current panel stays
            // enabled.
            if (forceDisableScroll)
            {
                if (i == currentPanelIndex)
                {
                    if (!scrollPanelList[i].gameObject.activeSelf)
                    {
                        PanelManager.Instance.EnableScreen(scrollPanelList[i].id);
                    }
                }
                else if (scrollPanelList[i].gameObject.activeSelf)
                {
                    PanelManager.Instance.DisableScreen(scrollPanelList[i].id);
                }
                continue;
            }

            if (i >= currentPanelIndex - 1 && i <= currentPanelIndex + 1)
            {
                if (!scrollPanelList[i].gameObject.activeSelf)
                {
                    PanelManager.Instance.EnableScreen(scrollPanelList[i].id);
                }
            }
            else if (scrollPanelList[i].gameObject.activeSelf)
            {
                PanelManager.Instance.DisableScreen(scrollPanelList[i].id);
            }
        }
    }

    /// <summary>
    /// Turns off every active scroll panel through PanelManager and leaves currentPanelIndex
    /// unchanged; an ease under way stops, so its end does not turn the neighbours back on.
    /// </summary>
    public void DisableAllScreens()
    {
        scrolling = false;
        for (int i = 0; i < scrollPanelList.Count; ++i)
        {
            if (scrollPanelList[i].gameObject.activeSelf)
            {
                PanelManager.Instance.DisableScreen(scrollPanelList[i].id);
            }
        }
    }

    //Gets a page ID, and looks through the page array to find that id, and then sets the current page based on the local index
    //An ID is a unique identifier, because we can add, remove or change the page order
    public void SetCurrentPanel(PanelID _id)
    {
        // If the id is not in the list, the index stays the same and goingDown stays false.
        bool goingDown = false;

        for (int i = 0; i < scrollPanelList.Count; ++i)
        {
            if (scrollPanelList[i].id == _id)
            {
                //To do this we need to know if the new panel is above or below the old panel
                goingDown = (i >= currentPanelIndex);
                currentPanelIndex = i;
            }
        }

        //Enable any that need to be
        for (int i = 0; i < scrollPanelList.Count; ++i)
        {
            // Enables the span between prevPanelIndex and the new index and disables the rest.
            // Going from 0 to 3 first enables 0–3; EnableCurrentAndNeighbours below then leaves 2,
            // 3 and 4 on.
            if (goingDown)
            {
                if (i <= currentPanelIndex && i >= prevPanelIndex)
                {
                    if (!scrollPanelList[i].gameObject.activeSelf)
                    {
                        PanelManager.Instance.EnableScreen(scrollPanelList[i].id);
                    }
                }
                else if (scrollPanelList[i].gameObject.activeSelf)
                {
                    PanelManager.Instance.DisableScreen(scrollPanelList[i].id);
                }
            }
            else
            {
                if (i >= currentPanelIndex && i <= prevPanelIndex)
                {
                    if (!scrollPanelList[i].gameObject.activeSelf)
                    {
                        PanelManager.Instance.EnableScreen(scrollPanelList[i].id);
                    }
                }
                else if (scrollPanelList[i].gameObject.activeSelf)
                {
                    PanelManager.Instance.DisableScreen(scrollPanelList[i].id);
                }
            }
        }

        UIMainNav.Instance.SetButtonHighlighted(scrollPanelList[currentPanelIndex].id);
        EnableCurrentAndNeighbours();
        // Starts the ease toward the new index from wherever the panels are now.
        scrolling = true;
        prevPanelIndex = currentPanelIndex;
    }

    public PanelID GetCurrentPanel()
    {
        return scrollPanelList[currentPanelIndex].id;
    }

    /// <summary>
    /// Re-applies the current index through SetCurrentPanel, which runs its enabling, highlighting
    /// and ease again.
    /// </summary>
    public void RefreshCurrentPanel()
    {
        SetCurrentPanel(scrollPanelList[currentPanelIndex].id);
    }

    /// <summary>
    /// Tests the absolute difference against threshold without Mathf.Abs: 0.9995 against 1 differs
    /// by 0.0005, which passes at 0.001.
    /// </summary>
    public static bool FastApproximately(float a, float b, float threshold)
    {
        return ((a - b) < 0 ? (((a - b) * (-1)) <= threshold) : ((a - b) <= threshold));
    }

    /// <summary>
    /// NewValueChanges copies currentPanelIndex into previousPanelIndex, so both steps run once per
    /// index change.
    /// </summary>
    public void OnValueChanged()
    {
        if (previousPanelIndex == currentPanelIndex)
            return;

        OldValueChanges();
        NewValueChanges();
    }
    private void NewValueChanges()
    {
        switch (currentPanelIndex)
        {

            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                break;
        }
        previousPanelIndex = currentPanelIndex;
    }
    private void OldValueChanges()
    {
        switch (currentPanelIndex)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                break;
        }
    }
}
