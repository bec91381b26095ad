/*
 * Runs the end-of-round screen. Init reads the round's score from Inventory.Currencies, updates
 * the saved hiscore and egg XP, and sets up the texts, egg slider and selected character art. It
 * then starts the ApplyScores coroutine, which animates the XP bar from its pre-round value while
 * the character shrinks back through its art levels. Every navigation method checks inputEnabled
 * and stops that coroutine with StopAllCoroutines. ApplyScores turns inputEnabled off once a
 * non-zero fill finishes, and only the AdManager.RoundInterstitials callback turns it back on.
 */
using System.Collections;
using System;
/// <summary>
/// Controls the EOR screen
/// Handles interactions with buttons
/// Handles starting the xp accumulation process
/// </summary>
using UnityEngine;
using UnityEngine.UI;

public class EOR_UI : MonoBehaviour {
    #region Variables
    /// <summary>
    /// Parent that the selected character's CharacterArt is instantiated under; the art is moved to
    /// this object's layer.
    /// </summary>
    [SerializeField] private Transform fishContainer = null;

    // Tank button character art
    [SerializeField] private Transform tankButtonCharacterContainer = null;

    [Header("Score")]
    [SerializeField] private GameObject scoreBanner = null;
    [SerializeField] private Text scoreBannerText = null;
    [SerializeField] private Text hiScoreText = null;

    [SerializeField] private GameObject hiscoreBanner = null;
    [SerializeField] private Text hiScoreBannerText = null;

    [SerializeField] private Text expText = null; // Text showing xp / max xp
    /// <summary>
    /// Seconds of fill animation per point of score. ApplyScores multiplies it by the score and
    /// clamps the total to one second, so 0.005 × 120 points gives 0.6 s, while 0.005 × 400 is
    /// capped at 1 s.
    /// </summary>
    [SerializeField] private float timeBetweenScoreTicks;
    /// <summary>
    /// Maps level divided by level cap to the character's uniform scale; ApplyScores drives that
    /// input toward zero as the fill runs.
    /// </summary>
    [SerializeField] private AnimationCurve depleteScaleCurve = null;
    /// <summary>
    /// Maps the real 0..1 XP fraction to the slider value, so the bar's fill need not be
    /// proportional to XP.
    /// </summary>
    [SerializeField] private AnimationCurve eggExpFillBiasCurve = null;

    [Header("Egg Progress")]
    [SerializeField] private Slider expSlider = null; // Slider showing xp
    [SerializeField] private Animator eggProgressAnimator = null; 
    [SerializeField] private Button hatchButton = null;
    [SerializeField] private GameObject hatchNotification = null;
    [SerializeField] private GameObject fishTankNotification = null;
    [SerializeField] private Button backButton = null;

    [Header("PFX")]
    [SerializeField] private Animator burstAnimator = null; // Animated burst thing that plays when the xp bar gets incremented
    [SerializeField] private Transform evoPFXContainer = null;
    [SerializeField] private ParticleSystem evoPFX = null; 
    [SerializeField] private ParticleSystem finalEvoPFX = null; 

    /// <summary>
    /// Seconds elapsed in the current fill animation, reset at the start of each ApplyScores run.
    /// </summary>
    private float scoreIncreaseTimer;
    private float fishEatenIncreaseTimer;

    /// <summary>
    /// XP value shown while the bar animates; ApplyScores copies it into expOnEnter when it ends.
    /// </summary>
    private int currentEXP;
    /// <summary>
    /// Egg XP captured by Init before this round's score is added; it is the starting point of the
    /// fill.
    /// </summary>
    private int expOnEnter;

    /// <summary>
    /// Character art instance that is kept between rounds and only rebuilt by Init when its name
    /// differs from the selected character key.
    /// </summary>
    private CharacterArt artObj;

    public static EOR_UI instance = null;

    private int score;
    private int hiscore;
    private int fishEaten;

    private float scaleVal;

    /// <summary>
    /// Gate for every navigation method; it is false from the end of a non-zero fill until the
    /// round interstitial callback runs.
    /// </summary>
    private bool inputEnabled = true;
    #endregion

    #region Methods
    /// <summary>
    /// Keeps the first instance as the static reference; a later instance leaves instance pointing
    /// at the first one.
    /// </summary>
    private void Awake() {
        if(instance == null) {
            instance = this;
        }
    }

    public void OnEnable() {
        Debug.Log("Enabling EOR");
    }

    /// <summary>
    /// Resets the game, hides the fish tank, navigates back and switches from the Panel owning this
    /// object to the Game panel. If no Panel sits above this object, the UnityException is thrown
    /// after the reset and navigation have already run.
    /// </summary>
    public void RestartGame() {
        if(inputEnabled) {
                GameController.ResetGame();
                FishTank.instance.Toggle(false);
                PanelManager.Instance.NavigateBack();
                StopAllCoroutines();
                AudioController.Play("UI_Select");
            Panel panel = GetComponentInParent<Panel>();
            if (panel == null) {
                throw new UnityException("Can't find Panel component anywhere above '" + gameObject.name + "' in the hierarchy");
            }
            PanelID screenID = panel.id;
                PanelManager.Instance.SwitchToScreen(screenID, PanelID.Game);
        }
    }

    /// <summary>
    /// Leaves the EOR panel for the main navigation at the main menu, with the fish tank shown,
    /// scrolling re-enabled and the state set to Menu. Any running fill is stopped, so a
    /// half-played animation never locks input.
    /// </summary>
    public void ReturnToMenu() {
        if(inputEnabled) {
                PanelManager.Instance.DisableScreen(PanelID.EOR);
                FishTank.instance.Toggle(true);
                FishTank.instance.SetFishtankCamera(CameraPositions.MainMenu);
                PanelManager.Instance.EnableScreen(PanelID.MainNav);
                ScreenScroller.Instance.SetCurrentPanel(PanelID.MainMenu);
                ScreenScroller.Instance.scrollEnabled = true;
                GameController.currentState = GameStates.Menu;
                StopAllCoroutines();
                AudioController.Play("UI_Select_T");
        }
    }

    /// <summary>
    /// Same sequence as ReturnToMenu, but it uses the fish tank camera and panel and plays a
    /// different sound.
    /// </summary>
    public void ReturnToFishTank() {
        if(inputEnabled) {
                PanelManager.Instance.DisableScreen(PanelID.EOR);
                FishTank.instance.Toggle(true);
                FishTank.instance.SetFishtankCamera(CameraPositions.Fishtank);
                PanelManager.Instance.EnableScreen(PanelID.MainNav);
                ScreenScroller.Instance.SetCurrentPanel(PanelID.FishTank);
                ScreenScroller.Instance.scrollEnabled = true;
                GameController.currentState = GameStates.Menu;
                StopAllCoroutines();
                AudioController.Play("UI_Select");
        }
    }

    /// <summary>
    /// Same sequence as ReturnToMenu, but it targets the egg camera and Egg panel.
    /// </summary>
    public void ReturnToHatch() {
        if(inputEnabled) {
                PanelManager.Instance.DisableScreen(PanelID.EOR);
                FishTank.instance.Toggle(true);
                FishTank.instance.SetFishtankCamera(CameraPositions.Eggs);
                PanelManager.Instance.EnableScreen(PanelID.MainNav);
                ScreenScroller.Instance.SetCurrentPanel(PanelID.Egg);
                ScreenScroller.Instance.scrollEnabled = true;
                GameController.currentState = GameStates.Menu;
                StopAllCoroutines();
                AudioController.Play("UI_Select");
        }
    }

    /// <summary>
    /// Same sequence as ReturnToMenu, but it uses the Feed camera position and the CharacterSelect
    /// panel.
    /// </summary>
    public void ReturnToCharacterSelect() {
        if(inputEnabled) {
                PanelManager.Instance.DisableScreen(PanelID.EOR);
                FishTank.instance.Toggle(true);
                FishTank.instance.SetFishtankCamera(CameraPositions.Feed);
                PanelManager.Instance.EnableScreen(PanelID.MainNav);
                ScreenScroller.Instance.SetCurrentPanel(PanelID.CharacterSelect);
                ScreenScroller.Instance.scrollEnabled = true;
                GameController.currentState = GameStates.Menu;
                StopAllCoroutines();
                AudioController.Play("UI_Select");
        }
    }

    /// <summary>
    /// Lets the FTUE lock the back and hatch buttons so the player follows the scripted path.
    /// </summary>
    public void SetButtonsEnabledForFTUE(bool Enabled) {
        backButton.interactable = Enabled;
        hatchButton.interactable = Enabled;
    }

    /// <summary>
    /// Called each time the screen opens. With FTUELaunch true the hiscore is left alone and no
    /// FTUE screen is requested, but the score is still added to egg XP.
    /// </summary>
    public void Init(bool FTUELaunch = false) {
        int evoLevel = Player.instance.GetEvoLevel();

        // Bonus egg XP applies only from evo level 9 upward. For example, a score of 200 with an
        // eggXPBonus of 0.25 gives 50, and the product is truncated toward zero by the int cast.
        int bonusXP = (int)(evoLevel >= 9 ? Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore) * SettingsContainer.Get.eggXPBonus : 0f);

        int maxEggXP = Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max);
        expOnEnter = Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP);

        // The displayed score includes the bonus, so the hiscore comparison and the egg XP gain
        // both use the bonus-inclusive value.
        score = Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore) + bonusXP;
        hiscore = Inventory.Currencies.Get(Inventory.CurrencyTypes.HiScore);

        if(!FTUELaunch) {
            if(score > hiscore) {
                hiscore = score;
                Inventory.Currencies.Set(Inventory.CurrencyTypes.HiScore,score);
            }
        }
            // Runs in both modes. The stored value is clamped right after, so a bar at 900/1000
            // that gains 300 is saved as 1000.
            Inventory.Currencies.Add(Inventory.CurrencyTypes.EggEXP,score);

        int eggEXP = Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP);
        if(eggEXP > maxEggXP) Inventory.Currencies.Set(Inventory.CurrencyTypes.EggEXP,maxEggXP);
        
        if(!FTUELaunch) {
            FTUEManager.instance.ShowScreenIfNecessary("FTUE_HatchEgg_EggReady");
        }

        // HiScore text is two different objects that need the same value
        scoreBannerText.text = score.ToString();
        hiScoreText.text = hiscore.ToString();

        hiScoreBannerText.text = hiscore.ToString();
        // The bar starts at the pre-round XP, clamped to the 0..1 fraction before the bias curve
        // is applied; ApplyScores animates it to the new value.
        expSlider.value = eggExpFillBiasCurve.Evaluate(Mathf.Clamp01((float)expOnEnter / (float)maxEggXP));
        expText.text = Mathf.Clamp(expOnEnter,0,maxEggXP) + "/" + maxEggXP.ToString();

        hiscoreBanner.SetActive(false);
        scoreBanner.SetActive(true);

        // Builds the art on the first open and rebuilds it when the selected character changes,
        // putting it on this screen's layer so the UI camera renders it.
        if(artObj == null) {
            artObj = Instantiate<GameObject>(CharacterArtLoader.GetArtObj(PlayerPrefs.GetString("selectedCharacter")).artObj.gameObject,fishContainer,false).GetComponent<CharacterArt>();
            artObj.gameObject.ChangeLayersRecursively(this.gameObject.layer);
        } else if(artObj.name != PlayerPrefs.GetString("selectedCharacter")) {
            Destroy(artObj.gameObject);
            artObj = Instantiate<GameObject>(CharacterArtLoader.GetArtObj(PlayerPrefs.GetString("selectedCharacter")).artObj.gameObject,fishContainer,false).GetComponent<CharacterArt>();
            artObj.gameObject.ChangeLayersRecursively(this.gameObject.layer);
        }

        // Hides every art level, then shows only the one for Player.instance.level; that index
        // must exist in characterArtLevels.
        for(int i = 0; i < artObj.characterArtLevels.Length; i++) {
            artObj.characterArtLevels[i].artGO.SetActive(false);
        }
        artObj.characterArtLevels[Player.instance.level].artGO.SetActive(true);

        // Sets the starting size; ApplyScores then shrinks the character from this scale.
        scaleVal = depleteScaleCurve.Evaluate(((float)Player.instance.Level / (float)Player.instance.GetLevelCap()));

        artObj.transform.localScale = Vector3.one * scaleVal;

        PopulateTankButtonCharacter();

        RateUsPanel.instance.PlaythroughComplete();
        StartScoreTick();
    }

    public void StartScoreTick() {
        StartCoroutine(ApplyScores());
    }

    // clear the last selected fish and instantiate the selected one
    public void PopulateTankButtonCharacter() {
        // Destroy is deferred to the end of the frame, so children stay in place and indexing up
        // to the original count reaches each of them.
        int characterCount = tankButtonCharacterContainer.childCount;
        for(int i = 0; i < characterCount; i++) {
            Destroy(tankButtonCharacterContainer.GetChild(i).gameObject);
        }
        CharacterLoaderScriptable artObj = CharacterArtLoader.GetArtObj(PlayerPrefs.GetString("selectedCharacter"));
        // Falls back to the first character entry when the saved key finds nothing.
        if(artObj == null) artObj = CharacterArtLoader.GetArtObj(0);
        GameObject toInst = artObj.artObj.characterArtLevels[0].meshParent;
        GameObject disp = Instantiate<GameObject>(toInst,tankButtonCharacterContainer);
        // The mesh is scaled up by 100 and moved to the UI layer so it shows on the tank button.
        disp.transform.localScale = Vector3.one * 100.0f;
        disp.ChangeLayersRecursively(LayerMask.NameToLayer("UI"));


    }

    /// <summary>
    /// Coroutine started by Init that animates XP, score-driven scale and art level together over
    /// scoreCountTime seconds, one step per frame.
    /// </summary>
    private IEnumerator ApplyScores() {
        scoreIncreaseTimer = 0f;
        fishEatenIncreaseTimer = 0f;
        int eggXP = Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP);
        int maxEggXP = Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max);
        int currentScore = Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore);
        float scoreCountTime = 0f;
        // Small scores always take half a second; larger ones take timeBetweenScoreTicks × score,
        // at most 1 s.
        if(currentScore < 50) {
            scoreCountTime = 0.5f;
        } else {
            scoreCountTime = Mathf.Clamp(timeBetweenScoreTicks * currentScore, 0f, 1f);
        }
        int scoreTextVal = 0;

        int currentArtLevel = Player.instance.level;

        int evoLevel = Player.instance.GetEvoLevel();

        int bonusXP = (int)(evoLevel >= 9 ? Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore) * SettingsContainer.Get.eggXPBonus : 0f);

        // Recomputes the same bonus as Init, so the target equals the clamped egg XP that Init
        // stored.
        int newExp = Mathf.Clamp(expOnEnter + Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore) + bonusXP,0,maxEggXP);

        bool shouldShowHatchNotif = CharacterArtLoader.GetRarityHasRemainingCharacter(Egg.Rarity.Common) || CharacterArtLoader.GetRarityHasRemainingCharacter(Egg.Rarity.Rare) || CharacterArtLoader.GetRarityHasRemainingCharacter(Egg.Rarity.Epic) || CharacterArtLoader.GetRarityHasRemainingCharacter(Egg.Rarity.Spooky);

        // The hatch badge shows only while some rarity still has a character left, and either the
        // egg is already ready or this round fills the bar (newExp reaches maxEggXP).
        hatchNotification.SetActive(shouldShowHatchNotif && (HatchingUI.instance.IsEggReadyToHatch() || !(newExp < maxEggXP)));
        fishTankNotification.SetActive(FishTank.instance.IsChestFull());

        // With a score of zero the animation is skipped entirely and input stays enabled.
        if(Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore) > 0) {
            evoPFX.Play();
            AudioController.Play("UI_EOR_Burst");
            // eggXP was read after Init added the score, so Filling is false when this round has
            // already filled the bar.
            eggProgressAnimator.SetBool("Filling",eggXP < maxEggXP);
            while(scoreCountTime > scoreIncreaseTimer) {
                scoreIncreaseTimer += Time.deltaTime;
                float t = Mathf.Clamp01(scoreIncreaseTimer / scoreCountTime);
                // XP is interpolated between the two totals; for example, from 300 to 500 at t =
                // 0.5 it shows 400.
                currentEXP = Mathf.FloorToInt(Mathf.Lerp(expOnEnter, newExp, t));
                float prevFillAmount = expSlider.value;
                float newFillAmount = (float)currentEXP / (float)maxEggXP;
                expSlider.value = eggExpFillBiasCurve.Evaluate(newFillAmount);
                expText.text = currentEXP + "/" + maxEggXP;
                scoreTextVal = Mathf.FloorToInt((float)currentScore * (1f - t));
                AudioController.Play("UI_ScoreTick");
                // The curve input falls from level / cap to zero as t goes from 0 to 1, shrinking
                // the character.
                scaleVal = depleteScaleCurve.Evaluate((float)Player.instance.level / (float)Player.instance.GetLevelCap() * (1f - t));

                // With level 4, t just above 0 gives 3 and enables art 4, past 0.25 gives 2 (art
                // 3), past 0.5 gives 1 (art 2, final PFX), and past 0.75 gives 0 (art 1).
                int newLevel = Mathf.FloorToInt((float)Player.instance.level * (1f - t));
                if(newLevel != currentArtLevel) {
                    // turn off old, set new
                    artObj.EnableOnlyArtForLevel(newLevel + 1);
                    if(newLevel == 1) finalEvoPFX.Play();
                    currentArtLevel = newLevel;
                }
                artObj.transform.localScale = Vector3.one*scaleVal;

                // The burst replays only on frames where the bar actually rose and the egg was not
                // already full.
                if(prevFillAmount < expSlider.value && eggXP < maxEggXP) {
                    burstAnimator.Play("Burst_In",0,0f);
                }
                yield return null;
            }

            eggProgressAnimator.SetBool("Filling",false);
            evoPFX.Stop();
            // Navigation is blocked until the round interstitial flow calls back.
            inputEnabled = false;
            AdManager.RoundInterstitials(()=> {
                inputEnabled = true;
            });
        }
        // Carries the displayed value forward as the starting point for the next fill.
        expOnEnter = currentEXP;
        yield break;
    }
    #endregion
}
