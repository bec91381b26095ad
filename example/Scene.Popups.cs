// Popups, rate-us, quit, cross-promo, the first purchase offer, language, settings and purchase buttons.
// The popup and language managers sit on the canvas: the popup containers and every localised label are its children.
using System;
using UnityEngine;
using UnityEngine.UI;
using ID = PopupWindowContainer.PopupIDs;
using L = LocManager.Languages;

public static partial class Scene
{
    /// <summary>
    /// Shared font slot that BuildPopups fills with the regular font before making any localised
    /// label, so every LocLabel built later in this build gets that same Font object; until it is
    /// assigned it holds null and a label made earlier would get a null font.
    /// </summary>
    static Font uiFont;
    /// <summary>
    /// Builds an ordinary label through Label, then swaps in the shared font and adds
    /// UILocTextLabel, so the label is tied to the localisation system rather than showing fixed
    /// text only.
    /// </summary>
    static Text LocLabel(string name, Transform parent, float x, float y, string text, float w = 400)
    {
        var t = Label(name, parent, x, y, text, w);
        t.font = uiFont;
        t.gameObject.AddComponent<UILocTextLabel>();
        return t;
    }

    /// <summary>
    /// Makes a purchase button whose click calls PurchaseIAP on a component of type T added to the
    /// same button object. Callers can pass a subclass of IAPPurchaseButton; the product id goes
    /// into that component's productID member, and a localised caption is placed at the button's
    /// centre.
    /// </summary>
    static T Buy<T>(string name, Transform parent, float x, float y, string product, string text) where T : IAPPurchaseButton
    {
        // The click lambda has to be handed to Btn before the component exists, so it captures
        // this local; b is filled in two lines later, and a click reaches PurchaseIAP only after
        // Buy has returned.
        T b = null;
        var btn = Btn(name, parent, x, y, () => b.PurchaseIAP(), 300);
        // Set hands the component back typed as T, which is why b can be used as the purchase
        // button afterwards.
        b = Set(btn.gameObject.AddComponent<T>(), "productID", product);
        LocLabel("Label", btn.transform, 0, 0, text, 300);
        return b;
    }

    /// <summary>
    /// Order matters here: the LocManager and uiFont come first so every later LocLabel gets the
    /// regular font, popupUI must exist before the popup loop wires confirm and cancel to it, and
    /// rateNotifier must exist before both the rate popups and the settings rate button use it.
    /// </summary>
    static partial void BuildPopups()
    {
        var canvas = Canvas.gameObject;
        var loc = canvas.AddComponent<LocManager>();
        // The chained assignment makes RegularFont and uiFont the same Font object.
        loc.RegularFont = uiFont = new Font { name = "Regular" };
        loc.ExtraSupportFont = new Font { name = "ExtraSupport" };
        loc.ThaiFont = new Font { name = "Thai" };
        Set(loc, "FontChangeLanguages", new[] { L.Japanese, L.Chinese_Traditional, L.Chinese, L.Korean, L.Russia, L.Arabic });
        // This array and LanguageSizePercentages are written in matching positions, three
        // languages against three values, so an entry added to one needs a partner in the other.
        loc.LanguagesToUseDifferentSizes = new[] { L.German, L.Russia, L.Thai };
        loc.LanguageSizePercentages = new[] { 0.8f, 0.85f, 1.2f };
        var locNotifier = Add<LocNotifier>("LocNotifier", Canvas);
        var popupUI = canvas.AddComponent<PopupWindowUI>();

        var rateUs = Add<RateUsPanel>("RateUs", Canvas);
        // The rate-us panel waits for 3 playthroughs before it first shows, and 48 hours after the
        // player picks later.
        Set(rateUs, "playthroughsBeforeFirstShowing", 3);
        Set(rateUs, "hoursAfterPressingLater", 48);
        var rateNotifier = rateUs.gameObject.AddComponent<RateUsNotifier>();
        PanelObj(PanelID.MainMenu).gameObject.AddComponent<QuitGame>(); // the back key quits from the menu

        // One container per popup id, each with its title, message, image and confirm/cancel buttons.
        var popups = PanelObj(PanelID.Popups);
        // Each entry lists title, message, confirm caption and cancel caption, read by the loop as
        // indexes 0 to 3. Ids missing from this table still get a container, with empty texts and
        // a Cancel caption.
        var layouts = new System.Collections.Generic.Dictionary<ID, string[]>
        {
            { ID.RateUsEnjoy, new[] { "Rate Us", "Are you enjoying the game?", "Yes", "No" } },
            { ID.RateUsPrompt, new[] { "Rate Us", "Would you rate the game in the store?", "Rate Us", "Later" } },
            { ID.DoubleChestCoins, new[] { "Collect", "x0", "Watch an ad for double coins", "Collect" } },
            { ID.FirstPurchasePackage, new[] { "Shop", "Remove Ads and get a mega chest and a mega tin", "Buy", "Cancel" } },
            { ID.SpookyUpdate1, new[] { "Spooky", "Spooky fish have arrived!", "Okay!", "Cancel" } },
            { ID.SpookyUpdate2, new[] { "Spooky", "Hatch a spooky egg to find them!", "Okay!", "Cancel" } },
            { ID.CrossPromo, new[] { "", "", "", "Cancel" } },
        };
        // Enum.GetValues walks every PopupIDs value, so a new id gets a container here without
        // further code; None is the only value skipped.
        foreach (ID id in Enum.GetValues(typeof(ID)))
        {
            if (id == ID.None) continue;
            var img = Img("Popup_" + id, popups, 0, 0, 900, 1100, true);
            var c = img.gameObject.AddComponent<PopupWindowContainer>();
            c.popupId = id;
            // For ids with no entry, l stays null, so each l?[n] below yields null.
            layouts.TryGetValue(id, out var l);
            // Blank or null strings become plain, unlocalised empty labels and only real text gets
            // LocLabel. CrossPromo's empty title and confirm caption therefore stay plain labels.
            Func<string, Transform, float, float, string, Text> label = (n, p, x, y, s) => string.IsNullOrEmpty(s) ? Label(n, p, x, y, "", 800) : LocLabel(n, p, x, y, s, 800);
            c.titleText = label("Title", c.transform, 0, 450, l?[0]);
            // The message always uses the plain Label, so texts such as "x0" are shown as written
            // and carry no localisation component.
            c.messageText = Label("Message", c.transform, 0, 150, l?[1] ?? "", 800);
            c.largeImage = Img("Image", c.transform, 0, -150, 300, 300);
            // The image is hidden in every container; only the CrossPromo case turns it back on.
            c.largeImage.gameObject.SetActive(false);
            var ok = Btn("PopupConfirm", c.transform, 200, -450, popupUI.PopupConfirmed, 300);
            c.confirmButtonText = label("Label", ok.transform, 0, 0, l?[2]);
            var cancel = Btn("PopupCancel", c.transform, -200, -450, popupUI.PopupCancelled, 300);
            // The cancel caption falls back to "Cancel" when the id has no layout entry.
            label("Label", cancel.transform, 0, 0, l?[3] ?? "Cancel");
            c.cancelButton = cancel.gameObject;
            // The whole container starts inactive until it is shown.
            img.gameObject.SetActive(false);

            switch (id)
            {
                // Yes on the enjoy question opens the store rating prompt, and No schedules the
                // next rate-us popup, as Later does on the prompt below.
                case ID.RateUsEnjoy: ok.onClick.AddListener(rateNotifier.OpenRatePrompt); cancel.onClick.AddListener(rateNotifier.ScheduleNextPopup); break;
                case ID.RateUsPrompt: ok.onClick.AddListener(rateNotifier.Rate); cancel.onClick.AddListener(rateNotifier.ScheduleNextPopup); break;
                case ID.DoubleChestCoins:
                    // The chest notifier writes its coin count into this popup's message label;
                    // "x0" is only the starting text.
                    var chest = Set(img.gameObject.AddComponent<TreasureChestNotifier>(), "coinCountText", c.messageText);
                    ok.onClick.AddListener(chest.CollectDouble); cancel.onClick.AddListener(chest.Collect);
                    break;
                case ID.FirstPurchasePackage:
                    // The confirm button gets its own purchase component for the first purchase
                    // package, and its click also starts that purchase.
                    var fppBuy = Set(ok.gameObject.AddComponent<IAPPurchaseButton>(), "productID", IAPManager.FirstPurchasePackageID);
                    ok.onClick.AddListener(fppBuy.PurchaseIAP);
                    break;
                case ID.CrossPromo:
                    var promo = img.gameObject.AddComponent<CrossPromoPopup>();
                    // The cross-promo component shares this container's message, confirm caption
                    // and image, so whatever it writes shows in this popup.
                    promo.bodyText = c.messageText; promo.buttonText = c.confirmButtonText; promo.popupImage = c.largeImage;
                    c.largeImage.gameObject.SetActive(true);
                    ok.onClick.AddListener(ok.gameObject.AddComponent<OpenAppstoreURL>().OpenStorePage);
                    break;
            }
        }

        // The cross-promo button on the menu fills the cross-promo popup from its PopupData.
        var menu = PanelObj(PanelID.MainMenu);
        var uiHandler = Add<UIHandler>("UIHandler", Canvas);
        Set(uiHandler, "game_UI", PanelObj(PanelID.Game).gameObject);
        Set(uiHandler, "mainMenu_UI", menu.gameObject);
        // The popup containers were deactivated above, so the true argument, which includes
        // inactive children, is needed to find the CrossPromoPopup.
        Set(uiHandler, "crossPromo", popups.GetComponentInChildren<CrossPromoPopup>(true));
        var promoData = ScriptableObject.CreateInstance<PopupData>();
        promoData.name = "CrossPromo_Ice";
        promoData.bodyText = "Try our other game!";
        promoData.buttonText = "Play";
        promoData.url = "com.game.ice";
        // A 1 by 1 texture gives the promo data a sprite with a centred pivot.
        promoData.popupSprite = Sprite.Create(new Texture2D(1, 1) { name = "CrossPromo_Ice" }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        PopupWindowNotifier promoNotifier = null;
        // The lambda reads promoNotifier when clicked, after it is assigned below; it shows the
        // popup first, then fills it from promoData.
        var promoBtn = Btn("CrossPromoButton", menu, -400, 650, () => { promoNotifier.ShowPopup(); uiHandler.OpenCrossPromo(promoData); }, 160, 160);
        promoNotifier = promoBtn.gameObject.AddComponent<PopupWindowNotifier>();
        promoNotifier.popupId = ID.CrossPromo;

        // The first purchase offer's button, with the offer's remaining time.
        FirstPurchasePackage fpp = null;
        // Same deferred capture as in Buy: fpp is assigned on the next line, before any click can
        // use it.
        var fppBtn = Btn("FPPButton", menu, 400, 650, () => fpp.OpenFPP(), 200, 160);
        fpp = fppBtn.gameObject.AddComponent<FirstPurchasePackage>();
        Set(fpp, "timerText", Label("Timer", fppBtn.transform, 0, -100, "", 200));
        Set(fpp, "numRoundsToShowFPP", 3);

        // Settings: back, purchases, language, rate, leaderboards and a localised link.
        var settings = PanelObj(PanelID.Settings);
        var settingsComp = settings.gameObject.AddComponent<Settings>();
        // The settings screen covers the nav bar while it is open.
        Btn("SettingsButton", menu, 0, 650, () => { PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Settings); PanelManager.Instance.DisableScreen(PanelID.MainNav); }, 160, 160);
        LocLabel("SettingsTitle", settings, 0, 800, "Settings");
        // Going back re-enables MainNav, undoing the SettingsButton's DisableScreen.
        Btn("SettingsBack", settings, -420, 800, () => { settingsComp.BackButton(); PanelManager.Instance.EnableScreen(PanelID.MainNav); }, 160).gameObject.AddComponent<BackButton>();
        Buy<IAPPurchaseButton>("RemoveAdsButton", settings, -200, 550, IAPManager.NoAdsID, "Remove Ads").gameObject.AddComponent<RemoveAdsButton>();
        // The button gets no action at creation because its listener needs the RestorePurchases
        // component, which only exists once added.
        var restore = Btn("RestorePurchasesButton", settings, 200, 550, null, 300);
        restore.onClick.AddListener(restore.gameObject.AddComponent<RestorePurchases>().Restore);
        LocLabel("Label", restore.transform, 0, 0, "Restore Purchases", 300);
        Btn("LanguagePrevious", settings, -350, 350, locNotifier.ChangeToPreviousLanguage, 120);
        LocLabel("LanguageName", settings, 0, 350, "English");
        Btn("LanguageNext", settings, 350, 350, locNotifier.ChangeToNextLanguage, 120);
        // One button per language in a grid of four columns, 240 apart, with rows 130 apart,
        // placed from the enum's underlying value: value 5 gives column 1, row 1, so x = -120 and
        // y = 70.
        foreach (L lang in Enum.GetValues(typeof(L)))
        {
            // i is declared inside the loop, so each lambda keeps its own language number.
            int i = (int)lang;
            Btn("Language_" + lang, settings, -360 + i % 4 * 240, 200 - i / 4 * 130, () => locNotifier.ChangeLanguage(i), 220, 110);
        }
        var rateBtn = Btn("RateUsButton", settings, -200, -450, rateNotifier.OpenRatePrompt, 300);
        LocLabel("Label", rateBtn.transform, 0, 0, "Rate Us", 300);
        var link = Btn("WebsiteButton", settings, 200, -450, null, 300);
        var url = link.gameObject.AddComponent<LocalisedURLOpener>();
        // The default link is built from the running app's own identifier; englishText holds the
        // link for English.
        url.defaultUrlToOpen = "https://play.google.com/store/apps/details?id=" + Application.identifier;
        url.englishText = "https://en.promo.example";
        link.onClick.AddListener(url.OpenURL);
        var logo = Img("SettingsLogo", settings, 0, -650, 300, 150).gameObject.AddComponent<LocalisedImageSwitch>();
        // Img returns the Image it created, and the switch is pointed at that same Image on its
        // own object.
        logo.imageToSwitch = logo.GetComponent<Image>();
        logo.englishText = "Localisation/Logo_en";
        // Leaderboards.instance is read at click time, so it only has to exist when the button is
        // pressed.
        Btn("LeaderboardsButton", settings, -200, -800, () => Leaderboards.instance.ShowLeaderboards(), 300);
        Btn("AchievementsButton", settings, 200, -800, () => Leaderboards.instance.ShowAchievements(), 300);

        // The store's lasting purchases.
        var shop = PanelObj(PanelID.Shop);
        Buy<IAPPurchaseButton>("BuyMegaChest", shop, -250, -750, IAPManager.MegaChestID, "Collect");
        Buy<IAPPurchaseButton>("BuyMegaTin", shop, 250, -750, IAPManager.MegaTinID, "Fish Food");
    }
}
