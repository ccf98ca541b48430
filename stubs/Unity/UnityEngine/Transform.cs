// Stand-in for the Unity engine's Transform and RectTransform: the parent/child hierarchy and
// plain positions (no layout or rendering).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStub;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Parent rotation is ignored: world position is only the parent's position plus its lossy
        /// scale times localPosition, unlike Unity, which also rotates.
        /// </summary>
        public Vector3 position
        {
            get => mParent == null ? localPosition : mParent.position + Vector3.Scale(mParent.lossyScale, localPosition);
            set => localPosition = mParent == null ? value : Vector3.Scale(Inverse(mParent.lossyScale), value - mParent.position);
        }
        static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);
        public Vector3 lossyScale => mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale);
        /// <summary>
        /// World rotation is the local rotation here, ignoring every parent's rotation, unlike
        /// Unity.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 eulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        /// <summary>
        /// right, up and forward are fixed world axes and ignore the rotation, and setting right
        /// only turns about z.
        /// </summary>
        public Vector3 right { get => Vector3.right; set => localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg); }
        public Vector3 up => Vector3.up;
        public Vector3 forward => Vector3.forward;
        /// <summary>
        /// hasChanged is only a stored flag and is never set by moves, unlike Unity.
        /// </summary>
        public bool hasChanged { get; set; }

        public Transform parent { get => mParent; set => SetParent(value); }
        public Transform root => mParent == null ? this : mParent.root;
        public int childCount => children.Count;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == mParent) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 world = position;
            if (mParent != null) mParent.children.Remove(this);
            else Host.UnregisterRoot(gameObject);
            mParent = p;
            if (p != null) p.children.Add(this);
            else Host.RegisterRoot(gameObject);
            if (worldPositionStays) position = world;
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) Host.ActiveChanged(gameObject, nowActive);
        }
        internal void SetParentRaw(Transform p)
        {
            mParent = p;
            p?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => mParent == null ? Host.RootIndex(gameObject) : mParent.children.IndexOf(this);
        /// <summary>
        /// On a root object this does nothing, while Unity reorders the scene's roots.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (mParent == null) return;
            mParent.children.Remove(this);
            mParent.children.Insert(Math.Max(0, Math.Min(index, mParent.children.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null); }
        public bool IsChildOf(Transform p) => this == p || (mParent != null && mParent.IsChildOf(p));

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (var part in n.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }
        public Transform FindChild(string n) => Find(n);

        public void Translate(Vector3 v) => localPosition += v;
        public void Translate(float x, float y, float z) => localPosition += new Vector3(x, y, z);
        public void Rotate(Vector3 e) => localRotation = Quaternion.Euler(localRotation.eulerAngles + e);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => Rotate(axis * angle);
        /// <summary>
        /// LookAt has an empty body here and leaves the rotation unchanged.
        /// </summary>
        public void LookAt(Transform t) { }
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Vector3.Scale(Inverse(lossyScale), p - position);
        /// <summary>
        /// Directions come back unchanged in both directions, while Unity applies the rotation.
        /// </summary>
        public Vector3 TransformDirection(Vector3 d) => d;
        public Vector3 InverseTransformDirection(Vector3 d) => d;

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return this;
            foreach (var c in children.ToArray())
                foreach (var d in c.SelfAndDescendants(includeInactive)) yield return d;
        }

        internal T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(t => t.gameObject.components.Where(c => !c.destroyed).OfType<T>()).ToArray();
        }
        internal T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        internal T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (var t = this; t != null; t = t.mParent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            return list.ToArray();
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }

        public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        /// <summary>
        /// Anchors are ignored: the rect comes from sizeDelta and pivot alone, which matches Unity
        /// only when the anchors coincide.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
        /// <summary>
        /// inset is ignored, so only the size along the edge's axis changes, unlike Unity, which
        /// also places the rect from that edge.
        /// </summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            SetSizeWithCurrentAnchors(edge == Edge.Left || edge == Edge.Right ? Axis.Horizontal : Axis.Vertical, size);
        }
        /// <summary>
        /// The corners ignore rotation and use only position and lossy scale.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect; var p = position; var s = lossyScale;
            corners[0] = p + new Vector3(r.xMin * s.x, r.yMin * s.y, 0);
            corners[1] = p + new Vector3(r.xMin * s.x, r.yMax * s.y, 0);
            corners[2] = p + new Vector3(r.xMax * s.x, r.yMax * s.y, 0);
            corners[3] = p + new Vector3(r.xMax * s.x, r.yMin * s.y, 0);
        }
        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }
        public void ForceUpdateRectTransforms() { }
    }
}
