/*
 * Stores designer-tuned game values in a ScriptableObject asset: per-stage scale, camera and
 * effects, egg costs and unlock timers, fish food caps, evolution buffs, chest coin caps and
 * rates, and tank upgrade prices. The types only hold data and compute nothing.
 */
using UnityEngine;

[System.Serializable]
public class GameProgressionSettings
{
    public float scale;
    [Header("FOV size = ortho / 5")] public float cameraOrthoSize;
    public SkyboxScriptable skyboxOverride;
    public GameObject evolutionPFX, deathPFX;
}

[System.Serializable]
public class EggTimers
{
    public float[] eggMinutes = new float[4];

    /// <summary>
    /// The indexer reads and writes eggMinutes directly, so an index outside the array (four slots
    /// unless the asset stores another length) throws IndexOutOfRangeException.
    /// </summary>
    public float this[int i] { get { return eggMinutes[i]; } set { eggMinutes[i] = value; } }
}

public class GlobalSettings : ScriptableObject
{
    [Header("Arcade Player Progression")]
    public GameProgressionSettings[] progressionSettings;

    [Header("Egg Values")]
    public Egg.Rarity[] presetUnlockRarities;
    public AnimationCurve eggExpCostCurve;
    public int eggExpCostIncrement;
    public EggTimers unlockTimers;
    public int minutesRemovedForWatchingAd;

    [Header("Fish Food Settings")]
    public AnimationCurve foodPerLevelBeforeUpgrade;
    public float upgradedFishCostPercentage;
    public int maxFishFoodFromTankOne;
    public int maxFishFoodFromTankTwo;
    public int maxFishFoodFromIAP;

    [Header("Evolution Buffs")]
    public float swimSpeedMultiplier;
    public float hungerDepletionMultiplier;
    public float eggXPBonus;

    [Header("Treasure Chest")]
    public int maxCoinsBeforeUpgrade;
    public int maxCoinsAfterUpgrade;
    public int maxCoinsBonusFromIAP;
    public int coinRewardFromBuyingChestIAP;

    //treasure chest earnings
    public int fishCoinsPerMinuteLevel1;
    public int fishCoinsPerMinuteLevel2;
    public int fishCoinsPerMinuteLevel3;
    public int fishCoinsPerMinuteLevel4;

    [Header("Tank Upgrades")]
    public int[] tankUpgradeCosts = new int[5];
}
