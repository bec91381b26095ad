// The meta game: the fish tank in the world (stages with chest and egg podiums, skins, tank camera
// and its positions, the ad crab) and its screens: tank, eggs, hatching, unlock, shop and feeding.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static partial class Scene
{
    /// <summary>
    /// Puts the tank far below the play area; the camera locators and stages are placed relative to
    /// it.
    /// </summary>
    public static readonly Vector3 TankOrigin = new Vector3(0, -200, 0);

    /// <summary>A world object tapped through the tank camera, calling a method (with an argument) of a target.</summary>
    static Collider2DButton WorldButton(string name, Transform parent, Vector2 pos, Object target, string method, string arg = null)
    {
        // The Collider2DButton gets the box collider and a UnityEvent holding a single persistent
        // call: target.method(arg). The target may be null for now, as the podiums set it
        // afterwards.
        var go = Obj(name, parent, typeof(BoxCollider2D));
        go.transform.localPosition = pos;
        var b = Set(go.AddComponent<Collider2DButton>(), "col", go.GetComponent<BoxCollider2D>());
        var e = new UnityEvent(); e.AddPersistentListener(target, method, arg);
        Set(b, "OnClick", e);
        return b;
    }

    /// <summary>The button also moves the tank camera to a position.</summary>
    static void CameraOnClick(Button b, CameraPositions position)
    {
        // This listener is added after any the button already has, so the camera move runs after
        // them.
        var cam = b.gameObject.AddComponent<TriggerFishtankCamera>();
        cam.cameraPosition = position;
        b.onClick.AddListener(cam.TriggerCameraPosition);
    }

    static GameObject[] Marks(string name, Transform parent, int n, float y)
    {
        var a = new GameObject[n];
        // Spreads the n labels evenly from x = -300 to 300. For n = 5 the step is 150 (-300, -150,
        // 0, 150, 300). For n = 4 it is 200 (-300, -100, 100, 300). Mathf.Max keeps n = 1 from
        // dividing by zero, placing the one label at -300. The texts count from 1.
        for (int i = 0; i < n; i++) a[i] = Label(name + "_" + i, parent, -300 + 600f / Mathf.Max(1, n - 1) * i, y, name + " " + (i + 1), 200).gameObject;
        return a;
    }

    static partial void BuildMeta()
    {
        // The tank in the world, seen by its own camera.
        var tank = Obj("FishTank", null).AddComponent<FishTank>();
        tank.transform.position = TankOrigin;
        var cam = Obj("FishTankCamera", tank.transform, typeof(Camera)).GetComponent<Camera>();
        // The camera sits 10 units in front of the tank, with orthographic size 6 until a locator
        // changes it.
        cam.orthographic = true; cam.orthographicSize = 6; cam.transform.localPosition = new Vector3(0, 0, -10);
        tank.cam = cam; tank.cameraTrans = cam.transform;
        Set(tank, "cameraAnimator", cam.gameObject.AddComponent<Animator>());
        Set(tank, "movementSpeed", 0.01f);
        Set(tank, "fishContainer", Obj("Fish", tank.transform).transform);
        var locators = Obj("CameraLocators", tank.transform).transform;
        // Podium 0 is at (-3, -2) and podium 1 at (3, -2), relative to the stage.
        Vector2 Podium(int i) => new Vector2(-3 + 6 * i, -2);
        foreach (CameraPositions p in System.Enum.GetValues(typeof(CameraPositions)))
        {
            var l = Add<CameraLocator>("Cam_" + p, locators);
            // Fishtank and Eggs use size 8 and every other position 5. The remaining locators sit
            // 4 units apart: a position whose value is 0 lands at x = -16, and one whose value is
            // 4 at x = 0.
            l.positionID = p; l.orthoSize = p == CameraPositions.Fishtank || p == CameraPositions.Eggs ? 8 : 5;
            // The egg page looks at both podiums from a little above, a hatching egg's camera at its own.
            l.transform.localPosition = p == CameraPositions.Eggs ? new Vector3(0, Podium(0).y + 1, -10)
                : p == CameraPositions.EggA || p == CameraPositions.EggB ? (Vector3)Podium(p - CameraPositions.EggA) + new Vector3(0, 0, -10)
                : new Vector3(((int)p - 4) * 4, 0, -10);
        }
        Set(tank, "cameraLocatorContainer", locators);
        // The fish swim in the tank page's view (the Fishtank locator at x = -16 sees 9 by 16 units at size 8), in its
        // upper part between the upgrade button and the top, clear of the buttons. The game moves the rect's centre to its position.
        Set(tank, "swimmingRect", new Rect(-16, 3.9f, 7, 4.2f));
        tank.coinPFX = Prefab("CoinPFX", typeof(ParticleSystem)); tank.coinPFXMega = Prefab("CoinPFXMega", typeof(ParticleSystem));
        Set(tank, "minFishScale", 0.5f); Set(tank, "maxFishScale", 1.5f);
        tank.eggPrefabs = new GameObject[4];
        // The prefab names come from casting each index 0–3 to Egg.Rarity.
        for (int i = 0; i < 4; i++) tank.eggPrefabs[i] = Prefab("Egg_" + (Egg.Rarity)i, typeof(Animator));
        // Tapping the chest at (0, -3) calls CollectCoins on the tank.
        var chestCol = WorldButton("Chest", tank.transform, new Vector2(0, -3), tank, "CollectCoins");
        Obj("ChestArt", chestCol.transform, typeof(Animator));
        Set(tank, "tankChest", chestCol.GetComponent<BoxCollider2D>());
        // The ad crab sits at (6, -3.5), calls CollectAdCrab, and is worth 50 coins.
        tank.adCrab = WorldButton("AdCrab", tank.transform, new Vector2(6, -3.5f), tank, "CollectAdCrab").gameObject;
        tank.adCrabCollider = tank.adCrab.GetComponent<BoxCollider2D>();
        tank.coinsFromAdCrab = 50;
        tank.preFTUECoins = 100;

        // Tank stages: one per tank level and one per skin, each with its chest and two egg podiums.
        TankStage Stage(string name)
        {
            var s = Add<TankStage>(name, tank.transform);
            var chest = s.treasureChest = Add<TreasureChest>("TreasureChest", s.transform);
            Set(chest, "regularChest", Obj("Regular", chest.transform, typeof(Animator)));
            Set(chest, "megaChest", Obj("Mega", chest.transform, typeof(Animator)));
            foreach (var f in new[] { "fullIdlePrefab", "fullIdleMegaPrefab", "megaChestIdlePrefab", "regularCollectPFX", "regularCollectFullPFX", "megaChestCollectFullPFX" })
                Set(chest, f, Prefab(f, typeof(ParticleSystem)));
            var podiums = new FishPodium[2];
            for (int i = 0; i < 2; i++)
            {
                // The button is built with a null target and the EggA or EggB value as a string
                // argument. The next line points its first persistent call at the podium, which
                // exists only once the button's object does.
                var p = podiums[i] = WorldButton("Podium_" + i, s.transform, Podium(i), null, "OnClick", ((int)(i == 0 ? CameraPositions.EggA : CameraPositions.EggB)).ToString()).gameObject.AddComponent<FishPodium>();
                ((UnityEvent)Get(p.GetComponent<Collider2DButton>(), "OnClick")).persistentCalls[0].target = p;
                p.eggLocator = Obj("EggLocator", p.transform).transform;
            }
            Set(s, "podiums", podiums);
            s.gameObject.SetActive(false);
            return s;
        }
        // This makes five level stages and two skin stages, seven in all, each built inactive.
        // Only level 0 is switched on.
        tank.tankLevels = new TankStage[5];
        for (int i = 0; i < 5; i++) tank.tankLevels[i] = Stage("TankLevel_" + i);
        tank.tankSkins = new[] { Stage("TankSkin_Coral"), Stage("TankSkin_Wreck") };
        tank.tankLevels[0].gameObject.SetActive(true);

        // The screens' components sit on objects that are awake from the start (their screens are not).
        var meta = Obj("MetaUI", null).transform;

        // Fish tank screen: chest, upgrade, skins.
        var tp = PanelObj(PanelID.FishTank);
        var tui = Add<FishTankUI>("FishTankUI", meta);
        Text TL(string n, float x, float y, string s = "") => Label(n, tp, x, y, s);
        // FishTank.instance is read at click time, not while building.
        var collect = Btn("CollectButton", tp, 0, -400, () => FishTank.instance.CollectCoins(), 300);
        FtueTarget(collect, FTUEManager.FTUEButtons.TankCollect);
        var upgrade = UI("UpgradePanel", tp, 0, 300, 1000, 600);
        var unlock = Btn("UpgradeTankButton", upgrade, 0, -200, tui.PurchaseUpgrade, 300);
        var overlay = UI("TankLevelUpOverlay", tp);
        // The continue button hides the overlay first, then refreshes the UI, in listener order.
        Btn("TankLevelUpContinue", overlay, 0, -500, tui.DisableLevelUpOverlay, 300).onClick.AddListener(tui.RefreshUI);
        overlay.gameObject.SetActive(false);
        var preview = UI("PreviewPanel", tp, 0, 300, 1000, 600);
        Btn("BuySkinButton", preview, 150, -200, () => tui.ToggleSkin(), 250);
        Btn("CancelPreviewButton", preview, -150, -200, tui.CancelPreview, 250);
        Set(tui, "fishtankLevelNodes", Marks("TankLevelNode", upgrade, 5, 200));
        Set(tui, "descriptionLevels", Marks("TankDescription", upgrade, 5, 100));
        // The upgrade button has four labels, against five level nodes and descriptions.
        Set(tui, "buttonLabelLevels", Marks("UpgradeLabel", unlock.transform, 4, 0));
        var skins = new FishTankUI.TankSkinButton[2];
        for (int i = 0; i < 2; i++)
        {
            // k is a per-iteration copy for the lambdas. The two skins sit at x = -250 and 250.
            int k = i; float x = -250 + 500 * i;
            Btn("PreviewSkin_" + i, tp, x, -600, () => tui.PreviewSkin(k), 200);
            skins[i] = new FishTankUI.TankSkinButton
            {
                name = i == 0 ? "Coral" : "Wreck", isAvailableForPurchase = true, cost = 500 * (i + 1),
                purchaseButton = Btn("BuySkin_" + i, tp, x, -720, () => tui.ToggleSkin(k), 200).gameObject,
                ownedButton = LocLabel("OwnedSkin_" + i, tp, x, -720, "Owned", 200).gameObject,
                equipButton = Btn("EquipSkin_" + i, tp, x, -840, () => tui.ToggleSkin(k), 200).gameObject,
                unequipButton = Btn("UnequipSkin_" + i, tp, x, -840, () => tui.ToggleSkin(k), 200).gameObject,
                nameReferences = new[] { Label("SkinName_" + i, tp, x, -500, "", 200) },
            };
        }
        Set(tui, "tankSkinButtons", skins);
        Set(tui, "costLabel", Label("UpgradeCost", unlock.transform, 0, -80, "", 200));
        Set(tui, "treasureChestCoinCount", TL("ChestCoins", 0, -300)); Set(tui, "fishCountText", TL("TankFishCount", -300, 700));
        Set(tui, "coinPerMinText", TL("CoinsPerMinute", 300, 700)); Set(tui, "fishtankLevelUpOverlay", overlay.gameObject);
        Set(tui, "unlockButton", unlock); Set(tui, "tankLevelText", TL("TankLevel", 0, 800));
        Set(tui, "upgradePanel", upgrade.gameObject.AddComponent<Animator>()); Set(tui, "previewPanel", preview.gameObject.AddComponent<Animator>());
        Set(tui, "skinNameText", Label("SkinName", preview, 0, 100, "")); Set(tui, "skinPriceText", Label("SkinPrice", preview, 0, 0, ""));
        // Closing turns off the tank view first, then moves the camera back to MainMenu.
        CameraOnClick(Btn("TankCloseButton", tp, -420, 850, tui.TurnOffFishTank, 150, 100), CameraPositions.MainMenu);
        CameraOnClick(Btn("TankEggsButton", tp, 420, 850, tui.OpenHatchUI, 150, 100), CameraPositions.Eggs);

        // Egg screen: the egg bar and the claim button.
        var ep = PanelObj(PanelID.Egg);
        var eggs = Add<UIEggScreen>("UIEggScreen", meta);
        // Needs the nav bar's "Nav_Egg" button to exist when this runs; otherwise Find returns
        // null and this throws.
        PanelObj(PanelID.MainNav).Find("Nav_Egg").GetComponent<Button>().onClick.AddListener(eggs.Init);
        var claim = Btn("ClaimEggButton", ep, 0, -300, eggs.UnlockNewEgg, 300);
        FtueTarget(claim, FTUEManager.FTUEButtons.ClaimEgg);
        var bar = UI("EggBar", ep, 0, -300, 600, 60);
        Set(eggs, "subtitleText", LocLabel("EggSubtitle", ep, 0, 700, "Eggs"));
        Set(eggs, "eggBarFill", bar.gameObject.AddComponent<Slider>()); Set(eggs, "eggBarText", Label("EggBarText", bar, 0, 0, ""));
        // The same claim button is assigned to both claimButton and unlockButton, and it shares
        // (0, -300) with the egg bar.
        Set(eggs, "claimButton", claim.gameObject); Set(eggs, "progressBar", bar.gameObject);
        Set(eggs, "infoPanel", Label("EggInfo", ep, 0, 500, "Hatch eggs to find new fish!", 800).gameObject);
        Set(eggs, "unlockButton", claim.gameObject);
        Btn("EggBackButton", ep, -420, 850, eggs.TurnOffFishTank, 150, 100);
        Btn("EggHatchButton", ep, 420, 850, eggs.OpenHatchUI, 150, 100);

        // Hatch screen: the egg of its rarity, its timer, hatch and speed-up buttons.
        var hp = PanelObj(PanelID.HatchScreen);
        var hatch = Add<HatchingUI>("HatchingUI", meta);
        Set(hatch, "timerText", Label("HatchTimer", hp, 0, 200, ""));
        Set(hatch, "hatchButton", Btn("HatchButton", hp, 0, -300, hatch.Hatch, 300));
        Set(hatch, "speedUpAdButton", Btn("SpeedUpAdButton", hp, 0, -450, hatch.SpeedUpWithAd, 300));
        Btn("HatchCloseButton", hp, -420, 850, hatch.Close, 150);
        // Four hatch-egg labels are spread across the screen at y = 500.
        Set(hatch, "rarityEggs", Marks("HatchEgg", hp, 4, 500));

        // Unlock screen: the new fish, claim or use now.
        var up = PanelObj(PanelID.UnlockFish);
        var unlockUI = Add<CharacterUnlock>("CharacterUnlock", meta);
        Set(unlockUI, "characterContainer", UI("UnlockedFish", up, 0, 300, 400, 400));
        Set(unlockUI, "nameField", Label("UnlockedName", up, 0, 700, ""));
        Set(unlockUI, "rarityBackgrounds", Marks("RarityBackground", up, 4, -100));
        Set(unlockUI, "rarityEggs", Marks("RarityEgg", up, 4, -200));
        Set(unlockUI, "rarityLabels", Marks("RarityLabel", up, 4, 600));
        FtueTarget(Btn("ClaimCharacterButton", up, -200, -600, unlockUI.ClaimCharacter, 300), FTUEManager.FTUEButtons.ClaimCharacterButton);
        // "Use now" first calls UseCharacterNow, then ClaimCharacter, in listener order.
        Btn("UseNowButton", up, 200, -600, unlockUI.UseCharacterNow, 300).onClick.AddListener(unlockUI.ClaimCharacter);

        // Shop: fish food, eggs for coins, the egg for money, and the feeding strip (UpgradeUI).
        var sp = PanelObj(PanelID.Shop);
        // Two packs are offered: 10 food for 50 coins and 100 food for 400 coins. The second
        // becomes the HundredFoodButton tutorial target.
        var foods = new[] { new FishFoodButtons { fishFood = 10, coinCost = 50 }, new FishFoodButtons { fishFood = 100, coinCost = 400 } };
        for (int i = 0; i < foods.Length; i++)
        {
            // f is captured before the component is added on the next lines, which works because
            // it is read only on click.
            FishFoodPurchase f = null;
            var b = Btn("BuyFood_" + foods[i].fishFood, sp, -250 + 500 * i, 600, () => f.Purchase(), 300);
            f = b.gameObject.AddComponent<FishFoodPurchase>();
            Set(f, "fishFoodToBuy", foods[i].fishFood); Set(f, "costInCoins", foods[i].coinCost);
            Set(f, "descriptionText", Label("Food", b.transform, 0, 30, "", 300)); Set(f, "coinsText", Label("Cost", b.transform, 0, -30, "", 300));
            if (i == 1) FtueTarget(b, FTUEManager.FTUEButtons.HundredFoodButton);
        }
        for (int i = 0; i < 3; i++)
        {
            EggPurchase e = null;
            // Rarities 0, 1 and 2 sit at x = -350, 0 and 350, costing 500, 1500 and 3000 coins.
            var b = Btn("BuyEgg_" + (Egg.Rarity)i, sp, -350 + 350 * i, 300, () => e.Purchase(), 300);
            e = b.gameObject.AddComponent<EggPurchase>();
            Set(e, "rarityToUnlock", (Egg.Rarity)i); Set(e, "coinCost", new[] { 500, 1500, 3000 }[i]);
            Set(e, "costText", Label("Cost", b.transform, 0, -30, "", 300));
        }
        EggIAPPurchaseButton iap = null;
        var iapBtn = Btn("BuyEggIAP_Epic", sp, 0, 100, () => iap.PurchaseIAP(), 300);
        // Set returns the component, so the calls chain. The product ID is IAPManager.EggIDPrefix
        // followed by "Epic".
        iap = Set(Set(iapBtn.gameObject.AddComponent<EggIAPPurchaseButton>(), "productID", IAPManager.EggIDPrefix + "Epic"), "rarity", Egg.Rarity.Epic);

        var upg = Add<UpgradeUI>("UpgradeUI", meta);
        var strip = UI("FeedStrip", sp, 0, -300, 1080, 400);
        var stripRect = strip.gameObject.AddComponent<ScrollRect>();
        stripRect.vertical = false; stripRect.viewport = strip;
        var content = UI("Content", strip, 0, 0, 1080, 400);
        stripRect.content = content;
        var placeHolder = UI("PlaceHolder", content, 0, 0, 300, 300).gameObject;
        Set(upg, "currencyType", Inventory.CurrencyTypes.FishFood);
        // Each press buys, then updates the slider.
        Set(upg, "buyButton", Btn("FeedStripButton", sp, 200, -650, () => { upg.Purchase(); upg.UpdateSlider(); }, 300));
        Set(upg, "evolveButton", Btn("EvolveButton", sp, -200, -650, upg.LevelUpFishButton, 300).gameObject);
        var fishOverlay = UI("FishLevelUpOverlay", sp);
        Btn("FishLevelUpContinue", fishOverlay, 0, -500, upg.DisableLevelUpOverlay, 300);
        fishOverlay.gameObject.SetActive(false);
        Set(upg, "fishLevelUpOverlay", fishOverlay.gameObject);
        Set(upg, "nameText", Label("FeedFishName", sp, 0, -80, "")); Set(upg, "levelText", Label("FeedFishLevel", sp, 0, -130, ""));
        Set(upg, "fishNameLevelupText", Label("LevelUpName", fishOverlay, 0, 300, ""));
        Set(upg, "fillImage", UI("FeedFill", sp, 0, -520, 600, 40).gameObject.AddComponent<Slider>());
        Set(upg, "scrollSnap", strip.gameObject.AddComponent<ScrollSnap>());
        Set(upg, "placeHolder", placeHolder); Set(upg, "contentParent", content);
        var amount = Img("FeedAmount", sp, 0, -580, 600, 40, true).gameObject.AddComponent<Slider>();
        // The slider's maximum is 100 and it takes whole numbers only; every change is passed to
        // OnAmountSliderValueChange.
        amount.maxValue = 100; amount.wholeNumbers = true;
        amount.onValueChanged.AddListener(upg.OnAmountSliderValueChange);
        Set(upg, "amountSlider", amount); Set(upg, "amountToFeedText", Label("FeedAmountText", amount.transform, 0, 0, ""));
        Set(upg, "scale", 1f);
    }
}
