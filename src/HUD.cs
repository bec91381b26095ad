/*
 * In-game heads-up display. It adds up experience from Player events and fills the experience bar
 * by the fraction between curve levels. It also keeps one fish icon per art level, and handles
 * pause and the frenzy vignette. Subscriptions are made in Start, and ResetGame clears every
 * counter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour
{
  public static HUD instance = null;

  private int level;
  private int experience;
  private float currentSliderExp;
  private float expProgression;

  [SerializeField] private Image expSlider;
  [SerializeField] private Transform fishTransform;
  [SerializeField] private Text fishEatenText;
  [SerializeField] private Text scoreText;
  [SerializeField] private GameObject vignette;
  [SerializeField] private GameObject pauseButton;

  private int fishEaten;

  private void Awake()
  {
    instance = this;
  }

  private void Start()
  {
    Player.onEXPAdded += addXP;

    GameController.ResetGame += ResetXPBar;
  }

	private void OnEnable()
	{
    pauseButton.SetActive(FTUEManager.instance.HasScreenAlreadyBeenShown("FTUE_HatchEgg_TapHatchButton"));
	}

	private void Update()
  {
    // Moves the smoothed value by a step proportional to the remaining gap, so it slows as it
    // nears the target.
    currentSliderExp = Mathf.MoveTowards(currentSliderExp, experience, (experience - currentSliderExp) * Time.deltaTime);
    // The fraction of the way from the current level threshold to the next. For example,
    // thresholds of 100 and 200 with 150 experience give 0.5.
    expProgression = (experience - Player.instance.experienceCurve.Evaluate(level)) / (Player.instance.experienceCurve.Evaluate(level + 1) - Player.instance.experienceCurve.Evaluate(level));
    if (expProgression >= 1)
      level++;
    expSlider.fillAmount = expProgression;
  }

  public void addXP(int xpToAdd)
  {
    experience += xpToAdd;
  }

  private void ResetXPBar()
  {
    expSlider.fillAmount = 0f;
    currentSliderExp = 0f;
    expProgression = 0f;
    level = 0;
    experience = 0;
    fishEaten = 0;
    fishEatenText.text = "0";
  }

  public void UpdateFishIcon(int oldLevel, int level)
  {
    // The index checks skip icons that do not exist among the spawned children.
    if (oldLevel < fishTransform.childCount) fishTransform.GetChild(oldLevel).gameObject.SetActive(false);
    if (level < fishTransform.childCount) fishTransform.GetChild(level).gameObject.SetActive(true);
  }

  public void UpdateFishIcons(CharacterArt artObj)
  {
    int count = fishTransform.childCount;
    for(int i = 0; i < count; i++)
    {
      // Deletes from the last child backwards so each index stays valid while children are removed
      // immediately.
      DestroyImmediate(fishTransform.GetChild(count - i - 1).gameObject);
    }

    count = artObj.characterArtLevels.Length;
    for(int i = 0; i < count; i++)
    {
      GameObject mesh = Instantiate(artObj.characterArtLevels[i].meshParent);
      mesh.transform.SetParent(fishTransform);
      mesh.transform.localScale = Vector3.one;
      mesh.transform.localPosition = Vector3.zero;
      IcyUtils.ChangeLayersRecursively(mesh, LayerMask.NameToLayer("UI"));
      // Icons start hidden; UpdateFishIcon turns on the one for the current level.
      mesh.SetActive(false);
      mesh.transform.SetAsLastSibling();
      mesh.name = "Art Level - " + i; // For easier debugging
    }
  }

  public void Pause()
  {
    GameController.currentState = GameStates.Pause;
    PanelManager.Instance.SwitchToScreen(PanelID.Game, PanelID.Pause);
  }

  public void ToggleFrenzy(bool status)
  {
    vignette.SetActive(status);
  }
}
