/*
 * Rebuilds items from the direct children of tfContent, in child order, when the component wakes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorleria.Collection {
    public class FrameSeriesList : MonoBehaviour {
        public GameObject prefabItem;
        public Transform tfContent;
        public List<SeriesItem> items;

        public float rectWidth;

        void Awake() {
            // Clears the list first, so entries set in the inspector never remain; a child lacking
            // SeriesItem adds null.
            items.Clear();
            for(int i = 0; i < tfContent.childCount; i++) {

                items.Add(tfContent.GetChild(i).GetComponent<SeriesItem>());
            }
        }
    }

}
