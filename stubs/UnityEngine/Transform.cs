// Stand-in for the Unity engine's Transform and RectTransform: a real hierarchy with local and
// world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps local position, rotation and scale with a parent link and a child list, and gets world
    /// values by walking up the parents, each applying scale, then rotation, then offset to a
    /// point. SetParent rejects a parent that is this transform or lies below it. When the world
    /// pose should stay, SetParent solves new local values against the new parent.
    /// </summary>
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public Transform Find(string n)
        {
            string[] parts = n.Split('/');
            Transform current = this;
            foreach (string part in parts)
            {
                Transform next = null;
                foreach (Transform c in current.children)
                    if (!c.destroyed && c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == m_parent) return;
            for (Transform t = p; t != null; t = t.m_parent)
                if (t == this) throw new InvalidOperationException("Cannot parent a transform to its own child");

            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasLive = gameObject.IsLive;

            if (m_parent != null) m_parent.children.Remove(this);
            m_parent = p;
            if (p != null) p.children.Add(this);

            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.LiveChanged(gameObject, wasLive);
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        /// <summary>This transform's own step: parent space from local space.</summary>
        Vector3 LocalToParent(Vector3 p)
        {
            return m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
        }

        Vector3 ParentToLocal(Vector3 p)
        {
            Vector3 q = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(Div(q.x, m_localScale.x), Div(q.y, m_localScale.y), Div(q.z, m_localScale.z));
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = LocalToParent(p);
            return m_parent == null ? q : m_parent.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            return ParentToLocal(m_parent == null ? p : m_parent.InverseTransformPoint(p));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        /// <summary>
        /// Only a getter here, while Unity's Transform.forward can also be set.
        /// </summary>
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else position += TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
    }

    /// <summary>
    /// UI transform. The anchored position is the local x and y; anchors and size are held.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // Reads and writes the local x and y whatever the anchors and pivot, where Unity
            // measures from the anchor reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// Always built from sizeDelta, where Unity uses sizeDelta alone only when the anchors meet
        /// and otherwise adds the parent's size.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
    }
}
