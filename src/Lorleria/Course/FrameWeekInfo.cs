/*
 * Colors one week marker as either active or inactive.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Course
{
    public class FrameWeekInfo : MonoBehaviour
    {
        public TextMeshProUGUI textWeekNo;
        public Image imgLine;
        public Image imgCircleBack;
        public Image imgCircleMiddle;
        public Image imgCircleSmall;


        /// <summary>
        /// These colors are parsed once per instance, when the component is created.
        /// </summary>
        Color colorBlue = Extention.hexToColor("#3594FF");
        Color colorGray = Extention.hexToColor("#D0D3D7");
        Color colorDarkGray = Extention.hexToColor("#71777C");

        /// <summary>
        /// Active gives blue text, line and small circle, a white middle circle and a shown back
        /// circle; inactive gives dark gray text, gray line and middle circle, a white small circle
        /// and a hidden back circle.
        /// </summary>
        public void SetActiveWeek(bool _bIsActive)
        {
            textWeekNo.color = _bIsActive ? colorBlue : colorDarkGray;
            imgLine.color = _bIsActive ? colorBlue : colorGray;
            imgCircleSmall.color = _bIsActive ? colorBlue : Color.white;
            imgCircleMiddle.color = _bIsActive ? Color.white : colorGray;
            imgCircleBack.gameObject.SetActive(_bIsActive);
        }
    }
}
