/*
 * Marks one tab active; any index outside the array, such as -1, leaves every tab inactive.
 */
using UnityEngine;

namespace Lorleria.Collection {
    public class FrameTabBtns : MonoBehaviour {
        public TabBtn[] tabBtns;

        public void SetActiveBtn(int _idx) {
            for(int i = 0; i < tabBtns.Length; i++) {
                tabBtns[i].SetActiveBtn(i == _idx);
            }
        }
    }
}
