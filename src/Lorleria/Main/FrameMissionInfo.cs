/*
 * Shows mission progress counts, a progress bar, a completion mark and an info button that opens a
 * tooltip with its own close button. Each time the frame is enabled, the tooltip is hidden and the
 * button handlers are rebuilt.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Main
{
    public class FrameMissionInfo : MonoBehaviour
    {
        public TextMeshProUGUI textCurCnt;
        public TextMeshProUGUI textTotalCnt;
        public GameObject objProgressbar;
        public GameObject objFill;
        public GameObject objCompleteMark;
        public GameObject objToolTip;
        public GameObject objInfoBtn;

        private void OnEnable()
        {
            objToolTip.SetActive(false);
            // Listeners are removed before adding, so re-enabling the frame leaves exactly one
            // handler. The close button is looked up as the first child of the tooltip's first
            // child.
            objInfoBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            objInfoBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                objToolTip.SetActive(true);
                Button _btn = objToolTip.transform.GetChild(0).GetChild(0).GetComponent<Button>();
                _btn.onClick.RemoveAllListeners();
                _btn.onClick.AddListener(() =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
                    objToolTip.SetActive(false);
                });
            });
        }
    }
}
