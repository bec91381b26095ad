/*
 * Data asset for one character, holding display data, rarity, purchase flags, ad cost and the
 * CharacterArt used to draw it.
 */
using System;
using UnityEngine;
[Serializable]
public class CharStats
{
    public float moveSpeedBonus;
}

public class CharacterLoaderScriptable : ScriptableObject
{
    public string name;
    public string VOSpawn;
    public string VODeath;
    public Egg.Rarity characterRarity;
    [EnumFlags]
    public PurchaseTypes purchaseCurrencies;
    public int AdCost;
    public CharacterArt artObj;

    /// <summary>
    /// Not saved with the asset; CharacterArtLoader.Awake sets it on each run.
    /// </summary>
    [NonSerialized]
    public CharacterLockState lockState;
}
