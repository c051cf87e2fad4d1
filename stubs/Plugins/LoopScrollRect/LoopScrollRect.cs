// Stand-in for the LoopScrollRect plugin (not the original code): RefillCells returns the cells it handed out, then
// makes one cell per item from prefabSource, puts it under content and lets dataSource fill it (no recycling on scroll).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public interface LoopScrollPrefabSource
    {
        GameObject GetObject(int index);
        void ReturnObject(Transform trans);
    }

    public interface LoopScrollDataSource
    {
        void ProvideData(Transform transform, int idx);
    }

    public class LoopScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [System.NonSerialized] public LoopScrollPrefabSource prefabSource;
        [System.NonSerialized] public LoopScrollDataSource dataSource;
        public int totalCount;
        public RectTransform content;
        public Scrollbar horizontalScrollbar;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        readonly List<Transform> cells = new List<Transform>();
        Vector2 position;

        /// <summary>
        /// Setting either position here only stores it, moves the horizontal scrollbar and raises
        /// onValueChanged. The content is not moved, unlike the plugin, which scrolls it.
        /// </summary>
        public float horizontalNormalizedPosition { get => position.x; set => Move(new Vector2(value, position.y)); }
        public float verticalNormalizedPosition { get => position.y; set => Move(new Vector2(position.x, value)); }

        void Move(Vector2 p)
        {
            if (p == position) return;
            position = p;
            if (horizontalScrollbar) horizontalScrollbar.value = p.x;
            onValueChanged.Invoke(p);
        }

        public void RefillCells(int offset = 0)
        {
            foreach (var cell in cells)
                if (cell) prefabSource.ReturnObject(cell);
            cells.Clear();
            for (int i = offset; i < totalCount; i++)
            {
                var cell = prefabSource.GetObject(i).transform;
                cell.SetParent(content, false);
                cell.gameObject.SetActive(true);
                cells.Add(cell);
                dataSource.ProvideData(cell, i);
            }
        }
    }
}
