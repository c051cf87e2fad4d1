/*
 * Lays out a row of text boxes horizontally. SetTextboxes sorts them by left edge and measures
 * their average gap once. RefleshPosTextboxes then re-centers the row around x = 0 with that gap
 * and updates each box's connect lines.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Diagram
{
    // 텍스트 박스 가로 정렬 (원래 간격 유지, 가운데 맞춤)
    public class DiagramLayoutTextBoxGrp : MonoBehaviour
    {
        public List<DiagramTextBox> textBoxes = new List<DiagramTextBox>();
        public float spacing;

        public void SetTextboxes()
        {
            textBoxes.Sort((a, b) => Left(a).CompareTo(Left(b)));
            float _widths = 0;
            foreach (DiagramTextBox box in textBoxes) _widths += Width(box);
            // Average gap = (last right edge - first left edge - total width) / (count - 1). Boxes
            // at 0 (w100), 130 (w50) and 200 (w100) give (300 - 250) / 2 = 25. Fewer than two
            // boxes gives 0, which avoids dividing by zero.
            spacing = textBoxes.Count < 2 ? 0
                : (Left(textBoxes[textBoxes.Count - 1]) + Width(textBoxes[textBoxes.Count - 1]) - Left(textBoxes[0]) - _widths) / (textBoxes.Count - 1);
            RefleshPosTextboxes();
        }

        public void RefleshPosTextboxes()
        {
            float _total = spacing * (textBoxes.Count - 1);
            foreach (DiagramTextBox box in textBoxes) _total += Width(box);
            float _x = -_total * 0.5f;
            foreach (DiagramTextBox box in textBoxes)
            {
                RectTransform _rt = box.GetComponent<RectTransform>();
                Vector2 _pos = _rt.anchoredPosition;
                // Only x changes; each box's left edge lands at _x, shifted by its pivot.
                _pos.x = _x + _rt.pivot.x * _rt.sizeDelta.x;
                _rt.anchoredPosition = _pos;
                _x += _rt.sizeDelta.x + spacing;
                box.RefleshConnectLines();
            }
        }

        static float Width(DiagramTextBox _box)
        {
            return _box.GetComponent<RectTransform>().sizeDelta.x;
        }

        static float Left(DiagramTextBox _box)
        {
            RectTransform _rt = _box.GetComponent<RectTransform>();
            return _rt.anchoredPosition.x - _rt.pivot.x * _rt.sizeDelta.x;
        }
    }
}
