// Stand-in for Unity's engine (UnityEngine): Transform and RectTransform (2D maths: rotation about Z only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_Pos, m_Euler, m_Scale = Vector3.one;

        internal virtual void CopyLocal(Transform t) { m_Pos = t.m_Pos; m_Euler = t.m_Euler; m_Scale = t.m_Scale; }

        public Vector3 localPosition { get => m_Pos; set => m_Pos = value; }
        public Vector3 localScale { get => m_Scale; set => m_Scale = value; }
        public Vector3 localEulerAngles { get => Norm(m_Euler); set => m_Euler = value; }
        static float Deg(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
        static Vector3 Norm(Vector3 e) => new Vector3(Deg(e.x), Deg(e.y), Deg(e.z));

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root => m_Parent == null ? this : m_Parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        // A plain name looks at the direct children; "a/b" walks the path.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) => Find(name);

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            for (var a = p; a != null; a = a.m_Parent) if (a == this) return;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 pos = position, euler = eulerAngles, scale = lossyScale;
            m_Parent?.children.Remove(this);
            m_Parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                eulerAngles = euler;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_Scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (was != go.activeInHierarchy) go.ActiveChanged();
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        /// <summary>
        /// Rotation here is about Z alone: TransformPoint, InverseTransformPoint, position and
        /// Translate ignore the X and Y Euler angles, which Unity applies as a full 3D rotation.
        /// </summary>
        static Vector3 RotZ(Vector3 v, float deg)
        {
            double r = deg * Math.PI / 180.0, c = Math.Cos(r), s = Math.Sin(r);
            return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
        }
        Vector3 ToParent(Vector3 v) => m_Pos + RotZ(Vector3.Scale(m_Scale, v), m_Euler.z);
        Vector3 FromParent(Vector3 v)
        {
            var d = RotZ(v - m_Pos, -m_Euler.z);
            return new Vector3(Div(d.x, m_Scale.x), Div(d.y, m_Scale.y), Div(d.z, m_Scale.z));
        }
        public Vector3 TransformPoint(Vector3 p) { var v = ToParent(p); return m_Parent == null ? v : m_Parent.TransformPoint(v); }
        public Vector3 InverseTransformPoint(Vector3 p) => FromParent(m_Parent == null ? p : m_Parent.InverseTransformPoint(p));

        public Vector3 position
        {
            get => m_Parent == null ? m_Pos : m_Parent.TransformPoint(m_Pos);
            set => m_Pos = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        /// <summary>
        /// Parent and own angles are added axis by axis, which gives what Unity gives only for
        /// turns about Z.
        /// </summary>
        public Vector3 eulerAngles
        {
            get => Norm(m_Parent == null ? m_Euler : m_Parent.eulerAngles + m_Euler);
            set => m_Euler = m_Parent == null ? value : value - m_Parent.eulerAngles;
        }
        public Vector3 lossyScale => m_Parent == null ? m_Scale : Vector3.Scale(m_Parent.lossyScale, m_Scale);

        // Moves along the object's own axes (Space.Self).
        public void Translate(Vector3 translation) => position += RotZ(translation, eulerAngles.z);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// The rect is always centred on the object, as with Unity's default pivot of 0.5, 0.5.
        /// This stub has no pivot or anchors to move it.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        internal override void CopyLocal(Transform t)
        {
            base.CopyLocal(t);
            if (t is RectTransform r) sizeDelta = r.sizeDelta;
        }

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
