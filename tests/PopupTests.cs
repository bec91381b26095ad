// Popups, language, leaderboards, purchases and saved progress, through the start's scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ID = PopupWindowContainer.PopupIDs;

/// <summary>
/// Covers the popup queue, language choice, sign-in, purchases and rate-us timing. Several tests
/// quit and restart on the same prefs file to check what is kept.
/// </summary>
public class PopupTests
{
    /// <summary>
    /// First throws if no Text with that name exists in the scene.
    /// </summary>
    static Text Txt(string name) => UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == name);
    /// <summary>
    /// Lists the ids of every open popup container, joined by commas; the result is "" when no
    /// popup is open.
    /// </summary>
    static string Showing() => string.Join(",", UnityEngine.Object.FindObjectsOfType<PopupWindowContainer>().Select(c => c.popupId));

    /// <summary>A start past the tutorial, its popups closed.</summary>
    static Play Start(string prefs = null)
    {
        var p = new Play(prefs);
        // The skip is tapped only when it shows. After a reload with saved progress, the tutorial
        // may not appear at all.
        if (p.Do("show").Contains("FTUE_SkipAll")) p.Do("tap FTUE_SkipAll");
        // Confirms up to three popups, stopping early once none is open.
        for (int i = 0; i < 3 && Showing() != ""; i++) p.Do("tap PopupConfirm");
        return p;
    }

    /// <summary>Runs a start with Debug.Log lines gathered.</summary>
    static List<string> Logs(Action run)
    {
        var logs = new List<string>();
        // Only the log message is kept; the stack trace and log type are dropped.
        Action<string, string, LogType> add = (m, s, t) => logs.Add(m);
        Debug.LogMessage += add;
        // The handler is removed in finally, so a failing run cannot leave it attached for later
        // tests.
        try { run(); } finally { Debug.LogMessage -= add; }
        return logs;
    }

    [Fact]
    public void QuitPopupQueuesCrossPromoAndRunsCallbacks()
    {
        using var p = Start();
        p.Do("key Escape");
        // The quit question appears in the container with the AdCrab id.
        Assert.Equal("AdCrab", Showing());
        Assert.Equal("Would you like to quit?", Txt("Message").text);
        p.Do("tap CrossPromoButton");
        // The cross-promo button leaves the quit popup open.
        Assert.Equal("AdCrab", Showing());
        p.Do("tap PopupCancel");
        Assert.False(Application.HasQuit);
        // Cancelling the quit does not quit the app. The cross-promo popup queued behind it shows
        // next.
        Assert.Equal("CrossPromo", Showing());
        Assert.Equal("Try our other game!", Txt("Message").text);
        Application.OpenedURLs.Clear();
        Assert.Contains("tap PopupConfirm: ok", p.Do("tap PopupConfirm"));
        // Confirming the cross-promo opens exactly one store link and empties the popup queue.
        Assert.Equal(new[] { "market://details?id=com.game.ice" }, Application.OpenedURLs);
        Assert.Equal("", Showing());
        // A second Escape, confirmed this time, does quit.
        p.Do("key Escape", "tap PopupConfirm");
        Assert.True(Application.HasQuit);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void LanguageButtonsRelabelAndAreKept()
    {
        using var p = Start();
        p.Do("tap SettingsButton");
        Assert.Equal("Settings", Txt("SettingsTitle").text);
        p.Do("tap LanguageNext");
        // From the default English, Next moves to French.
        Assert.Equal(LocManager.Languages.French, LocManager.Instance.CurrentLanguage);
        Assert.Equal("Français", Txt("LanguageName").text);
        p.Do("tap Language_Japanese");
        Assert.Equal("日本語", Txt("LanguageName").text);
        // Japanese switches the title to the ExtraSupport font, the website link and the localised
        // logo sprite.
        Assert.Equal("ExtraSupport", Txt("SettingsTitle").font.name);
        Application.OpenedURLs.Clear();
        p.Do("tap WebsiteButton");
        Assert.Equal(new[] { "https://ja.promo.example" }, Application.OpenedURLs);
        Assert.Equal("Logo_ja", UnityEngine.Object.FindObjectOfType<LocalisedImageSwitch>().imageToSwitch.overrideSprite.name);
        // Previous from Japanese lands on Spanish, as the nav labels and the reload below show.
        // The CharacterSelect label stays as its key.
        p.Do("tap LanguagePrevious", "tap SettingsBack");
        Assert.Contains("Label=\"Tienda\"; Label=\"CharacterSelect\"; Label=\"Jugar\"; Label=\"Huevos\"; Label=\"Pecera\"", p.Do("show"));
        p.Do("quit");
        using var again = Start(p.PrefsFile);
        Assert.Equal(LocManager.Languages.Spanish, LocManager.Instance.CurrentLanguage);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void SignInFailsOnceThenIsSkippedUntilAskedFor()
    {
        Play start = null;
        var first = Logs(() => { start = Start(); start.Do("quit"); });
        // using var disposes in reverse order, so this first start is disposed last. It deletes
        // the shared prefs file only after the second start has finished with it.
        using var _ = start;
        Assert.Contains(first, l => l.StartsWith("Failed to authenticate"));
        Play p = null;
        // The second start reads the failed sign-in flag from the file, so it neither retries
        // sign-in nor posts the 120 score.
        var second = Logs(() => { p = Start(start.PrefsFile); Leaderboards.instance.PostScore(120); });
        using var again = p;
        Assert.DoesNotContain(second, l => l.StartsWith("Failed to authenticate"));
        Assert.DoesNotContain(second, l => l.Contains("score submission"));
        // The player's tap on the leaderboards or achievements signs in again.
        foreach (var button in new[] { "LeaderboardsButton", "AchievementsButton" })
            Assert.Contains(Logs(() => p.Do("tap SettingsButton", "tap " + button)), l => l.StartsWith("Failed to authenticate"));
        // Even after the extra sign-in attempts from the buttons, the failure flag stays at 1.
        Assert.Equal(1, PlayerPrefs.GetInt("GameCenterFailedAuth"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void PurchasesAndRestoreStayUnpaid()
    {
        using var p = Start();
        p.Do("tap Nav_Shop", "tap BuyMegaChest");
        // With Billing.Paid false, the chest purchase fails into a single-option popup.
        Assert.Equal("SingleOption", Showing());
        Assert.Equal("The purchase could not be completed", Txt("Message").text);
        p.Do("tap PopupConfirm", "tap BuyMegaTin", "tap PopupConfirm", "tap PlayButton", "tap SettingsButton", "tap RemoveAdsButton", "tap PopupConfirm", "tap RestorePurchasesButton");
        // None of the unpaid purchase or restore taps may write a purchase flag. The remove-ads
        // button stays visible, and coins stay at 0.
        foreach (var flag in new[] { "NoAds", "HasFPP", "FPP_Purchased", "MegaChestPurchased", "MegaTinPurchased" })
            Assert.False(PlayerPrefs.HasKey(flag), flag);
        Assert.Contains("RemoveAdsButton", p.Do("frames 1", "show"));
        Assert.Equal(0, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Billing_PaidGivesEachFlagItsEffectAndRestoreBringsThemBack()
    {
        try
        {
            using var p = Start();
            // Paid billing is static, so finally resets it and clears owned items for the other
            // tests.
            Billing.Paid = true;
            int maxFood = Inventory.Currencies.Get(Inventory.CurrencyTypes.FishFood_Max);
            p.Do("tap SettingsButton", "tap RemoveAdsButton", "frames 1");
            Assert.DoesNotContain("RemoveAdsButton", p.Do("show"));
            bool went = false;
            // With ads removed, the interstitial hook calls its callback straight away, so went is
            // already true here.
            AdManager.RoundInterstitials(() => went = true);
            Assert.True(went);
            IAPManager.Purchase(IAPManager.FirstPurchasePackageID);
            Assert.False(FirstPurchasePackage.instance.gameObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("HasFPP"));
            IAPManager.Purchase(IAPManager.MegaChestID);
            Assert.Equal(SettingsContainer.Get.coinRewardFromBuyingChestIAP, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));
            IAPManager.Purchase(IAPManager.MegaTinID);
            // The tin only has to raise the food maximum above its value before paid billing.
            Assert.True(Inventory.Currencies.Get(Inventory.CurrencyTypes.FishFood_Max) > maxFood);

            // After clearing all prefs, restoring sets each of the five flags again and re-grants
            // the chest coins once, leaving coins equal to one chest reward.
            PlayerPrefs.DeleteAll();
            p.Do("tap RestorePurchasesButton");
            foreach (var flag in new[] { "NoAds", "HasFPP", "FPP_Purchased", "MegaChestPurchased", "MegaTinPurchased" })
                Assert.Equal(1, PlayerPrefs.GetInt(flag));
            Assert.Equal(SettingsContainer.Get.coinRewardFromBuyingChestIAP, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));
            Assert.Empty(Debug.Errors);
        }
        finally { Billing.Paid = false; Billing.Owned.Clear(); }
    }

    [Fact]
    public void ProgressSurvivesRestart()
    {
        using var p = Start();
        Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, 20000);
        Inventory.Currencies.Set(Inventory.CurrencyTypes.HiScore, 321);
        // A full egg bar allows the egg claim in the tap sequence below. The 20000 coins cover the
        // tank upgrade and the shop buys.
        Inventory.Currencies.Set(Inventory.CurrencyTypes.EggEXP, Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max));
        p.Do("tap Nav_FishTank", "tap UpgradeTankButton", "tap TankLevelUpContinue", "tap Nav_Egg", "tap ClaimEggButton", "tap Nav_Shop", "tap BuyEgg_Common", "tap PopupConfirm",
            "tap BuyFood_10", "tap PopupConfirm", "tap Nav_CharacterSelect", "tap FeedStripButton", "tap PlayButton", "tap SettingsButton", "tap Language_German");
        // The fish at art index 1 is unlocked and selected directly, so the snapshot includes a
        // non-default selection.
        CharacterSelect.AddUnlockedCharacter(CharacterArtLoader.GetArtObj(1).name, Egg.Rarity.Common);
        CharacterSelect.instance.SelectCharacter(CharacterArtLoader.GetArtObj(1).name);
        var before = Saved();
        // Checks that the taps worked: tank level 1 and one egg hatching.
        Assert.Contains("tank 1 | eggs 1", before);
        p.Do("quit");
        using var again = new Play(p.PrefsFile);
        Assert.Equal(before, Saved());
        // Saved progress keeps the tutorial from showing again after the restart.
        Assert.DoesNotContain("FTUE_SkipAll", again.Do("show"));
        Assert.Empty(Debug.Errors);
    }

    /// <summary>
    /// Builds one snapshot line from coins, hi score, unlocked count with the selected fish, tank
    /// level, and the count of the tank's private hatching-egg list read through Scene.Get. It adds
    /// the saved tank string, food and language, so any lost field changes the string.
    /// </summary>
    static string Saved() => string.Join(" | ", "coins " + Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins), "hi " + Inventory.Currencies.Get(Inventory.CurrencyTypes.HiScore),
        "fish " + CharacterSelect.UnlockedCharacterCount + " " + PlayerPrefs.GetString("selectedCharacter"), "tank " + FishTank.instance.GetTankLevel(),
        "eggs " + ((System.Collections.IList)Scene.Get(FishTank.instance, "activeHatchingEggs")).Count, "tankfish " + PlayerPrefs.GetString("fishTankSave"),
        "food " + Inventory.Currencies.Get(Inventory.CurrencyTypes.FishFood), LocManager.Instance.CurrentLanguage.ToString());

    // ---- rules and error paths ----

    [Fact]
    public void PopupQueue_ShowsInOrderAndRunsOnlyTheChosenCallback()
    {
        using var p = Start();
        var ran = new List<string>();
        var ui = PopupWindowUI.instance;
        // A popup given a cancel callback shows a PopupCancel button.
        ui.PopupOrQueue(new PopupMessageBase.PopupInfo("Failed", null, "first", "Okay!", ID.SingleOption, () => ran.Add("ok1"), () => ran.Add("no1")));
        ui.PopupOrQueue(new PopupMessageBase.PopupInfo("Score", null, "second", "Yes", ID.SmallMessage, () => ran.Add("ok2"), () => ran.Add("no2")));
        // The three popups queue behind each other, and only the first one shows.
        ui.PopupOrQueue(ID.RateUsEnjoy);
        Assert.Equal("SingleOption", Showing());
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Button>(), b => b.name == "PopupCancel");
        p.Do("tap PopupConfirm");
        Assert.Equal("SmallMessage", Showing());
        Assert.Equal("second", Txt("Message").text);
        p.Do("tap PopupCancel");
        // Each tap runs only the callback of the button pressed: confirm on the first popup,
        // cancel on the second.
        Assert.Equal(new[] { "ok1", "no2" }, ran);
        Assert.Equal("RateUsEnjoy", Showing());
        p.Do("tap PopupConfirm");
        // Confirming the enjoy question leads to the rate prompt.
        Assert.Equal("RateUsPrompt", Showing());
        ui.PopupOrQueue(new PopupMessageBase.PopupInfo(null, null, "no cancel", "Okay!", ID.SingleOption));
        // Cancel closes the rate prompt, and the queued info-only popup shows. Having no cancel
        // callback, it gets no PopupCancel button.
        p.Do("tap PopupCancel");
        Assert.Equal("SingleOption", Showing());
        Assert.DoesNotContain("PopupCancel", p.Do("show").Split('\n').First(l => l.StartsWith("buttons")));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void RateUs_ShowsAfterPlaythroughsOnceAndAgainAfterLater()
    {
        using var p = Start();
        var rate = RateUsPanel.instance;
        // Two playthroughs are not enough. The third makes ShouldShow true once, and the check
        // itself uses that chance up.
        rate.PlaythroughComplete(); rate.PlaythroughComplete();
        Assert.False(rate.ShouldShow());
        rate.PlaythroughComplete();
        Assert.True(rate.ShouldShow());
        Assert.False(rate.ShouldShow());
        rate.PlaythroughComplete();
        // A fourth playthrough does not bring the prompt back.
        Assert.False(rate.ShouldShow());
        PopupWindowUI.instance.PopupOrQueue(ID.RateUsEnjoy);
        p.Do("tap PopupConfirm");
        Application.OpenedURLs.Clear();
        p.Do("tap PopupConfirm");
        // Confirming the rate prompt opens exactly one store link.
        Assert.Equal(new[] { "market://details?id=com.sysalio.fishybits2" }, Application.OpenedURLs);
        PopupWindowUI.instance.PopupOrQueue(ID.RateUsEnjoy);
        p.Do("tap PopupCancel", "quit");
        // Declining the enjoy question and quitting saves a time for the next prompt.
        Assert.True(PlayerPrefs.HasKey("TimeForNextRateUsPopup"));

        using var later = Start(p.PrefsFile);
        Assert.False(RateUsPanel.instance.ShouldShow());
        // Moving that time one minute into the past, in invariant format, makes the next start
        // due. There ShouldShow is again true exactly once.
        PlayerPrefs.SetString("TimeForNextRateUsPopup", DateTime.Now.AddMinutes(-1).ToString(System.Globalization.CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
        using var due = Start(p.PrefsFile);
        Assert.True(RateUsPanel.instance.ShouldShow());
        Assert.False(RateUsPanel.instance.ShouldShow());
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void FirstPurchasePackage_OffersAfterRoundsAndExpires()
    {
        using var p = Start();
        // Before any rounds, the first-purchase button is hidden.
        Assert.Contains("FPPButton: the button is not showing", p.Do("tap FPPButton"));
        PlayerPrefs.SetInt("RoundsPlayed", 3);
        // With 3 rounds already played, the next play brings up the offer popup over the game
        // panel.
        p.Do("tap PlayButton", "frames 1");
        Assert.Equal("FirstPurchasePackage", Showing());
        Assert.Contains("panels: Game, Popups", p.Do("show"));
        p.Do("tap PopupCancel");
        Assert.Equal("", Showing());
        p.Do("wait 40", "wait 3", "tap MenuButton");
        // 40 + 3 seconds after the offer opened, the menu countdown reads 47 : 59.
        Assert.StartsWith("47 : 59", Txt("Timer").text);
        p.Do("tap FPPButton");
        Assert.Equal("FirstPurchasePackage", Showing());
        p.Do("tap PopupConfirm");
        // Without paid billing, confirming the offer fails into a single-option popup, and the
        // package stays active.
        Assert.Equal("SingleOption", Showing());
        Assert.True(FirstPurchasePackage.instance.isActiveAndEnabled);

        // An expiry one second in the past makes the package hide on the next start.
        PlayerPrefs.SetString("FPPExpirationTime", DateTime.Now.AddSeconds(-1).ToString());
        PlayerPrefs.Save();
        p.Do("quit");
        using var expired = Start(p.PrefsFile);
        Assert.False(FirstPurchasePackage.instance.gameObject.activeSelf);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Language_FromSystemOrSavedChoiceElseEnglish()
    {
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            // A German system UI culture picks German, with a smaller title font and the Regular
            // font.
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            using (var p = Start())
            {
                Assert.Equal(LocManager.Languages.German, LocManager.Instance.CurrentLanguage);
                p.Do("tap SettingsButton");
                Assert.Equal("Einstellungen", Txt("SettingsTitle").text);
                Assert.True(Txt("SettingsTitle").fontSize < 14);
                Assert.Equal("Regular", Txt("SettingsTitle").font.name);
            }
            // Dutch is not offered, so the language falls back to English.
            CultureInfo.CurrentUICulture = new CultureInfo("nl-NL");
            using (var p = Start())
            {
                Assert.Equal(LocManager.Languages.English, LocManager.Instance.CurrentLanguage);
                p.Do("tap SettingsButton", "tap Language_Thai");
                Assert.Equal("Thai", Txt("SettingsTitle").font.name);
                p.Do("quit");
                // The saved Thai choice wins over the French system culture on restart.
                CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
                using var again = Start(p.PrefsFile);
                Assert.Equal(LocManager.Languages.Thai, LocManager.Instance.CurrentLanguage);
            }
        }
        finally { CultureInfo.CurrentUICulture = culture; }
        Assert.Empty(Debug.Errors);
    }
}
