/*
 * Holds the topic panel's all button, its alphabet buttons and the LoopScrollRectTopicCtrl that
 * shows its rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Lorleria.DiagramShow.DiagramListEdit
{
    public class PanelTopic : MonoBehaviour
    {
        public Button btnAll;

        public LoopScrollRectTopicCtrl scrollRectCtrl;

        public List<Button> alphabetButtons;
    }

}
