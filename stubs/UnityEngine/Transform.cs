// Stand-in for Unity's Transform and RectTransform (not the real engine); positions ignore rotation and scale
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }
        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root { get { var t = this; while (t._parent is not null) t = t._parent; return t; } }
        public int childCount => kids.Count;
        // A blank object (scene fill-in) holds the children a prefab would: GetChild past the end adds blank ones.
        public Transform GetChild(int index)
        {
            while (go.blank && index >= kids.Count) new GameObject("child_" + kids.Count, this, go.asset) { blank = true, fillDepth = go.fillDepth + 1 };
            return kids[index];
        }
        /// <summary>
        /// The children are copied when enumeration starts, so reparenting inside a foreach does
        /// not change what the loop sees; Unity's enumerator reads the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
        public bool IsChildOf(Transform p) { for (var t = this; t is not null; t = t._parent) if (t == p) return true; return false; }

        internal List<Transform> Siblings => _parent?.kids ?? (go.asset ? null : Engine.roots);
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            if (s is null) return;
            s.Remove(this);
            s.Insert(System.Math.Clamp(index, 0, s.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent || (p is not null && p.IsChildOf(this))) return;
            var world = position;
            Siblings?.Remove(this);
            if (p is not null) Attach(p);
            else { _parent = null; if (!go.asset) Engine.roots.Add(this); }
            if (worldPositionStays) position = world;
            Engine.Refresh(go);
        }
        internal void Attach(Transform p) { _parent = p; p.kids.Add(this); }

        // Find by name (direct child) or by path "a/b/c"; inactive children included, as in Unity.
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var k in t.kids) if (k.go.name == part) { next = k; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }
    }

    public partial class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y)); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(sizeDelta.x * (1 - pivot.x), sizeDelta.y * (1 - pivot.y));
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y); }
        }
        Vector2 ParentSize => _parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x, h = sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
    }
}
