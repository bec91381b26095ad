/*
 * Keeps the first handler that wakes as the static instance and passes popup data to its
 * cross-promo popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHandler : MonoBehaviour
{
    public static UIHandler Instance = null;

    [SerializeField] GameObject game_UI;
    [SerializeField] GameObject mainMenu_UI;
    [SerializeField] CrossPromoPopup crossPromo;

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void OpenCrossPromo(PopupData _popupData)
    {
        crossPromo.InitPopup(_popupData);
    }
}
