/*
 * At Start, rebuilds items from the SeriesGroupItem on each direct child of tfContent, in child
 * order, discarding whatever the list held from the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorleria.Common
{
    public class FrameSeriesList : MonoBehaviour
    {
        public GameObject prefabItem;
        public Transform tfContent;

        public List<SeriesGroupItem> items;
        private List<Http.BookItemDao> _tempBookDaoList = new List<Http.BookItemDao>();
        
        private void Start() {
            items.Clear();
            for (int i = 0; i < tfContent.childCount; i++)
            {
                // A child without a SeriesGroupItem adds a null entry rather than being skipped.
                items.Add(tfContent.GetChild(i).GetComponent<SeriesGroupItem>());
            }
        }
    }
}
