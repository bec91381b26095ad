// From the start: screens, character select, tutorial.
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// With skipTutorial false the tutorial's first popup is left up. Otherwise it is skipped and
    /// confirmed, and 30 frames let the screens settle.
    /// </summary>
    static Play Fresh(bool skipTutorial = true)
    {
        var p = new Play();
        if (skipTutorial) p.Do("tap FTUE_SkipAll", "tap PopupConfirm", "frames 30");
        return p;
    }

    [Fact]
    public void SwipeAndNavBarMoveBetweenScreens()
    {
        using var p = Fresh();
        Assert.Equal(PanelID.MainMenu, ScreenScroller.Instance.GetCurrentPanel());
        // While settings are open the Play button is hidden, so the tap reports that it is not
        // showing.
        Assert.Contains("tap PlayButton: the button is not showing", p.Do("tap SettingsButton", "tap PlayButton"));
        p.Do("tap SettingsBack");
        // A left swipe made in steps, followed by 90 frames to settle, moves from the main menu to
        // the Egg page.
        p.Do("touch 900 1000", "drag 600 1000", "drag 300 1000", "release", "frames 90");
        Assert.Equal(PanelID.Egg, ScreenScroller.Instance.GetCurrentPanel());
        // The nav button of the page already on screen cannot be pressed.
        Assert.Contains("tap Nav_Egg: the button is not interactable", p.Do("tap Nav_Egg"));
        p.Do("touch 200 1000", "drag 500 1000", "drag 800 1000", "release", "frames 90");
        Assert.Equal(PanelID.MainMenu, ScreenScroller.Instance.GetCurrentPanel());
        p.Do("tap Nav_FishTank", "frames 90");
        // The show output lists the panels that are enabled on the FishTank page.
        Assert.Contains("panels: FishTank, Egg, Currency, MainNav", p.Do("show"));
        Assert.False(GameObject.Find("Nav_FishTank").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Screens_NavigateBackAndEdges()
    {
        using var p = Fresh();
        // Each switch records the panel it left. NavigateBack returns and re-enables that panel,
        // and on an empty history it returns default(PanelID).
        PanelManager.Instance.SwitchToScreen(PanelID.Egg, PanelID.HatchScreen);
        PanelManager.Instance.SwitchToScreen(PanelID.HatchScreen, PanelID.UnlockFish);
        Assert.Equal(PanelID.HatchScreen, PanelManager.Instance.NavigateBack());
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.HatchScreen));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.UnlockFish));
        Assert.Equal(PanelID.Egg, PanelManager.Instance.NavigateBack());
        Assert.Equal(default(PanelID), PanelManager.Instance.NavigateBack());
        // A swipe right on the first page and a slow drag change nothing.
        p.Do("tap Nav_Shop", "frames 90", "touch 200 1000", "drag 800 1000", "release", "frames 60");
        Assert.Equal(PanelID.Shop, ScreenScroller.Instance.GetCurrentPanel());
        // A one-second hold before dragging makes the drag slow, so the page stays on Shop.
        p.Do("touch 800 1000", "wait 1", "drag 200 1000", "release", "frames 60");
        Assert.Equal(PanelID.Shop, ScreenScroller.Instance.GetCurrentPanel());
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Screens_TouchesReachOnlyThePageOnScreen()
    {
        using var p = Fresh();
        // Character Select's AbilityInfo_1 lies under (540, 340) while its page is on the screen, and only then.
        Assert.DoesNotContain("Health Boost", p.Do("touch 540 340", "release", "frames 2", "show"));
        // Once Character Select is on screen, the same touch opens the ability info.
        p.Do("tap Nav_CharacterSelect", "frames 90");
        Assert.Contains("Health Boost", p.Do("touch 540 340", "release", "frames 2", "show"));
    }

    [Fact]
    public void CharacterSelect_AdsUnlockAndSelect()
    {
        using var p = Fresh();
        p.Do("tap Nav_CharacterSelect", "frames 60");
        var snap = Object.FindObjectOfType<ScrollSnap>();
        snap.SetScrollPos(2); // Turtle: three ads
        Assert.Contains("AdPurchaseButton", p.Do("show"));
        // Two ad watches leave the Turtle locked and show "2/3". The third unlocks the Turtle and
        // selects it.
        p.Do("tap AdPurchaseButton", "frames 5", "tap AdPurchaseButton", "frames 5");
        Assert.Equal(CharacterLockState.Locked, CharacterSelect.IsCharacterUnlocked("Turtle"));
        Assert.Contains("AdCount=\"2/3\"", p.Do("show"));
        p.Do("tap AdPurchaseButton", "frames 5");
        Assert.Equal(CharacterLockState.Unlocked, CharacterSelect.IsCharacterUnlocked("Turtle"));
        Assert.Equal("Turtle", PlayerPrefs.GetString("selectedCharacter"));
        // Scrolling back to index 0 and selecting picks the Clownfish.
        snap.SetScrollPos(0);
        p.Do("tap SelectButton");
        Assert.Equal("Clownfish", PlayerPrefs.GetString("selectedCharacter"));
        p.Do("tap AbilityInfo_1", "frames 2");
        Assert.Contains("Health Boost", p.Do("show"));
        // A new Play from the same prefs file shows that the unlock was saved.
        using var again = new Play(p.PrefsFile);
        Assert.Equal(CharacterLockState.Unlocked, CharacterSelect.IsCharacterUnlocked("Turtle"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void CharacterSelect_LockedFishCannotBeSelected()
    {
        using var p = Fresh();
        p.Do("tap Nav_CharacterSelect", "frames 60");
        Object.FindObjectOfType<ScrollSnap>().SetScrollPos(1); // Pufferfish: bought for money only
        // The Select button is absent from the show output and cannot be tapped, so the earlier
        // choice stands.
        var o = p.Do("show", "tap SelectButton");
        Assert.DoesNotContain("SelectButton,", o);
        Assert.Contains("tap SelectButton: the button is not showing", o);
        Assert.Equal("Clownfish", PlayerPrefs.GetString("selectedCharacter"));
    }

    [Fact]
    public void CharacterSelect_CarouselFlickKeepsThePage()
    {
        using var p = Fresh();
        // A flick at y 1260 scrolls the character carousel instead of the screens, so the name
        // changes while the panel stays.
        var o = p.Do("tap Nav_CharacterSelect", "frames 90", "touch 900 1260", "drag 600 1260", "drag 300 1260", "release", "frames 90", "show");
        Assert.DoesNotContain("CharacterName=\"Clownfish\"", o);
        Assert.Equal(PanelID.CharacterSelect, ScreenScroller.Instance.GetCurrentPanel());
    }

    [Fact]
    public void TutorialChapterSavedResumedAndSkipped()
    {
        using var p = Fresh(false);
        var o = p.Do("show");
        Assert.Contains("Welcome!", o);
        Assert.True(FTUEManager.instance.IsScreenBeingShown());
        // Confirming the welcome popup leads to the tap-to-play step, which carries a highlight
        // and a marker pinned to another transform.
        p.Do("tap PopupConfirm", "frames 2");
        var shown = FTUEManager.instance.LastScreenShown;
        Assert.Equal("FTUE_Intro_Welcome", shown.screenKey);
        var tap = GameObject.Find("FTUE_Intro_TapToPlay");
        Assert.NotNull(tap.GetComponentInChildren<UI_FTUEHighlight>());
        Assert.NotNull(tap.GetComponentInChildren<StickToOtherTransformsPosition>());
        // Restarting mid-chapter starts the chapter again.
        using (var again = new Play(p.PrefsFile)) Assert.Contains("Welcome!", again.Do("show"));
        using (var again = new Play(p.PrefsFile))
        {
            // A second restart that gets past the welcome and taps Play enters the game state, and
            // this saves the chapter.
            again.Do("tap PopupConfirm", "tap PlayButton");
            Assert.Equal(GameStates.Game, GameController.currentState);
        }
        using (var third = new Play(p.PrefsFile))
        {
            // The third run starts with no tutorial screen up, yet the tutorial is not marked
            // complete.
            Assert.DoesNotContain("Welcome!", third.Do("show"));
            Assert.False(FTUEManager.instance.IsScreenBeingShown());
            Assert.False(FTUEManager.instance.IsFTUECompleted);
            // The tank chapter's collect step gives coins before the fish have earned any.
            third.Do("tap Nav_FishTank", "frames 90", "tap PopupConfirm", "tap CollectButton", "frames 2", "tap PopupCancel");
            // The collect step pays out 100 coins.
            Assert.Equal(100, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));
        }
        using var skip = Fresh(false);
        // Skipping marks the tutorial complete and hides its screen, and after that later tutorial
        // screens are refused.
        skip.Do("tap FTUE_SkipAll");
        Assert.True(FTUEManager.instance.IsFTUECompleted);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.FTUE));
        Assert.False(FTUEManager.instance.ShowScreenIfNecessary("FTUE_Feeding_FeedFish"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void TutorialEggStepLeadsFromTheEndScreenToTheEggs()
    {
        using var p = Fresh(false);
        p.Do("tap PopupConfirm", "frames 5", "tap PlayButton", "frames 3");
        Player.instance.Die();
        // The first round's end screen leads through the tutorial, and then a restart starts a
        // second round that the test also ends.
        p.Do("wait 2", "tap PopupConfirm", "frames 120", "tap FTUE_Next", "tap RestartButton", "frames 3");
        Player.instance.Die();
        var o = p.Do("wait 2", "show", "tap MenuButton");
        Assert.Contains("Your egg bar is full", o);
        // While the egg popup is up the Menu button cannot be pressed. Confirming the popup leaves
        // the end screen for the Egg page.
        Assert.Contains("tap MenuButton: the button is not interactable", o);
        p.Do("tap PopupConfirm", "frames 60");
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.EOR));
        Assert.Equal(PanelID.Egg, ScreenScroller.Instance.GetCurrentPanel());
        // The egg is claimed, the tutorial advances, and another round is started and ended.
        p.Do("tap ClaimEggButton", "frames 30", "tap FTUE_Next", "tap PlayButton", "frames 60", "tap PlayButton", "frames 3");
        Player.instance.Die();
        // After the round the Hatch button works, and the tank then holds one egg.
        Assert.Contains("tap HatchButton: ok", p.Do("wait 2", "tap HatchButton"));
        Assert.Equal(1, FishTank.instance.GetEggCount());
        Assert.Empty(Debug.Errors);
    }
}
