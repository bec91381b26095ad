// Stand-in for Unity's Input (touches, keys and mouse fed by the host), Screen (a phone in
// portrait), Camera (orthographic screen/world conversion), Debug and Application.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None=0, Backspace=8, Tab=9, Return=13, Escape=27, Space=32, Alpha0=48, Alpha1=49, Alpha2=50, Alpha3=51, Alpha4=52, Alpha5=53, Alpha6=54, Alpha7=55, Alpha8=56, Alpha9=57, A=97, B=98, C=99, D=100, E=101, F=102, G=103, H=104, I=105, J=106, K=107, L=108, M=109, N=110, O=111, P=112, Q=113, R=114, S=115, T=116, U=117, V=118, W=119, X=120, Y=121, Z=122, UpArrow=273, DownArrow=274, RightArrow=275, LeftArrow=276, F1=282, Mouse0=323 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // the host's fingers: id -> (position, down)
        static readonly SortedDictionary<int, Vector2> fingers = new SortedDictionary<int, Vector2>();
        static readonly Dictionary<int, Touch> last = new Dictionary<int, Touch>();
        static Touch[] current = new Touch[0];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>(), queued = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }

        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }

        public static bool GetKey(KeyCode k) { return keysHeld.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return keysUp.Contains(k); }
        static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

        public static bool GetMouseButtonDown(int b) { return b == 0 && simulateMouseWithTouches && current.Any(t => t.fingerId == 0 && t.phase == TouchPhase.Began); }

        // ---- the host's side ----
        /// <summary>Puts a finger down at a screen position, or moves one that is down.</summary>
        public static void SetFinger(int id, Vector2 screenPos) { fingers[id] = screenPos; }
        public static void ReleaseAll() { fingers.Clear(); }
        /// <summary>Presses a key for the next frame.</summary>
        public static void PressKey(KeyCode k) { queued.Add(k); }

        internal static void BeginFrame()
        {
            var list = new List<Touch>();
            foreach (var kv in fingers)
            {
                var t = new Touch { fingerId = kv.Key, position = kv.Value, deltaTime = Time.deltaTime, tapCount = 1 };
                if (last.TryGetValue(kv.Key, out var prev) && prev.phase != TouchPhase.Ended)
                {
                    t.deltaPosition = kv.Value - prev.position;
                    t.phase = t.deltaPosition.sqrMagnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
                }
                else t.phase = TouchPhase.Began;
                list.Add(t);
            }
            foreach (var kv in last)
                if (!fingers.ContainsKey(kv.Key) && kv.Value.phase != TouchPhase.Ended)
                    list.Add(new Touch { fingerId = kv.Key, position = kv.Value.position, phase = TouchPhase.Ended, tapCount = 1 });
            list.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));
            current = list.ToArray();
            last.Clear();
            foreach (var t in current) last[t.fingerId] = t;
            if (current.Length > 0) mousePosition = current[0].position;

            keysUp.Clear();
            foreach (var k in keysHeld.Where(k => !queued.Contains(k)).ToArray()) { keysHeld.Remove(k); keysUp.Add(k); }
            keysDown.Clear();
            foreach (var k in queued) { if (keysHeld.Add(k)) keysDown.Add(k); }
            queued.Clear();
        }
        internal static void Reset() { fingers.Clear(); last.Clear(); current = new Touch[0]; keysDown.Clear(); keysHeld.Clear(); keysUp.Clear(); queued.Clear(); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public int cullingMask = -1;
        public DepthTextureMode depthTextureMode;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get { return Engine.FindAll(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return (int)(Screen.height * rect.height); } }

        /// <summary>Half extents of the view at a distance (orthographic: the size; perspective: by the field of view).</summary>
        Vector2 HalfExtents(float distance)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(h * aspect, h);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var he = HalfExtents(v.z);
            var local = new Vector3((v.x * 2f - 1f) * he.x, (v.y * 2f - 1f) * he.y, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            var he = HalfExtents(local.z);
            return new Vector3(local.x / he.x * 0.5f + 0.5f, local.y / he.y * 0.5f + 0.5f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every error and exception logged, for the host and tests to read.</summary>
        public static readonly List<string> Errors = new List<string>();
        public static bool isDebugBuild { get { return false; } }
        public static event Action<string, string, LogType> LogMessage;

        static void Write(LogType type, object message)
        {
            var text = message == null ? "Null" : message.ToString();
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(text);
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            LogMessage?.Invoke(text, "", type);
            Application.Raise(text, "", type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception e)
        {
            var frames = (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains("System.Reflection")).Take(3);
            Write(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", frames));
        }
        public static void LogException(Exception e, Object context) { LogException(e); }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float duration = 0f) { }
    }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Hungarian = 18, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string c, string s, LogType t) { logMessageReceived?.Invoke(c, s, t); }

        public static int targetFrameRate { get; set; } = -1;
        public static string identifier { get; set; } = "com.game.android";

        /// <summary>The machine's language, from its culture.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = System.Globalization.CultureInfo.CurrentUICulture;
                if (c.Name.StartsWith("zh")) return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                var n = c.TwoLetterISOLanguageName == "iv" ? "English" : c.EnglishName.Split(' ')[0];
                return Enum.TryParse(n, out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }

        /// <summary>Addresses opened, in order: nothing is opened on this machine, each is printed.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        public static void OpenURL(string url) { OpenedURLs.Add(url); Console.WriteLine("OpenURL: " + url); }

        public static bool HasQuit { get; internal set; }
        public static event Action quitting;
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            Engine.Broadcast("OnApplicationQuit", null);
            quitting?.Invoke();
            PlayerPrefs.Save();
            Console.WriteLine("Application.Quit");
        }
        internal static void ResetQuit() { HasQuit = false; }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        /// <summary>The project's named layers, Unity's built-in ones first.</summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "BG", "BG2", "Obstacle", "Pickup", "Food", "Death", "IgnoreCollision", "Sand", "Lava", "Acid" };
        public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
    }
}
