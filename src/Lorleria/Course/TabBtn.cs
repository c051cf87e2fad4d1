/*
 * A tab button that swaps its active and inactive visuals and also carries per-tab book data: a
 * count, a sub-tab index and five book lists.
 */
using TMPro;
using UnityEngine;

namespace Lorleria.Course
{
    public class TabBtn : MonoBehaviour
    {
        public GameObject objActive;
        public GameObject objDeactive;
        public TextMeshProUGUI[] textBtn;
        public TextMeshProUGUI[] textTotalCnt;
        public TextMeshProUGUI[] textCurrentCnt;

        public int bookCnt;
        /// <summary>
        /// Starts at -1, a value no list index takes.
        /// </summary>
        public int idxSubTab = -1;

        /// <summary>
        /// Exactly one of the two objects shows after this call.
        /// </summary>
        public void SetActiveBtn(bool _active)
        {
            objActive.SetActive(_active);
            objDeactive.SetActive(!_active);
        }
        #region SubTabData
        /// <summary>
        /// Each list is created empty, so code can add to it without a null check.
        /// </summary>
        public System.Collections.Generic.List<Http.BookItemDao> books = new System.Collections.Generic.List<Http.BookItemDao>();
        public System.Collections.Generic.List<Http.BookItemDao> beforeBooks = new System.Collections.Generic.List<Http.BookItemDao>();
        public System.Collections.Generic.List<Http.BookItemDao> continueBooks = new System.Collections.Generic.List<Http.BookItemDao>();
        public System.Collections.Generic.List<Http.BookItemDao> completeBooks = new System.Collections.Generic.List<Http.BookItemDao>();
        public System.Collections.Generic.List<Http.BookItemDao> favoriteBooks = new System.Collections.Generic.List<Http.BookItemDao>();
        #endregion
    }
}
