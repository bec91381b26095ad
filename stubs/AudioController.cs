// Stands for the ClockStone Audio Toolkit (AudioController, AudioObject). No sound is played:
// the controller keeps which audio ids are playing, the category volumes, the paused categories and the mute switch.
using System.Collections.Generic;
using UnityEngine;

public class AudioObject
{
    public float volume = 1f;
    public string audioID { get; }
    internal AudioObject(string id) { audioID = id; }
}

public static class AudioController
{
    static readonly Dictionary<string, AudioObject> playing = new Dictionary<string, AudioObject>();
    static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
    static readonly HashSet<string> pausedCategories = new HashSet<string>();
    static bool muted;

    public static IEnumerable<string> PlayingAudioIDs => playing.Keys;
    public static bool IsCategoryPaused(string categoryName) => pausedCategories.Contains(categoryName);
    public static bool IsSoundMuted() => muted;

    public static AudioObject Play(string audioID)
    {
        if (string.IsNullOrEmpty(audioID)) { Debug.LogWarning("AudioController: no audio id given"); return null; }
        // Any non-empty id counts as playing until Stop, unlike the toolkit, where an unknown id
        // gives null and a clip stops playing once it ends.
        return playing[audioID] = new AudioObject(audioID);
    }

    public static bool Stop(string audioID) => playing.Remove(audioID);
    public static bool IsPlaying(string audioID) => audioID != null && playing.ContainsKey(audioID);
    public static void SetCategoryVolume(string name, float volume) => categoryVolumes[name] = volume;
    public static float GetCategoryVolume(string name) => categoryVolumes.TryGetValue(name, out float v) ? v : 1f;
    public static void PauseCategory(string categoryName, float fadeOut = 0f) => pausedCategories.Add(categoryName);
    public static void UnpauseCategory(string categoryName, float fadeIn = 0f) => pausedCategories.Remove(categoryName);
    public static void MuteSound(bool mute) => muted = mute;
}
