/*
 * Holds references for a titled row of book slots with a more button; it has no behaviour of its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Main
{
    public class FrameExploreMore : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI textTitle;
        public List<GameObject> books;
        public GameObject objMoreBtn;
    }
}
