// Stand-in for Unity's Transform: the hierarchy and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition = Vector3.zero;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        /// <summary>
        /// Read-only here, while Unity also lets up and right be set to turn the transform.
        /// </summary>
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_LocalRotation * Vector3.Scale(p, m_LocalScale) + m_LocalPosition;
            return m_Parent == null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.World ? translation : TransformDirection(translation); }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q; else rotation = q * rotation;
        }

        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
        }

        // --- Hierarchy ---------------------------------------------------------------------
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }
        /// <summary>
        /// An out-of-range index throws ArgumentOutOfRangeException from the list, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) { return m_Children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        /// <summary>
        /// No check rejects p being this transform or one of its descendants, a parent that Unity
        /// refuses.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, null) && m_Parent == null) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            bool before = m_GameObject.activeInHierarchy;
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
                if (m_Parent.m_GameObject.m_Scene.IsValid() && !m_GameObject.m_IsAsset) World.MoveToScene(m_GameObject, m_Parent.m_GameObject.m_Scene);
            }
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            World.OnHierarchyActiveChanged(m_GameObject, before);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_Children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }
        /// <summary>
        /// Root transforms report index 0 and SetSiblingIndex ignores them, whereas Unity orders
        /// root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(Math.Max(0, Math.Min(index, m_Parent.m_Children.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void DetachChildren() { foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true); }
    }
}
