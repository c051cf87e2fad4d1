/*
 * Shows or hides one progress marker image and sets its color. The two colors are built once, when
 * the component is created.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria
{
    public class EbookPageProgressUnit : MonoBehaviour
    {
        public Image imgReadState;

        /// <summary>
        /// 보강자료 진행 상황 표시 ON / OFF
        /// </summary>
        public void EnableUnit(bool bIsEnable, bool _bIsRead = true) {
            // A hidden marker still gets its color set, so the color is ready when the marker is
            // shown again.
            imgReadState.gameObject.SetActive(bIsEnable);
            imgReadState.color = ReadColor;
        }

        private Color NotReadColor = Extention.hexToColor("#7600AE");
        private Color ReadColor = Extention.hexToColor("#F47920");
    }
}
