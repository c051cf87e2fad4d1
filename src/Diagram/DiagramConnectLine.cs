/*
 * Stretches a line so it runs from its fixed outer end to the nearest edge of its closest sibling
 * text box. Start picks that box, registers the line in the box's connectLines and records the far
 * end. RefleshData does nothing before that, and afterwards recomputes length and position when
 * the box moves or resizes.
 */
using UnityEngine;

namespace Diagram
{
    // 가장 가까운 텍스트 박스까지 잇는 선, 박스 크기/위치가 바뀌면 RefleshData 로 다시 맞춤
    public class DiagramConnectLine : MonoBehaviour
    {
        public bool bIsLoadingComplete;
        DiagramTextBox _box;
        bool _bIsVertical;
        float _farEnd;

        void Start()
        {
            RectTransform _rt = GetComponent<RectTransform>();
            _bIsVertical = _rt.sizeDelta.y > _rt.sizeDelta.x;
            float _best = float.MaxValue;
            foreach (DiagramTextBox box in transform.parent.GetComponentsInChildren<DiagramTextBox>())
            {
                // GetComponentsInChildren also returns deeper descendants, so only direct siblings
                // are kept.
                if (box.transform.parent != transform.parent) continue;
                float _dist = (Center(box.GetComponent<RectTransform>()) - Center(_rt)).magnitude;
                if (_dist < _best) { _best = _dist; _box = box; }
            }
            if (_box != null)
            {
                _box.connectLines.Add(this);
                bool _bIsBefore = Center(_rt, _bIsVertical) < Center(_box.GetComponent<RectTransform>(), _bIsVertical);
                // The far end is the line's edge away from the box. For example, x 0, pivot 0.5
                // and width 100 give a min edge of -50; with the box centered at 200 the line lies
                // before it, so the far end is -50.
                _farEnd = Min(_rt, _bIsVertical) + (_bIsBefore ? 0 : Axis(_rt.sizeDelta, _bIsVertical));
            }
            bIsLoadingComplete = true;
        }

        public void RefleshData()
        {
            if (_box == null) return;
            RectTransform _rt = GetComponent<RectTransform>();
            RectTransform _boxRt = _box.GetComponent<RectTransform>();
            // Near is the box edge facing the far end. With the box's left edge at 150 the length
            // is 200, and with pivot 0.5 the position is -50 + 100 = 50.
            float _near = Min(_boxRt, _bIsVertical) + (_farEnd < Center(_boxRt, _bIsVertical) ? 0 : Axis(_boxRt.sizeDelta, _bIsVertical));
            float _length = Mathf.Abs(_near - _farEnd);
            float _pos = Mathf.Min(_farEnd, _near) + Axis(_rt.pivot, _bIsVertical) * _length;
            _rt.sizeDelta = _bIsVertical ? new Vector2(_rt.sizeDelta.x, _length) : new Vector2(_length, _rt.sizeDelta.y);
            _rt.anchoredPosition = _bIsVertical ? new Vector2(_rt.anchoredPosition.x, _pos) : new Vector2(_pos, _rt.anchoredPosition.y);
        }

        static float Axis(Vector2 v, bool y) { return y ? v.y : v.x; }

        /// <summary>
        /// This edge math treats anchoredPosition as the pivot's position and sizeDelta as the full
        /// size, which holds only when anchorMin equals anchorMax.
        /// </summary>
        static float Min(RectTransform _rt, bool y) { return Axis(_rt.anchoredPosition, y) - Axis(_rt.pivot, y) * Axis(_rt.sizeDelta, y); }

        static float Center(RectTransform _rt, bool y) { return Min(_rt, y) + Axis(_rt.sizeDelta, y) * 0.5f; }

        static Vector2 Center(RectTransform _rt) { return new Vector2(Center(_rt, false), Center(_rt, true)); }
    }
}
