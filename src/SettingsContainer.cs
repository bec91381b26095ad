/*
 * Gives access to the GlobalSettings asset, loaded once from Resources/GlobalSettings.
 */
using UnityEngine;

public static class SettingsContainer
{
    const string SettingsPath = "GlobalSettings";

    static GlobalSettings settings;

    public static GlobalSettings Get
    {
        get
        {
            if (settings == null)
            {
                settings = Resources.Load<GlobalSettings>(SettingsPath);
                // A missing asset throws here and leaves settings null, so each later access tries
                // the load again instead of returning null.
                if (settings == null) throw new UnityException("Could not load Resources/" + SettingsPath);
            }
            return settings;
        }
    }
}
