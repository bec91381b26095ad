/*
 * Reflects the tank's coin chest on screen by polling FishTank's available coins each frame and
 * redrawing only when the count changes. RefreshArt works out the coin cap from the tank level
 * plus a PlayerPrefs purchase flag, chooses the regular or mega chest, toggles the idle particle
 * effects and sets the animator's CoinsFull bool. BeginCollect opens the collect popup, and
 * Collect later pays out the coins, optionally doubled and clamped to the cap, then plays an
 * effect and redraws. Init must have created the effect instances before RefreshArt touches them,
 * so RefreshArt and IsChestFull call it first.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureChest : MonoBehaviour
{
    [SerializeField] private GameObject regularChest;
    [SerializeField] private GameObject megaChest;

    [Header("PFX")]
    [SerializeField] private GameObject fullIdlePrefab;
    [SerializeField] private GameObject fullIdleMegaPrefab;
    [SerializeField] private GameObject megaChestIdlePrefab;
    private GameObject fullIdlePFX;
    private GameObject fullIdleMegaPFX;
    private GameObject megaChestIdlePFX;

    [SerializeField] private GameObject regularCollectPFX;
    [SerializeField] private GameObject regularCollectFullPFX;
    [SerializeField] private GameObject megaChestCollectFullPFX;

    private Animator currentAnimator;
    private int currentCoins;
    private int maxCoins;
    private bool IAPOwned;
    public static TreasureChest instance;

    private bool initialised;

    internal bool getFTUEExtraCoins;


    /// <summary>
    /// Guarded by initialised, so the three idle effects are instantiated once as children of the
    /// chest, and the static instance is set.
    /// </summary>
    public void Init()
    {
        if (!initialised)
        {
            instance = this;

            fullIdlePFX = Instantiate(fullIdlePrefab, transform);
            fullIdleMegaPFX = Instantiate(fullIdleMegaPrefab, transform);
            megaChestIdlePFX = Instantiate(megaChestIdlePrefab, transform);
            fullIdlePFX.gameObject.SetActive(false);
            fullIdleMegaPFX.gameObject.SetActive(false);
            megaChestIdlePFX.gameObject.SetActive(false);

            // Must be set before RefreshArt, because RefreshArt calls Init again and would
            // otherwise recurse.
            initialised = true;

            RefreshArt();
        }
    }

    private void Update()
    {
        int oldCurrentCoins = currentCoins;

        currentCoins = FishTank.instance.GetAvailableCoins();

        // Art and UI are redrawn only on a change, not every frame.
        if (oldCurrentCoins != currentCoins)
        {
            RefreshArt();

            if (FishTankUI.instance != null)
            {
                FishTankUI.instance.UpdateChestUI(currentCoins, maxCoins);
            }
        }
    }

    public void RefreshArt()
    {
        Init();

        IAPOwned = PlayerPrefs.GetInt("MegaChestPurchased", 0) == 1;


        // The cap is the before- or after-upgrade setting, plus the IAP bonus when the mega chest
        // is owned.
        if (FishTank.instance.GetTankLevel() >= 1)
        {
            maxCoins = SettingsContainer.Get.maxCoinsAfterUpgrade;
        }
        else
        {
            maxCoins = SettingsContainer.Get.maxCoinsBeforeUpgrade;
        }


        if (IAPOwned)
        {
            maxCoins += SettingsContainer.Get.maxCoinsBonusFromIAP;
        }

        // Uses a fresh coin count, not the currentCoins field.
        bool isFull = FishTank.instance.GetAvailableCoins() >= maxCoins;


        if (IAPOwned)
        {
            regularChest.SetActive(false);
            megaChest.SetActive(true);

            if (isFull)
            {
                fullIdleMegaPFX.gameObject.SetActive(true);
                fullIdlePFX.gameObject.SetActive(false);

                megaChestIdlePFX.gameObject.SetActive(false);
            }
            else
            {
                // Only the mega chest has a not-full idle effect; the regular chest shows none
                // when not full.
                megaChestIdlePFX.gameObject.SetActive(true);

                fullIdlePFX.gameObject.SetActive(false);
                fullIdleMegaPFX.gameObject.SetActive(false);
            }

            currentAnimator = megaChest.GetComponent<Animator>();
        }
        else
        {
            regularChest.SetActive(true);
            megaChest.SetActive(false);

            if (isFull)
            {
                fullIdlePFX.gameObject.SetActive(true);
                fullIdleMegaPFX.gameObject.SetActive(false);

                megaChestIdlePFX.gameObject.SetActive(false);
            }
            else
            {
                fullIdlePFX.gameObject.SetActive(false);
                megaChestIdlePFX.gameObject.SetActive(false);
                fullIdleMegaPFX.gameObject.SetActive(false);
            }

            currentAnimator = regularChest.GetComponent<Animator>();
        }

        // The bool is set only on an animator whose object is active in the hierarchy.
        if (currentAnimator.gameObject.activeInHierarchy)
        {
            currentAnimator.SetBool("CoinsFull", isFull);
        }

        if (FishTankUI.instance != null)
        {
            // Passes the cached currentCoins from Update or IsChestFull, which is still 0 when
            // first reached through Init.
            FishTankUI.instance.UpdateChestUI(currentCoins, maxCoins);
        }
    }

    /// <summary>
    /// Opens the Collect Coins window
    /// </summary>
    public void BeginCollect()
    {
        // With no coins the popup is not opened. On the first collect, before the FTUE screen is
        // recorded, Collect is told to add preFTUECoins.
        if (FishTank.instance.GetAvailableCoins() > 0)
        {
            if (!FTUEManager.instance.HasScreenAlreadyBeenShown("FTUE_Tank_CollectCoins"))
            {
                getFTUEExtraCoins = true;
            }

            PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.DoubleChestCoins);

            FTUEManager.instance.CompleteFTUEScreenIfNecessary();
            FTUEManager.instance.SetScreenAsShown("FTUE_Tank_CollectCoins", true);
        }
    }

    /// <summary>
    /// Gives the player their coins.
    /// </summary>
    /// <param name="_doubleCoins">Doubles the amount given, if possible</param>
    public void Collect(bool _doubleCoins = false)
    {
        int coinsToGive = FishTank.instance.GetAvailableCoins(true);

        if (getFTUEExtraCoins)
        {
            coinsToGive += FishTank.instance.preFTUECoins;
        }

        // The doubled amount is computed before the clamp below.
        int potentialCoinsToGive = coinsToGive * (_doubleCoins ? 2 : 1);



        AudioController.Play("UI_CoinCollect");
        // Cleared even when nothing is paid, so the FTUE extra applies to one Collect call only.
        getFTUEExtraCoins = false;

        if (potentialCoinsToGive > 0)
        {
            // wasFull includes the FTUE extra and is computed before doubling.
            bool wasFull = coinsToGive >= maxCoins;

            // With maxCoins 100, 80 doubled is 160 and stays 160; 150 doubled is 300 and becomes
            // 200; 150 undoubled becomes 100.
            potentialCoinsToGive = Mathf.Clamp(potentialCoinsToGive, 0, (_doubleCoins) ? maxCoins * 2 : maxCoins);

            Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, potentialCoinsToGive, true);

            if (currentAnimator.gameObject.activeInHierarchy)
            {
                currentAnimator.SetTrigger("CollectCoins");
                // CoinsFull is cleared right away; RefreshArt below recomputes it from the new
                // coin count.
                currentAnimator.SetBool("CoinsFull", false);
            }

            if (IAPOwned)
            {
                if (wasFull)
                {
                    PFXPool.instance.PlayPFX(megaChestCollectFullPFX, transform.position, gameObject.layer, null);
                }
                else
                {
                    // An owned mega chest that was not full uses the regular collect effect.
                    PFXPool.instance.PlayPFX(regularCollectPFX, transform.position, gameObject.layer, null);
                }
            }
            else
            {
                if (wasFull)
                {
                    PFXPool.instance.PlayPFX(regularCollectFullPFX, transform.position, gameObject.layer, null);
                }
                else
                {
                    PFXPool.instance.PlayPFX(regularCollectPFX, transform.position, gameObject.layer, null);
                }
            }

            RefreshArt();

            // Complete FTUE screen
            FTUEManager.instance.CompleteFTUEScreenIfNecessary();

            CharacterSelect.instance.CheckForInsufficientFood();
        }
    }

    /// <summary>
    /// Compares against maxCoins as last computed by RefreshArt; Init only refreshes it on the
    /// first call.
    /// </summary>
    public bool IsChestFull()
    {
        Init();

        currentCoins = FishTank.instance.GetAvailableCoins();
        
        return currentCoins >= maxCoins;
    }

}
