/*
 * Shows page indicator dots, creating more when needed and hiding extras. The dot at the current
 * index takes the selected color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Main
{
    // 페이지 스크롤 아래 페이지 표시 점
    public class UINumberofStepsViewer : MonoBehaviour
    {
        public List<GameObject> point = new List<GameObject>();
        public Color colorSelected = Color.white;
        public Color colorNormal = new Color(1, 1, 1, 0.4f);

        public void SetData(int _total, int _index)
        {
            // Dots are only ever added, never destroyed: with 5 dots and _total 3, dots 3 and 4
            // are hidden but kept for later.
            while (point.Count < _total)
            {
                GameObject _point = new GameObject("point" + point.Count);
                _point.transform.SetParent(transform, false);
                _point.AddComponent<Image>();
                _point.AddComponent<Button>();
                point.Add(_point);
            }
            for (int i = 0; i < point.Count; i++) point[i].SetActive(i < _total);
            SetIndex(_index);
        }

        public void SetIndex(int _index)
        {
            // Hidden dots are recolored too. An index outside the range leaves every dot normal.
            // Every dot, including ones assigned in the inspector, needs an Image here.
            for (int i = 0; i < point.Count; i++) point[i].GetComponent<Image>().color = i == _index ? colorSelected : colorNormal;
        }
    }
}
