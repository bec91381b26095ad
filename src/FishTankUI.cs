/*
 * Drives the fish tank screen: level nodes, the upgrade purchase, the treasure chest counter, and
 * a shop of tank skins that can be previewed, bought and toggled. Skin ownership is kept in
 * PlayerPrefs under "OwnedFishTankSkin_" plus the skin index, and the active skin under
 * "ActiveFishTankSkin", where -1 means none. Each skin's index is its position in tankSkinButtons,
 * and the static instance lets a skin entry call back into the screen so every button refreshes
 * after a press.
 */
using UnityEngine;
using UnityEngine.UI;

public class FishTankUI : MonoBehaviour
{
    /// <summary>
    /// Index of the skin shown in the preview panel, or -1 when no preview is open; it is shared
    /// statically.
    /// </summary>
    public static int skinBeingPreviewed = -1;
  public static FishTankUI instance;

  [SerializeField] private GameObject[] fishtankLevelNodes;
  [SerializeField] private GameObject[] descriptionLevels;
  [SerializeField] private GameObject[] buttonLabelLevels;
  [SerializeField] private TankSkinButton[] tankSkinButtons;
  [SerializeField] private Text costLabel;
  [SerializeField] private Text treasureChestCoinCount;
  [SerializeField] private Text fishCountText;
  [SerializeField] private Text coinPerMinText;
  [SerializeField] private GameObject fishtankLevelUpOverlay;
  [SerializeField] private Button unlockButton;
  [SerializeField] private Text tankLevelText;
  [SerializeField] private Animator upgradePanel;
  [SerializeField] private Animator previewPanel;
  [SerializeField] private Text skinNameText;
  [SerializeField] private Text skinPriceText;

  [System.Serializable]
  public class TankSkinButton
  {
    public string name;
    public bool isAvailableForPurchase;
    public int cost;
    public GameObject purchaseButton;
    public GameObject ownedButton;
    public GameObject equipButton;
    public GameObject unequipButton;
    public Text[] nameReferences;

    private bool isOwned;
    private bool isEquipped;

    /// <summary>
    /// Reloads the owned and active state for this index from PlayerPrefs. It shows either purchase
    /// or owned, shows equip or unequip only once the skin is owned, and sets every name label to
    /// the localized name.
    /// </summary>
    public void UpdateButtonStatus(int _index)
    {
      isEquipped = false;
      isOwned = PlayerPrefs.HasKey("OwnedFishTankSkin_" + _index);

      isEquipped = PlayerPrefs.GetInt("ActiveFishTankSkin", -1) == _index;

      purchaseButton.SetActive(!isOwned);
      ownedButton.SetActive(isOwned);

      equipButton.SetActive(!isEquipped && isOwned);
      unequipButton.SetActive(isEquipped && isOwned);

      for (int i = 0; i < nameReferences.Length; i++)
      {
        nameReferences[i].text = LocManager.Instance.Get(LocManager.Categories.Menu, name);
      }
    }

    /// <summary>
    /// Buys the skin when it is not owned, or toggles it as the active skin when it is owned.
    /// Pressing the active skin clears the selection to -1; pressing any other makes it active.
    /// </summary>
    public void Press(int _index)
    {
      if (!isOwned)
      {
        if (Inventory.Currencies.Subtract(Inventory.CurrencyTypes.Coins, cost, true))
        {
          PlayerPrefs.SetInt("OwnedFishTankSkin_" + _index, 1);
          // A fresh purchase becomes the active skin unless isEquipped was left true by the last
          // status update.
          PlayerPrefs.SetInt("ActiveFishTankSkin", isEquipped ? -1 : _index);
          FishTank.instance.Toggle(true);
          // Closing the preview after a purchase brings back the upgrade panel.
          FishTankUI.instance.CancelPreview();
        }
      }
      else
      {
        isEquipped = PlayerPrefs.GetInt("ActiveFishTankSkin", -1) == _index;
        PlayerPrefs.SetInt("ActiveFishTankSkin", isEquipped ? -1 : _index);
        FishTank.instance.Toggle(true);
      }

      FishTankUI.instance.UpdateSkinButtons();
    }
  }

  private int costToUpgrade;
  [SerializeField] private float expDecayTime = 5.0f;

  private void Awake()
  {
    instance = this;
    RefreshUI();
  }

  /// <summary>
  /// The unlock button is interactable only once egg experience has reached its maximum.
  /// </summary>
  public void Init()
  {
    if (Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP) >= Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max))
      unlockButton.interactable = true;
    else
      unlockButton.interactable = false;
    SetFishtankLevelNodes();
  }

  private void SetFishtankLevelNodes()
  {
    for (int i = 0; i < fishtankLevelNodes.Length; i++)
    {
      // Nodes up to and including the current level are shown, so level 2 shows nodes 0, 1 and 2.
      fishtankLevelNodes[i].SetActive(i <= FishTank.instance.GetTankLevel());
    }
    // The displayed level is one-based, so tank level 2 reads LEVEL 3.
    LocManager.Instance.SetText(tankLevelText, LocManager.Categories.Menu, "LEVEL " + (FishTank.instance.GetTankLevel() + 1), null);
  }

  public void TurnOffFishTank()
  {
    PanelManager.Instance.ReturnToScreen(PanelID.MainMenu);
  }

  public void OpenHatchUI()
  {
    PanelManager.Instance.SwitchToScreen(PanelID.FishTank, PanelID.Egg);
  }

  public void RefreshUI()
  {
    int tankLevel = FishTank.instance.GetTankLevel();
    for (int i = 0; i < descriptionLevels.Length; i++)
    {
      descriptionLevels[i].SetActive(tankLevel == i);
    }
    // Past the last button label there is no further upgrade to offer, so the unlock button is
    // hidden.
    if (tankLevel >= buttonLabelLevels.Length)
    {
      unlockButton.gameObject.SetActive(false);
    }
    else
    {
      for (int i = 0; i < buttonLabelLevels.Length; i++)
      {
        buttonLabelLevels[i].SetActive(tankLevel == i);
      }
      unlockButton.gameObject.SetActive(true);
    }
    // The cost is looked up in the settings list using the current level as the index.
    costToUpgrade = SettingsContainer.Get.tankUpgradeCosts[tankLevel];
    costLabel.text = costToUpgrade.ToString();
    SetFishtankLevelNodes();
    FishTank.instance.UpdateActiveChest();
    coinPerMinText.text = FishTank.instance.GetCoinsPerMinute().ToString();
    fishCountText.text = CharacterSelect.UnlockedCharacterCount + "/" + CharacterArtLoader.Count;
    for (int i = 0; i < tankSkinButtons.Length; i++)
    {
      tankSkinButtons[i].UpdateButtonStatus(i);
    }
  }

  public void PurchaseUpgrade()
  {
    // On success, the main navigation and currency panels stay disabled while the level-up overlay
    // shows, until DisableLevelUpOverlay restores them.
    if (Inventory.Currencies.Subtract(Inventory.CurrencyTypes.Coins, costToUpgrade, true))
    {
      FishTank.instance.LevelUp();
      PanelManager.Instance.DisableScreen(PanelID.MainNav);
      PanelManager.Instance.DisableScreen(PanelID.Currency);
      fishtankLevelUpOverlay.SetActive(true);
      AudioController.Play("UI_Upgrade");
      Leaderboards.instance.PostAchievement(Achievement.UpgradeTank, 100);
    }
  }

  public void DisableLevelUpOverlay()
  {
    PanelManager.Instance.EnableScreen(PanelID.MainNav);
    PanelManager.Instance.EnableScreen(PanelID.Currency);
    fishtankLevelUpOverlay.SetActive(false);
  }

  public void UpdateChestUI(int currentCoins, int maxCoins)
  {
    // Clamping keeps the shown count between 0 and the maximum, so 120 of 100 reads 100/100.
    currentCoins = Mathf.Clamp(currentCoins, 0, maxCoins);
    treasureChestCoinCount.text = currentCoins + "/" + maxCoins;
  }

  // Skins

  public void PreviewSkin(int _index)
  {
    skinBeingPreviewed = _index;
    skinNameText.text = LocManager.Instance.Get(LocManager.Categories.Menu, tankSkinButtons[_index].name);
    skinPriceText.text = tankSkinButtons[_index].cost.ToString();
    FishTank.instance.Toggle(true);
    // Swaps the upgrade panel out for the preview panel; CancelPreview plays the reverse.
    upgradePanel.Play("Off");
    previewPanel.Play("On");
  }

  public void CancelPreview()
  {
    // Does nothing unless a preview is open.
    if (skinBeingPreviewed >= 0)
    {
      skinBeingPreviewed = -1;
      FishTank.instance.Toggle(true);
      upgradePanel.Play("On");
      previewPanel.Play("Off");
    }
  }

  public void UpdateSkinButtons()
  {
    for (int i = 0; i < tankSkinButtons.Length; i++)
    {
      tankSkinButtons[i].UpdateButtonStatus(i);
    }
  }

  public void ToggleSkin()
  {
    // Skips the press when no preview is open (-1) or the index is out of range.
    if (skinBeingPreviewed >= 0 && tankSkinButtons.Length > skinBeingPreviewed)
    {
      tankSkinButtons[skinBeingPreviewed].Press(skinBeingPreviewed);
    }
  }

  public void ToggleSkin(int _index)
  {
    if (_index >= 0 && tankSkinButtons.Length > _index)
    {
      tankSkinButtons[_index].Press(_index);
    }
  }
}
