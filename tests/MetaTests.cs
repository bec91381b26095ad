// From the start: eggs, the fish tank, fish food and feeding.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using C = Inventory.CurrencyTypes;
using Object = UnityEngine.Object;

/// <summary>
/// Each test starts its own Play on a new prefs file, so progress starts empty. The tests then read
/// and set shared singletons such as FishTank.instance, Inventory.Currencies and PlayerPrefs
/// directly. They can only share those statics because Play.cs turns off parallel test runs for the
/// assembly.
/// </summary>
public class MetaTests
{
    /// <summary>
    /// Skips the whole tutorial, confirms the popup that follows, and runs 30 frames before the
    /// test reads any singleton.
    /// </summary>
    static Play Fresh()
    {
        var p = new Play();
        p.Do("tap FTUE_SkipAll", "tap PopupConfirm", "frames 30");
        return p;
    }

    /// <summary>A touch on a world object of the tank, through the tank camera; it must be on the screen.</summary>
    static string TapWorld(Play p, string name) => TapWorld(p, GameObject.Find(name).transform.position);
    /// <summary>
    /// Projects the world point through the tank camera into screen pixels and fails the test if
    /// the point is off screen. It then touches and releases at that pixel, runs two frames and
    /// returns the commands' printed output.
    /// </summary>
    static string TapWorld(Play p, Vector3 world)
    {
        var s = FishTank.instance.cam.WorldToScreenPoint(world);
        Assert.InRange(s.x, 0, Screen.width);
        Assert.InRange(s.y, 0, Screen.height);
        // Invariant formatting keeps a decimal point in the coordinates even when a test has
        // switched the current culture to de-DE.
        return p.Do(FormattableString.Invariant($"touch {s.x} {s.y}"), "release", "frames 2");
    }

    [Fact]
    public void ClaimAndHatchAnEgg()
    {
        using var p = Fresh();
        // 500 EggEXP is enough to claim an egg. Claiming spends all of it, so the balance drops to
        // 0, as checked below.
        Inventory.Currencies.Set(C.EggEXP, 500);
        p.Do("tap Nav_Egg", "frames 90");
        p.Do("tap ClaimEggButton", "frames 2");
        Assert.Equal(1, FishTank.instance.GetEggCount());
        Assert.Equal(Egg.Rarity.Common, FishTank.instance.GetEgg(0).eggRarity);
        Assert.Equal(0, Inventory.Currencies.Get(C.EggEXP));
        // The claimed egg sits on Podium_0, and tapping it there is what opens the hatch screen.
        TapWorld(p, "Podium_0");
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.HatchScreen));
        p.Do("tap HatchButton", "frames 2");
        Assert.Contains("UnlockedName=\"Pufferfish\"", p.Do("show"));
        Assert.Equal(CharacterLockState.Unlocked, CharacterSelect.IsCharacterUnlocked("Pufferfish"));
        Assert.Equal(0, FishTank.instance.GetEggCount());
        p.Do("tap UseNowButton");
        Assert.Equal("Pufferfish", PlayerPrefs.GetString("selectedCharacter"));
        // Use Now closes the hatch and unlock screens and leaves the egg page's usual panel set.
        Assert.Contains("panels: MainMenu, FishTank, Egg, MainNav", p.Do("show"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Eggs_TimersPurchasesAndBilling()
    {
        using var p = Fresh();
        // Two eggs already counted as unlocked makes the next claim the third egg.
        PlayerPrefs.SetInt("EggsUnlocked", 2); // the third egg is Rare: 120 minutes
        Inventory.Currencies.Set(C.EggEXP, 500);
        p.Do("tap Nav_Egg", "frames 30", "tap ClaimEggButton", "frames 2");
        var egg = FishTank.instance.GetEgg(0);
        Assert.Equal(Egg.Rarity.Rare, egg.eggRarity);
        // The 119–121 window allows for the frames that ran between the claim and this check.
        Assert.InRange((egg.unlockTime - TimeValidator.Instance.GetRealTime()).TotalMinutes, 119, 121);
        TapWorld(p, "Podium_0");
        // Until the timer runs out, the hatch button exists but rejects the tap.
        Assert.Contains("tap HatchButton: the button is not interactable", p.Do("tap HatchButton"));
        // Coins short: no egg; enough: a Common fish; none left of the rarity: a popup.
        p.Do("tap HatchCloseButton", "tap Nav_Shop", "frames 60", "tap BuyEgg_Common");
        Assert.Equal(CharacterLockState.Locked, CharacterSelect.IsCharacterUnlocked("Pufferfish"));
        Inventory.Currencies.Set(C.Coins, 1000);
        p.Do("tap BuyEgg_Common", "frames 2");
        Assert.Equal(CharacterLockState.Unlocked, CharacterSelect.IsCharacterUnlocked("Pufferfish"));
        // 1000 - 500: a Common egg costs 500 coins and hatches straight into the Pufferfish.
        Assert.Equal(500, Inventory.Currencies.Get(C.Coins));
        p.Do("tap ClaimCharacterButton", "frames 2", "tap BuyEgg_Common", "frames 2");
        Assert.Contains("popup: Popup_SingleOption", p.Do("show"));
        // The confirm closes the "none left" popup. Billing is unpaid by default, so the Epic
        // purchase never completes and the Octopus stays locked.
        p.Do("tap PopupConfirm", "tap BuyEggIAP_Epic", "frames 5");
        Assert.Equal(CharacterLockState.Locked, CharacterSelect.IsCharacterUnlocked("Octopus"));
    }

    [Fact]
    public void TankCoinsChestUpgradeAndSkins()
    {
        using var p = Fresh();
        // 300 minutes is far more than the chest holds, so the display shows the cap, 200/200.
        FishTank.instance.GetTankFish(0).ForceLastCollectionTime(TimeValidator.Instance.GetRealTime().AddMinutes(-300));
        p.Do("tap Nav_FishTank", "frames 90");
        Assert.Contains("ChestCoins=\"200/200\"", p.Do("show"));
        Assert.True(FishTank.instance.IsChestFull());
        // Cancelling the collect popup still banks the full 200 coins.
        p.Do("tap CollectButton", "frames 2", "tap PopupCancel", "frames 2");
        Assert.Equal(200, Inventory.Currencies.Get(C.Coins));
        // 240 coins is 10 short of the 250 upgrade cost, so the level stays at 0. With exactly
        // 250, the upgrade spends the balance down to 0.
        Inventory.Currencies.Set(C.Coins, 240);
        p.Do("tap UpgradeTankButton");
        Assert.Equal(0, FishTank.instance.GetTankLevel());
        Inventory.Currencies.Set(C.Coins, 250);
        p.Do("tap UpgradeTankButton", "frames 2", "tap TankLevelUpContinue");
        Assert.Equal(1, FishTank.instance.GetTankLevel());
        Assert.Equal(0, Inventory.Currencies.Get(C.Coins));
        var shown = p.Do("show");
        Assert.Contains("UpgradeCost=\"1000\"", shown);
        // Tank level 1 is shown as "LEVEL 2", and the next upgrade costs 1000.
        Assert.Contains("TankLevel=\"LEVEL 2\"", shown);
        // Previewing swaps the tank stage to the skin before it is bought.
        Assert.Contains("ok", p.Do("tap PreviewSkin_0"));
        Assert.Equal("TankSkin_Coral", FishTank.instance.GetCurrentTankStage().name);
        Inventory.Currencies.Set(C.Coins, 500);
        p.Do("tap BuySkinButton", "frames 2");
        // Buying spends 500 coins and stores skin index 0. The -1 default tells "no key" apart
        // from index 0.
        Assert.Equal(0, PlayerPrefs.GetInt("ActiveFishTankSkin", -1));
        Assert.Equal(0, Inventory.Currencies.Get(C.Coins));
        // "pause" saves progress. The second Play reads the same file and, since it was handed the
        // file, leaves it in place. The first Play deletes the file when it is disposed.
        p.Do("pause");
        using var again = new Play(p.PrefsFile);
        Assert.Equal(1, FishTank.instance.GetTankLevel());
        Assert.Equal("TankSkin_Coral", FishTank.instance.GetCurrentTankStage().name);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Tank_DoubleAdCrabAndCamera()
    {
        using var p = Fresh();
        FishTank.instance.GetTankFish(0).ForceLastCollectionTime(TimeValidator.Instance.GetRealTime().AddMinutes(-50));
        // 50 minutes of tank coins, collected with the popup confirmed, comes to 100 coins.
        p.Do("tap Nav_FishTank", "frames 90", "tap CollectButton", "frames 2", "tap PopupConfirm", "frames 10");
        Assert.Equal(100, Inventory.Currencies.Get(C.Coins));
        var cam = FishTank.instance.cam.transform.position;
        // The precision of 1 compares the camera's x to the tank camera mark rounded to one
        // decimal place.
        Assert.Equal(GameObject.Find("Cam_Fishtank").transform.position.x, cam.x, 1);
        p.Do("tap PlayButton", "frames 90");
        TapWorld(p, "AdCrab");
        p.Do("tap PopupConfirm", "frames 5");
        // Tapping the crab in the tank and confirming its popup adds 50 coins: 100 becomes 150.
        Assert.Equal(150, Inventory.Currencies.Get(C.Coins));
    }

    [Fact]
    public void Tank_PageButtonsScrollToThePagesTheyName()
    {
        using var p = Fresh();
        // The 60-frame waits let the scroller finish moving before the current panel is read.
        p.Do("tap Nav_FishTank", "frames 90", "tap TankEggsButton", "frames 60");
        Assert.Equal(PanelID.Egg, ScreenScroller.Instance.GetCurrentPanel());
        p.Do("tap EggHatchButton", "frames 2");
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.HatchScreen));
        // Closing the hatch screen goes back along the path to the tank page, and the egg page's back button too.
        p.Do("tap HatchCloseButton", "frames 60");
        Assert.Equal(PanelID.FishTank, ScreenScroller.Instance.GetCurrentPanel());
        p.Do("tap TankEggsButton", "frames 60", "tap EggBackButton", "frames 60");
        Assert.Equal(PanelID.FishTank, ScreenScroller.Instance.GetCurrentPanel());
        p.Do("tap TankCloseButton", "frames 120");
        Assert.Equal(PanelID.MainMenu, ScreenScroller.Instance.GetCurrentPanel());
        // Closing the tank also moves the camera back to the main menu mark.
        Assert.Equal(GameObject.Find("Cam_MainMenu").transform.position.x, FishTank.instance.cam.transform.position.x, 1);
    }

    [Fact]
    public void BuyFoodAndFeedUntilEvolved()
    {
        using var p = Fresh();
        p.Do("tap Nav_Shop", "frames 60");
        // With 0 coins, the 10-pack buy is refused and food stays at 0.
        p.Do("tap BuyFood_10", "tap PopupConfirm");
        Assert.Equal(0, Inventory.Currencies.Get(C.FishFood));
        Inventory.Currencies.Set(C.Coins, 1000);
        // The 100-pack costs 400 of the 1000 coins. The 10-pack after it leaves food at 100 and
        // coins at 600 and opens a single-option popup instead.
        p.Do("tap BuyFood_100", "frames 2", "tap PopupConfirm", "tap BuyFood_10", "frames 2");
        Assert.Equal(100, Inventory.Currencies.Get(C.FishFood));
        Assert.Equal(600, Inventory.Currencies.Get(C.Coins));
        Assert.Contains("popup: Popup_SingleOption", p.Do("show"));
        p.Do("tap PopupConfirm", "tap Nav_CharacterSelect", "frames 60");
        var fish = FishTank.instance.GetTankFish(0);
        // Two feed taps together use 20 food (100 to 80) and bring the fish to level 3.
        p.Do("tap FeedButton", "frames 2", "tap FeedButton", "frames 60");
        Assert.Equal(80, Inventory.Currencies.Get(C.FishFood));
        Assert.Equal(3, fish.level);
        // In the tank, a tap on the fish collects its coins and a second one opens the feeding strip for it.
        p.Do("tap LevelUpContinue", "tap Nav_FishTank", "frames 90");
        fish.ForceLastCollectionTime(TimeValidator.Instance.GetRealTime().AddMinutes(-10));
        Assert.True(InView(fish.transform.position));
        TapWorld(p, fish.transform.position);
        // 600 + 10 minutes × 2 = 620.
        Assert.Equal(620, Inventory.Currencies.Get(C.Coins)); // 10 minutes at level 3's 2 coins a minute
        TapWorld(p, fish.transform.position);
        // The second tap scrolls the shop page, which holds the strip, into view.
        Assert.Contains("FeedFishName=\"Clownfish\"", p.Do("frames 60", "show"));
        Assert.Equal(PanelID.Shop, ScreenScroller.Instance.GetCurrentPanel());
        // 40 of the amount slider's 100 feeds the next evolution's 40 food: the bar fills and the fish evolves.
        var c = new Vector3[4];
        ((Component)Scene.Get(UpgradeUI.instance, "amountSlider")).GetComponent<RectTransform>().GetWorldCorners(c);
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. So c[0] and c[2]
        // span the slider, and this touch lands 40% across it at its vertical middle. 80 food - 40
        // = 40.
        p.Do(FormattableString.Invariant($"touch {c[0].x + 0.4f * (c[2].x - c[0].x)} {(c[0].y + c[2].y) / 2}"), "release", "tap FeedStripButton", "frames 5");
        Assert.Equal(40, Inventory.Currencies.Get(C.FishFood));
        // Right after feeding, the bar sits part-filled between 0.1 and 0.9 rather than at an end.
        // The evolution to level 6 only shows after another 30 frames.
        Assert.InRange(GameObject.Find("FeedFill").GetComponent<UnityEngine.UI.Slider>().value, 0.1f, 0.9f);
        p.Do("frames 30");
        Assert.Equal(6, fish.level);
        Assert.Contains("tap FishLevelUpContinue: ok", p.Do("tap FishLevelUpContinue"));
        p.Do("pause");
        using var again = new Play(p.PrefsFile);
        Assert.Equal(fish.level, FishTank.instance.GetTankFish(0).level);
        Assert.Equal(40, Inventory.Currencies.Get(C.FishFood));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Feeding_StripFollowsTheTappedFishAndStopsAtTheLastLevel()
    {
        using var p = Fresh();
        CharacterSelect.AddUnlockedCharacter("Shark", Egg.Rarity.Rare);
        // The saved state puts the Shark at level 18 with an invariant-culture timestamp of now.
        // "pause" then writes it out so the reload below starts with it.
        PlayerPrefs.SetString("Shark_ZenStats", "{\"level\":18,\"fishFoodUsed\":0,\"lastCollectTime\":\"" + TimeValidator.Instance.GetRealTime().ToString(CultureInfo.InvariantCulture) + "\"}");
        p.Do("pause");
        using var again = new Play(p.PrefsFile);
        again.Do("tap FTUE_SkipAll", "tap PopupConfirm", "tap Nav_FishTank", "frames 90");
        // Single throws unless exactly one tank fish has art by that name.
        FishTankSwimmingFish Tank(string name) => Object.FindObjectsOfType<FishTankSwimmingFish>().Single(f => f.CharArt.name == name);
        var shark = Tank("Shark");
        TapWorld(again, shark.transform.position);
        TapWorld(again, shark.transform.position);
        var shown = again.Do("frames 60", "show");
        Assert.Contains("FeedFishName=\"Shark\"", shown);
        Assert.DoesNotContain("FeedStripButton", shown);
        // A full bar at the last level evolves nothing and shows no level-up.
        Assert.Equal(18, shark.level);
        Assert.DoesNotContain("FishLevelUpContinue", shown);
        again.Do("tap Nav_FishTank", "frames 90");
        var clown = Tank("Clownfish");
        // A tap takes every fish under it: the clownfish is tapped where the big shark is not.
        for (int i = 0; i < 100 && (shark.GetComponent<Collider2D>().OverlapPoint(clown.transform.position) || !InView(clown.transform.position)); i++) again.Do("frames 6");
        TapWorld(again, clown.transform.position);
        TapWorld(again, clown.transform.position);
        shown = again.Do("frames 60", "show");
        Assert.Contains("FeedFishName=\"Clownfish\"", shown);
        Assert.Contains("FeedStripButton", shown);
        // A fresh clownfish at level 1 still gets a feed button, unlike the level-18 shark.
        Assert.Equal(1, clown.level);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Tank_FishAndEggTimesOutliveACultureChange()
    {
        // The current culture is saved here and restored in finally, so later tests see the
        // culture they started with.
        var culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            using var p = Fresh();
            PlayerPrefs.SetInt("EggsUnlocked", 2); // Rare: 120 minutes
            Inventory.Currencies.Set(C.EggEXP, 500);
            p.Do("tap Nav_Egg", "frames 30", "tap ClaimEggButton", "frames 2");
            FishTank.instance.GetTankFish(0).ForceLastCollectionTime(TimeValidator.Instance.GetRealTime().AddMinutes(-30));
            // Saves the forced collection time now, so the "pause" save carries it into the
            // reload.
            FishTank.instance.GetTankFish(0).SaveFishState();
            p.Do("pause");
            // Reloading under de-DE checks that times written under en-US still parse. The fish
            // yields 30 coins for 30 minutes, and the egg still has about 120 minutes left.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            using var again = new Play(p.PrefsFile);
            Assert.Equal(30, FishTank.instance.GetTankFish(0).RetrieveCoins());
            Assert.InRange((FishTank.instance.GetEgg(0).unlockTime - TimeValidator.Instance.GetRealTime()).TotalMinutes, 118, 121);
            Assert.Empty(Debug.Errors);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    /// <summary>On the screen through the tank camera, and clear of the UI.</summary>
    static bool InView(Vector3 world)
    {
        var s = FishTank.instance.cam.WorldToScreenPoint(world);
        // A point counts as in view only if it lies at least 60 pixels inside each screen edge and
        // the UI raycast check passes.
        return s.x > 60 && s.x < Screen.width - 60 && s.y > 60 && s.y < Screen.height - 60 && UnityEngine.EventSystems.EventSystem.RaycastAll(s) == null;
    }
}
