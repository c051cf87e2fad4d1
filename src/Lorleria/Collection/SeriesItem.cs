/*
 * Only holds data: references to the texts, images, badge and completion objects and two
 * background sprites that other code uses to draw one series entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Collection {
    public class SeriesItem : MonoBehaviour {
        public TextMeshProUGUI textSeriesName;
        public TextMeshProUGUI textCurrentCnt;
        public TextMeshProUGUI textTotalCnt;
        public TextMeshProUGUI textBadgeCnt;
        public Image imgEdge;
        public ImageLoader imageLoader;
        public GameObject objBadgeCnt;
        public GameObject objComplete;
        public Sprite spriteBG;
        public Sprite spriteCompleteBG;
    }
}
