/*
 * Plain holder of serialized references for a combo box: its part objects, item container, item
 * prefab, created item list and a selected index that starts at 0.
 */
namespace Lorleria.Common
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using Lorleria.Main;
    using TMPro;
    using UnityEngine.EventSystems;
    using Lorleria.Http;
    using UnityEngine.Networking;

    public class ComboBox : MonoBehaviour
    {
        public GameObject objDimmed, objSelectedItem, objArrowDown, objArrowUp, itemContainer;
        public int idxCombo = 0;

        public GameObject prefabItem;
        public List<GameObject> items = new List<GameObject>();
    }
}
