// Stand-in for the host side of the Unity player: what a device and the engine do around the
// game's scripts (step a frame, feed touches and keys, send the app to the background and back, quit).
using System;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Builds a scene: objects made inside get Awake and OnEnable once it is built, as a loaded scene does.</summary>
        public static void LoadScene(Action build)
        {
            Engine.BeginLoad();
            try { build(); }
            finally { Engine.EndLoad(); }
        }

        /// <summary>Marks an object as a prefab asset: it gets no messages and is only copied by Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go) { go.isAsset = true; return go; }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(FrameTime); }
        public static void Wait(float seconds) { Frames(Math.Max(1, (int)Math.Round(seconds / FrameTime))); }

        public static void Pause()
        {
            Engine.Broadcast("OnApplicationFocus", false);
            Engine.Broadcast("OnApplicationPause", true);
            PlayerPrefs.Save();
        }
        public static void Resume()
        {
            Engine.Broadcast("OnApplicationPause", false);
            Engine.Broadcast("OnApplicationFocus", true);
        }
        public static void Quit() { Application.Quit(); }

        /// <summary>Clears the scene, the clock and input for a new start in this process.</summary>
        public static void Reset() { Engine.Reset(); Application.ResetQuit(); Debug.Errors.Clear(); }
    }
}
