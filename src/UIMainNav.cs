/*
 * Drives the bottom navigation bar: it marks the button for the current panel as selected, blocks
 * taps on it and eases an arrow beneath it. Either SetButtonHighlighted overload stores the
 * matching index. Update then reads that index each frame to move the arrow, so the button array
 * must not be empty. Start shows the hatch and tank notification dots from the current egg and
 * chest state, and ClearNotification hides them by panel name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;


public class UIMainNav : MonoBehaviour
{
    [SerializeField]
    public UIMainNavButton[] mainNavButtons;

    [SerializeField]
    private RectTransform arrowRectTrans;

    [SerializeField]
    private GameObject notificationMarker_Hatch = null;

    [SerializeField]
    private GameObject notificationMarker_Tank = null;

    [SerializeField]
    private float arrowSlideSpeed = 10.0f;

    public static UIMainNav Instance = null;

    /// <summary>
    /// Index into mainNavButtons of the selected button. If no button matches, it keeps its last
    /// value while the arrow is hidden.
    /// </summary>
    private int currentHighlightIndex;	

    /// <summary>
    /// Cached arrow position whose y and z keep their Awake values; only x changes, in Update.
    /// </summary>
    private Vector3 arrowPos;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        arrowPos = arrowRectTrans.position;
    }


    private void Start()
    {
        notificationMarker_Hatch.SetActive(HatchingUI.instance.IsEggReadyToHatch());
        notificationMarker_Tank.SetActive(FishTank.instance.IsChestFull());
    }

    public void SetAllButtonsInteractable(bool _interactable)
    {
        for (int i = 0; i < mainNavButtons.Length; i++)
        {
            mainNavButtons[i].button.interactable = _interactable;
        }
    }

    public void SetButtonHighlighted(PanelID _id)
    {
        bool arrowVisible = false;
        for (int i = 0; i < mainNavButtons.Length; i++)
        {
            if (mainNavButtons[i].targetPanelID == _id)
            {
                currentHighlightIndex = i;
                arrowVisible = true;
            }

            // The selected button is made non-interactable so tapping it does nothing, except for
            // the main menu button handled just below.
            mainNavButtons[i].button.interactable = (mainNavButtons[i].targetPanelID == _id) ? false : true;
            mainNavButtons[i].button.animator.SetBool("Selected", (mainNavButtons[i].targetPanelID == _id));
            if (mainNavButtons[i].targetPanelID == PanelID.MainMenu)
            {
                // Keep the main menu button interactable so tapping it again can start the game
                mainNavButtons[i].button.interactable = true;
            }
        }

        // The arrow is hidden when no button targets the given panel.
        arrowRectTrans.gameObject.SetActive(arrowVisible);
    }

    /// <summary>
    /// Works like the PanelID overload but matches by button reference and has no main menu
    /// exception.
    /// </summary>
    public void SetButtonHighlighted(UIMainNavButton _navButton)
    {
        bool arrowVisible = false;
        for (int i = 0; i < mainNavButtons.Length; i++)
        {
            if (mainNavButtons[i] == _navButton)
            {
                currentHighlightIndex = i;
                arrowVisible = true;
            }

            mainNavButtons[i].button.interactable = (mainNavButtons[i] == _navButton) ? false : true;
            mainNavButtons[i].button.animator.SetBool("Selected", (mainNavButtons[i] == _navButton));
        }

        arrowRectTrans.gameObject.SetActive(arrowVisible);
    }

    public void RefreshCurrentPanel()
    {
        ScreenScroller.Instance.RefreshCurrentPanel();
    }

    public void Update()
    {
        // SmoothStep is applied with t = deltaTime × speed. For example, 0.016 × 10 = 0.16, which
        // smooths to about 0.069, so each frame covers about 7% of the remaining gap and the arrow
        // eases in.
        arrowPos.x = Mathf.SmoothStep(arrowRectTrans.position.x, mainNavButtons[currentHighlightIndex].transform.position.x, Time.deltaTime * arrowSlideSpeed);
        arrowRectTrans.position = arrowPos;
    }

    public void ClearNotification(string _panelID)
    {
        // Enum.Parse throws if the string is not a PanelID name; valid names other than FishTank
        // and HatchScreen change nothing.
        PanelID enumID = (PanelID)Enum.Parse(typeof(PanelID), _panelID);

        switch (enumID)
        {
            case PanelID.FishTank:
                notificationMarker_Tank.SetActive(false);
                break;
            case PanelID.HatchScreen:
                notificationMarker_Hatch.SetActive(false);
                break;
        }
    }
}
