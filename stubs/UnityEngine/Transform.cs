// Stand-in for the Unity engine's Transform and RectTransform: hierarchy, and position/rotation/scale composed through the parents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform p;
        internal List<Transform> kids = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return p; } }
        internal Transform root { get { return p is null ? this : p.root; } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            for (Transform t = parent; !(t is null); t = t.p) if (ReferenceEquals(t, this)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            p?.kids.Remove(this);
            p = parent;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p is null ? scale : Div(scale, p.lossyScale);
            }
            Engine.Refresh(go);
        }

        public Vector3 position
        {
            get { return p is null ? localPosition : p.TransformPoint(localPosition); }
            set { localPosition = p is null ? value : p.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return p is null ? localRotation : p.rotation * localRotation; }
            set { localRotation = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 lossyScale { get { return p is null ? localScale : Vector3.Scale(p.lossyScale, localScale); } }

        public Vector3 TransformPoint(Vector3 point)
        {
            point = localPosition + localRotation * Vector3.Scale(localScale, point);
            return p is null ? point : p.TransformPoint(point);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            if (!(p is null)) point = p.InverseTransformPoint(point);
            return Div(Quaternion.Inverse(localRotation) * (point - localPosition), localScale);
        }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        // Both in the transform's own space, the engine's default.
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }

        // A child's name, or a path of names "a/b".
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string s in name.Split('/'))
                if ((t = t.kids.Find(k => k.name == s)) is null) return null;
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }
        public int GetSiblingIndex() { return p is null ? 0 : p.kids.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (p is null) return;
            p.kids.Remove(this);
            p.kids.Insert(Math.Clamp(index, 0, p.kids.Count), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// The rect is always centred on the local origin, with its size equal to sizeDelta, as
        /// with a pivot of (0.5, 0.5) and anchors that coincide; Unity's rect also follows the
        /// pivot and the anchor spread.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}
