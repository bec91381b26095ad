// The menu screens: the swipeable pages (ScreenScroller) with the nav bar, the main menu,
// character select with its carousel, and the tutorial (FTUE) with its chapters.
using UnityEngine;
using UnityEngine.UI;
using FB = FTUEManager.FTUEButtons;

public static partial class Scene
{
    /// <summary>The pages the scroller swipes through, left to right; the nav bar has a button for each.</summary>
    public static readonly PanelID[] ScrollPages = { PanelID.Shop, PanelID.CharacterSelect, PanelID.MainMenu, PanelID.Egg, PanelID.FishTank };
    /// <summary>
    /// Index-aligned with ScrollPages: nav button i moves the tank camera to pageCameras[i]. Both
    /// arrays must keep the same length and order.
    /// </summary>
    static readonly CameraPositions[] pageCameras = { CameraPositions.Shop, CameraPositions.Feed, CameraPositions.MainMenu, CameraPositions.Eggs, CameraPositions.Fishtank };

    /// <summary>Marks a UI rect as a tutorial target.</summary>
    static void FtueTarget(Component c, FB id)
    {
        // The highlight and the arrow are both anchored to the target's own rect.
        var m = c.gameObject.AddComponent<UI_FTUEMapButton>();
        m.buttonToMap = id; m.highlightLocator = m.arrowLocator = (RectTransform)c.transform;
    }

    /// <summary>
    /// Order matters here. BuildCharacterSelect looks up "Nav_CharacterSelect", which exists only
    /// after the nav loop has run. BuildTutorial needs the FTUENotifier that the nav loop wires
    /// into the play button.
    /// </summary>
    static partial void BuildMenus()
    {
        Canvas.gameObject.AddComponent<CharacterArtLoader>();
        // Only the FTUE, Game, MainNav and Currency panels and the scroll pages start active;
        // every other panel starts inactive.
        foreach (var id in System.Enum.GetValues(typeof(PanelID)))
            PanelObj((PanelID)id).gameObject.SetActive((PanelID)id == PanelID.FTUE || (PanelID)id == PanelID.Game || (PanelID)id == PanelID.MainNav || (PanelID)id == PanelID.Currency || System.Array.IndexOf(ScrollPages, id) >= 0);

        // The scroller: every page a panel, swiped by TouchGestures, starting on the menu.
        var scroller = Add<ScreenScroller>("ScreenScroller", Canvas);
        scroller.scrollPanelList = new System.Collections.Generic.List<Panel>();
        // The scroller's panel list follows ScrollPages order, so the swipe order is the array's
        // order.
        foreach (var id in ScrollPages) scroller.scrollPanelList.Add(PanelObj(id).GetComponent<Panel>());
        Set(scroller, "touchGestures", new TouchGestures());
        Set(scroller, "startPanel", PanelID.MainMenu);
        var menu = PanelObj(PanelID.MainMenu).gameObject.AddComponent<MainMenu>();
        Label("Title", menu.transform, 0, 500, "Fish", 800);

        // The nav bar: one button per page; tapping the current page's button again plays.
        var navPanel = PanelObj(PanelID.MainNav);
        var nav = navPanel.gameObject.AddComponent<UIMainNav>();
        var navButtons = new UIMainNavButton[ScrollPages.Length];
        var markers = new GameObject[2];
        var ftue = Add<FTUENotifier>("FTUENotifier", PanelObj(PanelID.FTUE));
        for (int i = 0; i < ScrollPages.Length; i++)
        {
            var id = ScrollPages[i];
            UIMainNavButton nb = null;
            // Buttons are placed at x = -432 + 216·i, which gives -432, -216, 0, 216, 432 for the
            // five pages, putting the main menu's button in the middle. Only that button is named
            // "PlayButton" and calls FuncToComplete; the others start with no action.
            var b = Btn(id == PanelID.MainMenu ? "PlayButton" : "Nav_" + id, navPanel, -432 + 216 * i, -880, id == PanelID.MainMenu ? ftue.FuncToComplete : (UnityEngine.Events.UnityAction)null, 200, 140);
            // The lambda captures nb, which is assigned on the next line. That works because the
            // listener only reads nb when the button is clicked.
            b.onClick.AddListener(() => nb.SetCurrentPanel());
            nb = b.gameObject.AddComponent<UIMainNavButton>();
            nb.button = b; nb.targetPanelID = id;
            b.gameObject.AddComponent<Animator>();
            CameraOnClick(b, pageCameras[i]);
            // Shop falls through to the enum name. CharacterSelect's label uses plain Label while
            // the others use LocLabel.
            var text = id == PanelID.MainMenu ? "Play" : id == PanelID.Egg ? "Eggs" : id == PanelID.FishTank ? "Fish Tank" : id.ToString();
            if (id == PanelID.CharacterSelect) Label("Label", b.transform, 0, 0, text, 200);
            else LocLabel("Label", b.transform, 0, 0, text, 200);
            if (id == PanelID.FishTank || id == PanelID.Egg)
            {
                var name = id == PanelID.FishTank ? "FishTank" : "HatchScreen";
                b.onClick.AddListener(() => nav.ClearNotification(name));
                // The Egg button's marker goes to slot 0 and the FishTank button's to slot 1.
                // These become the hatch and tank markers below, and a click clears the
                // notification named "HatchScreen" or "FishTank" respectively.
                markers[id == PanelID.Egg ? 0 : 1] = Img("Notification", b.transform, 80, 60, 40, 40).gameObject;
            }
            // Every page but Shop becomes a tutorial target; CharacterSelect's button maps to
            // FishScreenButton.
            if (id != PanelID.Shop) FtueTarget(b, id == PanelID.MainMenu ? FB.PlayButton : id == PanelID.FishTank ? FB.TankButton : id == PanelID.Egg ? FB.UnlockEgg : FB.FishScreenButton);
            navButtons[i] = nb;
        }
        nav.mainNavButtons = navButtons;
        Set(nav, "arrowRectTrans", Img("NavArrow", navPanel, 0, -790, 60, 40).rectTransform);
        Set(nav, "notificationMarker_Hatch", markers[0]);
        Set(nav, "notificationMarker_Tank", markers[1]);

        BuildCharacterSelect();
        BuildTutorial(ftue);
    }

    static void BuildCharacterSelect()
    {
        var page = PanelObj(PanelID.CharacterSelect);
        var cs = page.gameObject.AddComponent<CharacterSelect>();
        // Depends on the nav loop having already created a button named "Nav_CharacterSelect"
        // under MainNav. Otherwise Find returns null and this line throws.
        PanelObj(PanelID.MainNav).Find("Nav_CharacterSelect").GetComponent<Button>().onClick.AddListener(cs.Open);

        // The carousel: a ScrollRect whose content holds a blank item, one item per fish and a blank item.
        var view = UI("Carousel", page, 0, 300, 1080, 600);
        var rect = view.gameObject.AddComponent<ScrollRect>();
        rect.vertical = false; rect.viewport = view;
        view.gameObject.AddComponent<Image>();
        // The content is 2400 wide inside a 1080 viewport, and only horizontal scrolling is
        // allowed.
        rect.content = UI("Content", view, 0, 0, 2400, 600);
        var snap = view.gameObject.AddComponent<ScrollSnap>();
        var shrink = Set(view.gameObject.AddComponent<ShrinkScrollEdgeItems>(), "scrollRect", rect);
        Set(view.gameObject.AddComponent<ScreenScrollerNotifier>(), "disableOnDrag", true);
        var item = Obj("FishScrollItem", null, typeof(RectTransform));
        ((RectTransform)item.transform).sizeDelta = new Vector2(300, 600);
        item.AddComponent<ScollShrinkItem>();
        item.AddComponent<FishScrollItem>().fishParent = UI("FishParent", item.transform, 0, 0, 300, 300);
        // The item is turned into a prefab and handed to CharacterSelect as fishScrollItem further
        // down.
        Host.MakePrefab(item);

        Text T(string n, float x, float y, string s = "") => Label(n, page, x, y, s);
        // B labels each button with its own object name.
        Button B(string n, float x, float y, UnityEngine.Events.UnityAction a) { var b = Btn(n, page, x, y, a, 300); Label("Label", b.transform, 0, 0, n, 300); return b; }
        UIMainNavButton toShop = null;
        // toShop is captured before it is assigned further down, which works because it is read
        // only on click. The action both moves the tank camera to the Shop position and switches
        // to the Shop panel. It is shared by the buy-food and cannot-afford buttons.
        UnityEngine.Events.UnityAction shop = () => { FishTank.instance.SetFishtankCamera(CameraPositions.Shop); toShop.SetCurrentPanel(); };
        // The select and buy-cash buttons, and the "Selected" label, all sit at (0, -150).
        var select = B("SelectButton", 0, -150, () => cs.SelectCharacter());
        select.gameObject.AddComponent<Animator>();
        var buyCash = B("BuyCashButton", 0, -150, cs.PurchaseCharacterIAP);
        var ad = B("AdPurchaseButton", 0, -280, cs.PurchaseCharacterAds);
        var feed = B("FeedButton", 200, -450, cs.Feed);
        var buyFood = B("BuyFoodButton", -200, -450, shop);
        toShop = buyFood.gameObject.AddComponent<UIMainNavButton>();
        toShop.button = buyFood; toShop.targetPanelID = PanelID.Shop;
        FtueTarget(feed, FB.FeedFishButton); FtueTarget(buyFood, FB.BuyFoodButton);
        var food = UI("FoodBar", page, 0, -350, 600, 40).gameObject.AddComponent<Slider>();
        var abilities = new Animator[3];
        for (int i = 0; i < 3; i++)
        {
            // A per-iteration copy of i. Without it, every lambda would share the loop variable
            // and see its final value, 3.
            int a = i;
            abilities[i] = Btn("AbilityInfo_" + i, page, -200 + 200 * i, -620, () => cs.ShowAbilityInfo(a), 140, 140).gameObject.AddComponent<Animator>();
        }
        var overlay = UI("FishLevelUpOverlay", page);
        var levelUpIcon = Img("AbilityIcon", overlay, 0, 0, 200, 200);
        Btn("LevelUpContinue", overlay, 0, -500, cs.LevelUpOverlayComplete, 300);
        overlay.gameObject.SetActive(false);

        Set(cs, "contentParent", rect.content); Set(cs, "fishScrollItem", item);
        Set(cs, "evolutionContentParent", UI("Evolutions", page, 0, -800, 1000, 150));
        Set(cs, "scrollSnapScript", snap); Set(cs, "scrollShrink", shrink);
        Set(cs, "characterLevelUpContainer", UI("LevelUpFish", overlay, 0, 300, 400, 400));
        Set(cs, "nameField", T("CharacterName", 0, 700)); Set(cs, "subNameField", T("CharacterRarity", 0, 620));
        Set(cs, "rarityColours", new[] { Color.white, Color.blue, Color.magenta, Color.green });
        Set(cs, "tickTrans", Img("Tick", page, 0, 0, 60, 60).rectTransform);
        Set(cs, "selectButton", select); Set(cs, "selectedButton", T("Selected", 0, -150, "Selected").gameObject);
        Set(cs, "buyCashButton", buyCash); Set(cs, "buyCashText", buyCash.GetComponentInChildren<Text>());
        Set(cs, "numLevelText", T("FishLevel", 0, 540)); Set(cs, "maxLevelLabel", LocLabel("MaxLevel", page, 0, 540, "MAX LEVEL").gameObject);
        Set(cs, "abilityAnimators", abilities); Set(cs, "levelUpAbilityIcon", levelUpIcon);
        Set(cs, "levelUpAbilityTitle", Label("AbilityTitle", overlay, 0, -200, ""));
        var cannot = B("CannotAffordButton", 200, -450, shop);
        cannot.gameObject.SetActive(false);
        Set(cs, "cannotAffordButton", cannot);
        Set(cs, "adPurchaseButton", ad); Set(cs, "adPurchaseText", Label("AdCount", ad.transform, 0, -80, ""));
        Set(cs, "lockedMat", new Material((Shader)null) { name = "Locked" }); Set(cs, "unlockedMat", new Material((Shader)null) { name = "Unlocked" });
        Set(cs, "feedButton", feed); Set(cs, "feedButtonCanvasGroup", feed.gameObject.AddComponent<CanvasGroup>());
        Set(cs, "buyFoodButton", buyFood); Set(cs, "feedAmountText", Label("FeedAmount", feed.transform, 0, -80, ""));
        // Each feed uses 10 food, and the feed button fades to half alpha when disabled.
        Set(cs, "feedAmountPerFeed", 10); Set(cs, "disabledFeedButtonAlpha", 0.5f);
        Set(cs, "currencyType", Inventory.CurrencyTypes.FishFood);
        Set(cs, "fishLevelUpOverlay", overlay.gameObject); Set(cs, "foodFillBar", food);
    }

    /// <summary>One tutorial screen: a child of the tutorial panel, hidden until shown.</summary>
    class Ftue
    {
        /// <summary>
        /// key is both the screen object's name and its dictionary key, and next names another key.
        /// start defaults to None, meaning the screen does not start a bookmark.
        /// </summary>
        public string key, next, title, message; public FTUEManager.BookmarkTriggerType start; public bool end, last, confirmCompletes, nextButton, toEggs;
        public FB focus = FB.None; public FTUEManager.ArrowTypes arrow = FTUEManager.ArrowTypes.None; public string navEnabled;
    }

    static void BuildTutorial(FTUENotifier notifier)
    {
        var panel = PanelObj(PanelID.FTUE);
        var A = FTUEManager.BookmarkTriggerType.AutomaticallyPlay; var S = FTUEManager.BookmarkTriggerType.Standalone;
        var down = FTUEManager.ArrowTypes.Downward;
        // Three chains follow: Welcome leads to TapToPlay, EggReady to TapHatchButton, and
        // GenerateCoins to CollectCoins. Only FeedFish is marked last.
        var list = new[]
        {
            new Ftue { key = "FTUE_Intro_Welcome", start = A, next = "FTUE_Intro_TapToPlay", title = "Welcome!", message = "Eat smaller fish to grow. Keep away from bigger ones!", confirmCompletes = true },
            new Ftue { key = "FTUE_Intro_TapToPlay", end = true, focus = FB.PlayButton, arrow = down },
            new Ftue { key = "FTUE_Eggs_Eggsperience", start = S, end = true, title = "Eggsperience", message = "Every round fills your egg bar. Fill it to get an egg!", nextButton = true },
            new Ftue { key = "FTUE_HatchEgg_EggReady", start = S, next = "FTUE_HatchEgg_TapHatchButton", title = "Your egg bar is full", message = "Claim your egg and hatch a new fish!", confirmCompletes = true, navEnabled = "false", toEggs = true },
            new Ftue { key = "FTUE_HatchEgg_TapHatchButton", end = true, focus = FB.ClaimEgg, arrow = down, nextButton = true, navEnabled = "true" },
            new Ftue { key = "FTUE_Tank_GenerateCoins", start = S, next = "FTUE_Tank_CollectCoins", title = "Fish Tank", message = "Your fish earn coins in the tank.", confirmCompletes = true },
            new Ftue { key = "FTUE_Tank_CollectCoins", end = true, focus = FB.TankCollect, arrow = down },
            new Ftue { key = "FTUE_Feeding_FeedFish", start = S, end = true, last = true, focus = FB.FeedFishButton, arrow = down, nextButton = true },
        };
        var mgr = panel.gameObject.AddComponent<FTUEManager>();
        var navToggle = panel.gameObject.AddComponent<FTUEDisableMainNav>();
        var eorButtons = panel.gameObject.AddComponent<SetEORButtonsEnabled>();
        var hl = Obj("FTUE_Highlight", null, typeof(RectTransform), typeof(StickToOtherTransformsPosition));
        Set(hl.AddComponent<UI_FTUEHighlight>(), "followScript", hl.GetComponent<StickToOtherTransformsPosition>());
        Set(hl.GetComponent<UI_FTUEHighlight>(), "rectTransform", hl.transform);
        // The highlight object is made a prefab after its components are set, so the manager gets
        // the finished template.
        mgr.highlightPrefab = Host.MakePrefab(hl);
        mgr.arrowPrefab = Prefab("FTUE_Arrow", typeof(RectTransform), typeof(StickToOtherTransformsPosition), typeof(Animator));
        var screens = new System.Collections.Generic.Dictionary<string, UI_FTUEScreen>();
        foreach (var f in list)
        {
            // Each screen is a child of the FTUE panel named by its key, and starts inactive.
            var s = UI(f.key, panel).gameObject.AddComponent<UI_FTUEScreen>();
            s.gameObject.SetActive(false);
            screens[f.key] = s;
            // bookmarkStart follows from start. TapToPlay keeps start at None, so it is not a
            // bookmark start, while Welcome (AutomaticallyPlay) is.
            s.bookmarkStart = f.start != FTUEManager.BookmarkTriggerType.None; s.bookmarkTriggerType = f.start;
            s.bookmarkEnd = f.end; s.isLastFTUEScreen = f.last;
            s.btnToFocusOn = f.focus; s.arrowDirection = f.arrow; s.arrowOffset = 120;
            s.OnScreenEnable = new UnityEngine.Events.UnityEvent(); s.OnConfirm = new UnityEngine.Events.UnityEvent();
            // Only screens with a title get a single-option popup. Screens without one, such as
            // TapToPlay, show only the focus highlight and arrow.
            if (f.title != null) { s.popupID = PopupWindowContainer.PopupIDs.SingleOption; s.popupTitle = f.title; s.popupMessage = f.message; }
            if (f.confirmCompletes) s.OnConfirm.AddPersistentListener(notifier, "FuncToComplete");
            // The flag is passed as the string argument "false" or "true" of a persistent call.
            // When navEnabled is null, no call is added.
            if (f.navEnabled != null) s.OnScreenEnable.AddPersistentListener(navToggle, "SetMainNavEnabled", f.navEnabled);
            if (f.nextButton) Btn("FTUE_Next", s.transform, 0, -300, notifier.FuncToComplete, 300);
            // Every screen gets its own skip-all button at the top right.
            var skip = Btn("FTUE_SkipAll", s.transform, 400, 880, notifier.SkipAll, 200, 100);
            // The egg step, shown on the end screen, holds its back and hatch buttons off and leads to the egg page.
            if (f.toEggs)
            {
                s.OnScreenEnable.AddPersistentListener(eorButtons, "SetEnabled", "false");
                s.OnConfirm.AddPersistentListener(notifier, "TransitionToHatchScreen");
                s.OnConfirm.AddPersistentListener(eorButtons, "SetEnabled", "true");
                // Skipping from the egg step re-enables the end-of-round buttons, since its
                // confirm, which would otherwise do that, never runs.
                skip.onClick.AddListener(() => eorButtons.SetEnabled(true));
            }
        }
        // This is a second pass because a screen's next may have been created later in the list.
        // Every next must name a key in the list, or the dictionary lookup throws.
        foreach (var f in list) if (f.next != null) screens[f.key].screenToShowOnComplete = screens[f.next];
    }
}
