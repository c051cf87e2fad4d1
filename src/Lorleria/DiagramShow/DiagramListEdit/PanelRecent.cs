/*
 * Holds references to the recent panel's three select buttons, its all button and the
 * LoopScrollRectCtrl that shows its rows.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Lorleria.DiagramShow.DiagramListEdit
{
    public class PanelRecent : MonoBehaviour
    {
        public Button btnSelect01;
        public Button btnSelect02;
        public Button btnSelect03;
        public Button btnAll;

        public LoopScrollRectCtrl scrollRectCtrl;
    }

}
