// Stand-in for Unity's Transform and RectTransform: the hierarchy with local and world
// position, rotation and scale; a RectTransform's rect follows its anchors in its parent's rect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? localRot : parentT.rotation * localRot; }
            set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }
        public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }

        public Vector3 TransformPoint(Vector3 p) { var w = localRot * Vector3.Scale(localScl, p) + localPos; return parentT == null ? w : parentT.TransformPoint(w); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Translate(Vector3 t, Space space) { position += space == Space.Self ? TransformDirection(t) : t; }
        public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
        public void Rotate(Vector3 euler, Space space)
        {
            var q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = localRot * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
        public void SetSiblingIndex(int i)
        {
            var list = parentT == null ? Engine.roots : parentT.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(i, list.Count)), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            var wp = position; var wr = rotation; var ws = lossyScale;
            bool wasActive = go.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this); else Engine.roots.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (wasActive != go.activeInHierarchy) Engine.ActiveChanged(go, !wasActive);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in children.ToArray())
                foreach (var d in c.SelfAndDescendants()) yield return d;
        }
        public new T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public new T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public new T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public new T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Collect<T>(includeInactive).ToArray();
        }
        IEnumerable<T> Collect<T>(bool includeInactive)
        {
            // Only activeSelf is tested, from this object downward, so an inactive ancestor above
            // it does not hide its components here, unlike Unity, which skips any object not
            // active in the hierarchy.
            if (!includeInactive && !go.activeSelfValue) yield break;
            foreach (var c in go.GetComponents<T>()) yield return c;
            foreach (var ch in children.ToArray())
                foreach (var c in ch.Collect<T>(includeInactive)) yield return c;
        }
        /// <summary>
        /// Neither parent search here tests whether an object is active, unlike Unity, whose
        /// GetComponentInParent and GetComponentsInParent skip inactive objects unless told to
        /// include them.
        /// </summary>
        public new T GetComponentInParent<T>() { for (var t = this; t != null; t = t.parentT) { var c = t.go.GetComponent<T>(); if (c != null && !c.Equals(null)) return c; } return default(T); }
        public new T[] GetComponentsInParent<T>() { var l = new List<T>(); for (var t = this; t != null; t = t.parentT) l.AddRange(t.go.GetComponents<T>()); return l.ToArray(); }
    }

    public class RectTransform : Transform
    {
        Vector2 min = new Vector2(0.5f, 0.5f), max = new Vector2(0.5f, 0.5f);
        /// <summary>The anchors, as fractions of the parent's rect; moving them keeps anchoredPosition and sizeDelta, so the rect moves with them.</summary>
        public Vector2 anchorMin { get { return min; } set { var a = anchoredPosition; min = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get { return max; } set { var a = anchoredPosition; max = value; anchoredPosition = a; } }
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        /// <summary>The pivot's place from the anchors' point in the parent's rect (between the anchors, as the pivot divides the rect).</summary>
        public Vector2 anchoredPosition { get { return (Vector2)localPosition - AnchorPoint(); } set { var p = AnchorPoint() + value; localPosition = new Vector3(p.x, p.y, localPosition.z); } }
        Vector2 AnchorPoint()
        {
            if (!(parentT is RectTransform p)) return Vector2.zero;
            var r = p.rect;
            return r.min + Vector2.Scale(r.size, min + Vector2.Scale(max - min, pivot));
        }
        /// <summary>sizeDelta plus the span between the anchors in the parent's rect, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                var size = parentT is RectTransform p ? sizeDelta + Vector2.Scale(p.rect.size, max - min) : sizeDelta;
                return new Rect(-size.x * pivot.x, -size.y * pivot.y, size.x, size.y);
            }
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin)); corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax)); corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
