// Stand-in for Unity's rendering, animation and effects: no renderer, sound or animation
// playback is rebuilt. Animator, ParticleSystem, the renderers, Mesh, Material, Sprite, Font,
// RenderSettings, Gizmos, GUI and Graphics keep the state the scripts set and read, and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { public int width = 1, height = 1; }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot) { return new Sprite { texture = tex, rect = rect, pivot = pivot, name = tex.name }; }
    }
    public class Font : Object { public int fontSize = 14; }
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; foreach (var kv in source.props) props[kv.Key] = kv.Value; name = source.name; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string n, Color c) { props[n] = c; }
        public Color GetColor(string n) { return props.TryGetValue(n, out var v) ? (Color)v : Color.white; }
        public void SetFloat(string n, float f) { props[n] = f; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];
        public Color[] colors = new Color[0];
        public Bounds bounds;
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; }
        public void RecalculateBounds()
        {
            bounds = vertices.Length == 0 ? new Bounds() : new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) bounds.Encapsulate(v);
        }
        /// <summary>
        /// Every normal is set to Vector3.back whatever the triangles are, while Unity computes
        /// normals from the triangle faces.
        /// </summary>
        public void RecalculateNormals() { normals = vertices.Select(v => Vector3.back).ToArray(); }
        /// <summary>Joins the meshes, each moved by its transform matrix.</summary>
        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        /// <summary>
        /// mergeSubMeshes and subMeshIndex are ignored here, and normals are not carried over,
        /// though Unity combines them.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices = true)
        {
            var vs = new List<Vector3>(); var ts = new List<int>(); var us = new List<Vector2>(); var cs = new List<Color>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                int baseIndex = vs.Count;
                vs.AddRange(ci.mesh.vertices.Select(v => useMatrices ? ci.transform.MultiplyPoint3x4(v) : v));
                ts.AddRange(ci.mesh.triangles.Select(t => t + baseIndex));
                us.AddRange(ci.mesh.uv);
                cs.AddRange(ci.mesh.colors);
            }
            vertices = vs.ToArray(); triangles = ts.ToArray(); uv = us.ToArray(); colors = cs.ToArray();
            RecalculateBounds();
        }
    }
    public struct CombineInstance { public Mesh mesh; public int subMeshIndex; public Matrix4x4 transform; }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// This returns the shared mesh itself, while Unity's mesh property gives the filter its
        /// own copy of a shared mesh, so edits here also reach other users of that mesh.
        /// </summary>
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        bool isEnabled = true;
        public Material sharedMaterial;
        /// <summary>Like Unity, reading material gives this renderer its own copy.</summary>
        public Material material
        {
            get { if (!ownMaterial) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null); ownMaterial = true; } return sharedMaterial; }
            set { sharedMaterial = value; ownMaterial = true; }
        }
        bool ownMaterial;
        /// <summary>
        /// This box comes from the position and scale only, not from the mesh or sprite, unlike
        /// Unity's renderer bounds.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; public bool flipX, flipY; }
    public class TrailRenderer : Renderer
    {
        public float widthMultiplier = 1f, time = 5f, startWidth = 1f, endWidth;
        public int positionCount { get; private set; }
        public void Clear() { positionCount = 0; }
    }
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public int positionCount { get { return positions.Length; } set { Array.Resize(ref positions, value); } }
        public Vector3 GetPosition(int i) { return positions[i]; }
        public void SetPositions(Vector3[] ps) { for (int i = 0; i < Math.Min(ps.Length, positions.Length); i++) positions[i] = ps[i]; }
    }

    public class Animator : Behaviour
    {
        /// <summary>The parameters and states the scripts set; nothing is animated.</summary>
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public readonly List<string> triggers = new List<string>();
        public string currentState;
        /// <summary>
        /// Triggers are only added here and never cleared, while Unity resets a trigger once a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string n) { triggers.Add(n); parameters[n] = true; }
        public void SetBool(string n, bool v) { parameters[n] = v; }
        public void SetFloat(string n, float v) { parameters[n] = v; }
        public void Play(string state) { currentState = state; }
        public void Play(string state, int layer, float normalizedTime) { currentState = state; }
    }

    public class ParticleSystem : Component
    {
        public MainModule main;
        bool playing, paused;
        float startedAt;
        public ParticleSystem() { main = new MainModule(); }
        public bool isPlaying { get { return playing && !paused && (main.loop || Time.time - startedAt < main.duration + main.startLifetime.constant); } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !playing || !main.loop && !paused && Time.time - startedAt >= main.duration + main.startLifetime.constant; } }
        /// <summary>
        /// withChildren is ignored, and liveness follows only play state and elapsed time, since no
        /// particles exist.
        /// </summary>
        public bool IsAlive(bool withChildren) { return !isStopped; }
        void Each(bool withChildren, Action<ParticleSystem> a) { if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) a(p); else a(this); }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { Each(withChildren, p => { if (!p.paused) p.startedAt = Time.time; p.playing = true; p.paused = false; }); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Each(withChildren, p => { p.playing = false; p.paused = false; }); }
        public void Pause(bool withChildren) { Each(withChildren, p => { if (p.playing) p.paused = true; }); }
        /// <summary>
        /// This does nothing, while Unity removes the live particles; play state is unchanged here.
        /// </summary>
        public void Clear(bool withChildren) { }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float c) { constant = c; }
            public static implicit operator MinMaxCurve(float c) { return new MinMaxCurve(c); }
        }
        public struct MinMaxGradient
        {
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color c) { color = colorMin = colorMax = c; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; color = max; }
            public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
        }
        [Serializable]
        public class MainModule
        {
            public bool playOnAwake = true, loop;
            public float duration = 1f;
            public MinMaxCurve startLifetime = 1f, startSize = 1f, startSpeed = 1f;
            public MinMaxGradient startColor = Color.white;
            public float startLifetimeMultiplier { get { return startLifetime.constant; } set { startLifetime.constant = value; } }
        }
    }

    public static class RenderSettings
    {
        public static float fogStartDistance = 0f, fogEndDistance = 300f, fogDensity = 0.01f;
        public static Material skybox;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawWireCube(Vector3 c, Vector3 s) { }
    }

    public static class Graphics
    {
        /// <summary>Meshes asked to be drawn in the current frame, counted for tests; nothing is drawn.</summary>
        public static int drawCalls;
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { drawCalls++; }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }
    public class GUIStyle
    {
        public int fontSize = 14;
        public Font font;
        public bool wordWrap = true;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; font = other.font; wordWrap = other.wordWrap; alignment = other.alignment; normal = new GUIStyleState { textColor = other.normal.textColor }; }
        /// <summary>Height of text wrapped to a width, at a fixed character width of half the font size.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            // Font and wordWrap are not read, so text always wraps by character count. Unity
            // measures the font's glyphs and wraps at words only when wordWrap is set.
            float charW = fontSize * 0.5f, lineH = fontSize * 1.2f;
            int perLine = Math.Max(1, (int)(width / charW));
            int lines = (content.text ?? "").Split('\n').Sum(l => Math.Max(1, (l.Length + perLine - 1) / perLine));
            return lines * lineH;
        }
    }
    public class GUIStyleState { public Color textColor = Color.white; public Texture2D background; }
    public class GUISkin : Object { public GUIStyle label = new GUIStyle(), box = new GUIStyle(), button = new GUIStyle(); }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class GUI
    {
        /// <summary>Labels drawn in the current OnGUI pass: their text, for the host to print.</summary>
        public static readonly List<string> labels = new List<string>();
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; set; } = new GUISkin();
        public static void Label(Rect r, string text) { labels.Add(text); }
        public static void Label(Rect r, string text, GUIStyle style) { labels.Add(text); }
        public static void Box(Rect r, string text) { labels.Add(text); }
    }
}
