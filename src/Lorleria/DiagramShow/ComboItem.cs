/*
 * Plain holder of references for one combo entry: its icon, label text and selection background.
 */
namespace Lorleria.DiagramShow
{
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using UnityEngine.EventSystems;

    public class ComboItem : MonoBehaviour
    {

        public GameObject objIcon;
        public TextMeshProUGUI textItem;
        public GameObject objSelectBg;
    }
}
