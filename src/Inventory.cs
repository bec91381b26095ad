/*
 * The player's currencies. Values live in memory and in PlayerPrefs ("Currency_" + type name), so
 * they survive a restart; the optional save flag also flushes PlayerPrefs to disk at once. The caps
 * EggEXP_Max and FishFood_Max start from the global settings until something stores them.
 */
using System;
using UnityEngine;

public static class Inventory
{
    public enum CurrencyTypes
    {
        Coins,
        CurrentScore,
        RoundScore,
        HiScore,
        FishEaten,
        EggEXP,
        EggEXP_Max,
        FishFood,
        FishFood_Max
    }

    const string PlayerPrefsKey = "Currency_";

    /// <summary>
    /// Raised with the currency and its new value whenever a value changes.
    /// </summary>
    public static event Action<CurrencyTypes, int> OnCurrencyChanged;

    static int[] values;

    static int[] Values
    {
        get
        {
            if (values == null) Load();
            return values;
        }
    }

    /// <summary>
    /// Reads every currency from PlayerPrefs; one never stored takes its default.
    /// </summary>
    public static void Load()
    {
        CurrencyTypes[] types = (CurrencyTypes[])Enum.GetValues(typeof(CurrencyTypes));
        values = new int[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            values[i] = PlayerPrefs.GetInt(PlayerPrefsKey + types[i], DefaultValue(types[i]));
        }
    }

    static int DefaultValue(CurrencyTypes type)
    {
        switch (type)
        {
            case CurrencyTypes.EggEXP_Max:
                return (int)SettingsContainer.Get.eggExpCostCurve.Evaluate(0);
            case CurrencyTypes.FishFood_Max:
                return SettingsContainer.Get.maxFishFoodFromTankOne;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Writes every currency to PlayerPrefs and saves them to disk.
    /// </summary>
    public static void Save()
    {
        int[] current = Values;
        for (int i = 0; i < current.Length; i++)
        {
            PlayerPrefs.SetInt(PlayerPrefsKey + (CurrencyTypes)i, current[i]);
        }
        PlayerPrefs.Save();
    }

    public static class Currencies
    {
        public static int Get(CurrencyTypes type)
        {
            return Values[(int)type];
        }

        public static void Set(CurrencyTypes type, int value, bool save = true)
        {
            Values[(int)type] = value;
            PlayerPrefs.SetInt(PlayerPrefsKey + type, value);
            if (save) PlayerPrefs.Save();

            if (OnCurrencyChanged != null) OnCurrencyChanged(type, value);
        }

        public static void Add(CurrencyTypes type, int amount, bool save = true)
        {
            Set(type, Get(type) + amount, save);
        }

        /// <summary>
        /// Takes amount away only when there is at least that much; otherwise nothing changes.
        /// </summary>
        public static bool Subtract(CurrencyTypes type, int amount, bool save = true)
        {
            if (Get(type) < amount) return false;

            Set(type, Get(type) - amount, save);
            return true;
        }
    }
}
