// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system
// (UnityEngine.EventSystems). UI rects live in screen pixels, as on an overlay canvas: the
// EventSystem raycasts touches against them and sends pointer and drag events up the hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener set in the scene: a method on an object, with an optional argument. Copies of a prefab point at the copy.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        public void AddPersistentListener(Object target, string methodName, string argument = null) { persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument }); }
        public int GetPersistentEventCount() { return persistentCalls.Count; }
        protected void InvokePersistent(object[] args)
        {
            foreach (var pc in persistentCalls.ToArray())
            {
                if (pc.target == null) continue;
                var m = pc.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(x => x.Name == pc.methodName && x.GetParameters().Length <= 1);
                if (m == null) { Debug.LogError("Missing method " + pc.methodName + " on " + pc.target); continue; }
                var ps = m.GetParameters();
                object arg = ps.Length == 0 ? null : pc.argument != null ? (ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, pc.argument) : Convert.ChangeType(pc.argument, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture)) : args.FirstOrDefault();
                try { m.Invoke(pc.target, ps.Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();
        List<UnityAction> L { get { return listeners ?? (listeners = new List<UnityAction>()); } }
        /// <summary>
        /// Listeners can only be added in this stub; Unity's UnityEvent also offers RemoveListener
        /// and RemoveAllListeners.
        /// </summary>
        public void AddListener(UnityAction a) { L.Add(a); }
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var a in L.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        List<UnityAction<T0>> L { get { return listeners ?? (listeners = new List<UnityAction<T0>>()); } }
        public void AddListener(UnityAction<T0> a) { L.Add(a); }
        public void Invoke(T0 arg)
        {
            InvokePersistent(new object[] { arg });
            foreach (var a in L.ToArray()) a(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { public bool used; public void Use() { used = true; } }
    public class PointerEventData : BaseEventData
    {
        public int pointerId, clickCount = 1;
        public Vector2 position, delta, pressPosition;
        public GameObject pointerPress, pointerEnter, pointerDrag, rawPointerPress;
        public bool dragging, eligibleForClick;
        public PointerEventData(EventSystem es) { }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    /// <summary>Sends pointer events to the first handler on an object or its parents.</summary>
    public static class ExecuteEvents
    {
        public static GameObject GetEventHandler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (var t = go == null ? null : go.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }
        public static bool Execute<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool any = false;
            foreach (var h in target.GetComponents<T>())
            {
                if (h is Behaviour b && !b.isActiveAndEnabled) continue;
                any = true;
                try { call(h); } catch (Exception ex) { Debug.LogException(ex); }
            }
            return any;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> call) where T : IEventSystemHandler
        {
            var h = GetEventHandler<T>(root);
            Execute(h, call);
            return h;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold = 10;
        readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(0); }
        public bool IsPointerOverGameObject(int pointerId)
        {
            if (pointers.TryGetValue(pointerId, out var p)) return p.pointerEnter != null;
            for (int i = 0; i < Input.touchCount; i++)
                if (Input.GetTouch(i).fingerId == pointerId) return RaycastAll(Input.GetTouch(i).position) != null;
            return false;
        }

        /// <summary>The topmost raycast target under a screen point: an active Graphic whose rect holds the point and whose canvas groups block raycasts.</summary>
        public static GameObject RaycastAll(Vector2 screenPos)
        {
            GameObject hit = null;
            foreach (var g in Object.FindObjectsOfType<UI.Graphic>())
            {
                if (!g.raycastTarget || !(g.transform is RectTransform rt) || g.GetComponentInParent<Canvas>() == null) continue;
                // Every CanvasGroup above the graphic is tested here, including those past a group
                // with ignoreParentGroups set, whereas Unity's Graphic.Raycast stops climbing at
                // such a group.
                if (g.GetComponentsInParent<CanvasGroup>().Any(cg => !cg.blocksRaycasts)) continue;
                var c = new Vector3[4]; rt.GetWorldCorners(c);
                // The last match in FindObjectsOfType order wins, unlike Unity, whose
                // GraphicRaycaster orders hits by canvas sorting and draw depth so that the
                // graphic drawn on top comes first.
                if (screenPos.x >= c[0].x && screenPos.x <= c[2].x && screenPos.y >= c[0].y && screenPos.y <= c[2].y) hit = g.gameObject;
            }
            return hit;
        }

        /// <summary>
        /// Only Input touches drive pointer events here, and the EventSystem handles them itself;
        /// in Unity an input module component such as StandaloneInputModule processes touches and
        /// the mouse as well.
        /// </summary>
        void Update()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                var t = Input.GetTouch(i);
                pointers.TryGetValue(t.fingerId, out var p);
                if (t.phase == TouchPhase.Began)
                {
                    p = pointers[t.fingerId] = new PointerEventData(this) { pointerId = t.fingerId, position = t.position, pressPosition = t.position };
                    p.pointerEnter = RaycastAll(t.position);
                    if (p.pointerEnter == null) continue;
                    ExecuteEvents.ExecuteHierarchy<IPointerEnterHandler>(p.pointerEnter, h => h.OnPointerEnter(p));
                    p.rawPointerPress = p.pointerEnter;
                    p.pointerPress = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(p.pointerEnter, h => h.OnPointerDown(p)) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(p.pointerEnter);
                    p.eligibleForClick = true;
                    p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(p.pointerEnter) ?? ExecuteEvents.GetEventHandler<IBeginDragHandler>(p.pointerEnter);
                }
                else if (p == null) continue;
                else if (t.phase == TouchPhase.Moved)
                {
                    p.delta = t.position - p.position; p.position = t.position;
                    var over = RaycastAll(t.position);
                    // Moving onto a new object sends exit to the old one but no enter to the new
                    // one, unlike Unity, which sends OnPointerEnter as the pointer comes over an
                    // object.
                    if (over != p.pointerEnter && p.pointerEnter != null) ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(p.pointerEnter, h => h.OnPointerExit(p));
                    p.pointerEnter = over;
                    if (p.pointerDrag == null) continue;
                    if (!p.dragging && (t.position - p.pressPosition).magnitude >= pixelDragThreshold)
                    {
                        p.dragging = true; p.eligibleForClick = false;
                        ExecuteEvents.Execute<IBeginDragHandler>(p.pointerDrag, h => h.OnBeginDrag(p));
                    }
                    if (p.dragging) ExecuteEvents.Execute<IDragHandler>(p.pointerDrag, h => h.OnDrag(p));
                }
                else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    p.position = t.position;
                    ExecuteEvents.Execute<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
                    var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(RaycastAll(t.position));
                    if (p.eligibleForClick && clickHandler != null && clickHandler == ExecuteEvents.GetEventHandler<IPointerClickHandler>(p.rawPointerPress))
                        ExecuteEvents.Execute<IPointerClickHandler>(clickHandler, h => h.OnPointerClick(p));
                    // No drop event goes to the object under the finger here; Unity sends
                    // IDropHandler.OnDrop to it before ending the drag.
                    if (p.dragging) ExecuteEvents.Execute<IEndDragHandler>(p.pointerDrag, h => h.OnEndDrag(p));
                    if (p.pointerEnter != null) ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(p.pointerEnter, h => h.OnPointerExit(p));
                    pointers.Remove(t.fingerId);
                }
            }
        }

        /// <summary>A tap on a UI object as the event system gives it: pointer down, up and click on its handlers.</summary>
        public static void Tap(GameObject go)
        {
            var p = new PointerEventData(current) { pointerPress = go, rawPointerPress = go, pointerEnter = go, eligibleForClick = true };
            ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(p));
            ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>(go, h => h.OnPointerUp(p));
            ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(go, h => h.OnPointerClick(p));
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool overrideSorting;
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }
    public class CanvasRenderer : Component
    {
        float alphaValue = 1f;
        public void SetAlpha(float a) { alphaValue = a; }
        public float GetAlpha() { return alphaValue; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        float crossFadeAlpha = 1f;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
        /// <summary>
        /// The ignoreTimeScale argument is ignored: the fade always steps by Time.deltaTime, unlike
        /// Unity, which uses unscaled time when it is true.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            crossFadeAlpha = alpha;
            var cr = canvasRenderer;
            if (duration <= 0 || !isActiveAndEnabled) { cr.SetAlpha(alpha); return; }
            StartCoroutine(Fade(cr, cr.GetAlpha(), alpha, duration));
        }
        IEnumerator Fade(CanvasRenderer cr, float from, float to, float duration)
        {
            for (float t = 0; t < duration; t += Time.deltaTime) { cr.SetAlpha(Mathf.Lerp(from, to, t / duration)); yield return null; }
            cr.SetAlpha(to);
        }
    }
    public abstract class MaskableGraphic : Graphic { public bool maskable = true; }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        Sprite overrideSpriteValue;
        public Sprite overrideSprite { get { return overrideSpriteValue ?? sprite; } set { overrideSpriteValue = value; } }
        public Type type;
        public float fillAmount = 1f;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool m_Interactable = true;
        public Graphic targetGraphic;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Animator animator { get { return GetComponent<Animator>(); } }
        /// <summary>Interactable, and so are all canvas groups above it (up to one that ignores its parents).</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var cg = t.GetComponent<CanvasGroup>();
                if (cg != null && cg.enabled) { if (!cg.interactable) return false; if (cg.ignoreParentGroups) break; }
            }
            return true;
        }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : Events.UnityEvent<float> { }
        [SerializeField] float m_Value;
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == m_Value) return;
                m_Value = v; onValueChanged.Invoke(v);
            }
        }
        /// <summary>A press or drag sets the value from the pointer's place along the rect, left to right.</summary>
        public override void OnPointerDown(PointerEventData e) { OnDrag(e); }
        public void OnDrag(PointerEventData e)
        {
            if (!IsActive() || !IsInteractable()) return;
            // The value comes from the slider's own rect, always left to right, ignoring any
            // handle or fill rect and direction, unlike Unity, which measures along the handle's
            // container rect in the slider's direction.
            var c = new Vector3[4]; ((RectTransform)transform).GetWorldCorners(c);
            value = Mathf.Lerp(minValue, maxValue, Mathf.InverseLerp(c[0].x, c[2].x, e.position.x));
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : Events.UnityEvent<Vector2> { }
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public float decelerationRate = 0.135f, elasticity = 0.1f, scrollSensitivity = 1f;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        bool dragging;
        Vector2 prevPos;

        public virtual void OnBeginDrag(PointerEventData e) { dragging = true; velocity = Vector2.zero; }
        public virtual void OnDrag(PointerEventData e)
        {
            if (content == null) return;
            var d = new Vector2(horizontal ? e.delta.x : 0, vertical ? e.delta.y : 0);
            // Content moves without limit here, and elasticity and scrollSensitivity are never
            // used, unlike Unity, which holds content within the viewport according to its
            // movement type and scrolls on the mouse wheel.
            content.anchoredPosition += d;
            onValueChanged.Invoke(normalizedPosition);
        }
        public virtual void OnEndDrag(PointerEventData e) { dragging = false; }
        /// <summary>
        /// The vertical part is always 0 here, unlike Unity, which reports the vertical scroll
        /// position as well.
        /// </summary>
        public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, 0); } }
        public float horizontalNormalizedPosition
        {
            get { if (content == null) return 0; float range = content.sizeDelta.x - (viewport != null ? viewport.sizeDelta.x : ((RectTransform)transform).sizeDelta.x); return range <= 0 ? 0 : -content.anchoredPosition.x / range; }
            set { if (content == null) return; float range = content.sizeDelta.x - (viewport != null ? viewport.sizeDelta.x : ((RectTransform)transform).sizeDelta.x); content.anchoredPosition = new Vector2(-value * Math.Max(0, range), content.anchoredPosition.y); }
        }

        /// <summary>Measures velocity while dragged; carries on by inertia after.</summary>
        protected virtual void LateUpdate()
        {
            if (content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (dt <= 0) return;
            if (dragging) { velocity = Vector2.Lerp(velocity, (content.anchoredPosition - prevPos) / dt, dt * 10f); }
            else if (inertia && velocity.sqrMagnitude > 0)
            {
                velocity *= Mathf.Pow(decelerationRate, dt);
                if (velocity.magnitude < 1) velocity = Vector2.zero;
                content.anchoredPosition += velocity * dt;
                onValueChanged.Invoke(normalizedPosition);
            }
            prevPos = content.anchoredPosition;
        }
    }
}
