/*
 * Switches a tab between its active and inactive visuals; the text arrays are filled by other
 * code.
 */
using TMPro;
using UnityEngine;

namespace Lorleria.Collection {
    public class TabBtn : MonoBehaviour {
        public GameObject objActive;
        public GameObject objDeactive;
        public TextMeshProUGUI[] textBtn;
        public TextMeshProUGUI[] textTotalCnt;
        public TextMeshProUGUI[] textCurrentCnt;

        /// <summary>
        /// The two objects are always set opposite, so exactly one of them shows.
        /// </summary>
        public void SetActiveBtn(bool _active) {
            objActive.SetActive(_active);
            objDeactive.SetActive(!_active);
        }
    }
}
