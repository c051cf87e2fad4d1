/*
 * Holds the schedule panel's all button and the LoopScrollRectCtrl for its rows.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Lorleria.DiagramShow.DiagramListEdit
{
    public class PanelSchedule : MonoBehaviour
    {
        public Button btnAll;

        public LoopScrollRectCtrl scrollRectCtrl;
    }

}
