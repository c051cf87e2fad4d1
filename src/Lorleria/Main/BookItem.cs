/*
 * Holds one book tile's UI references and returns the tile to a blank state. DisableItem and
 * ClearPoolItem both drop the book data, destroy the cover and hide the complete, continue and
 * lock marks. Only DisableItem also hides the title's parent panel, and only ClearPoolItem also
 * resets the loader's two loading flags.
 */
using UnityEngine;
using Lorleria.Http;

namespace Lorleria.Main
{
    public class BookItem : MonoBehaviour
    {
        public ImageLoader imageLoader;
        public TMPro.TextMeshProUGUI textBookName;
        public GameObject objComplete;
        public GameObject objContinue;
        public GameObject objLock;
        public BookItemDao daoBookData;
        public bool bIsSearch = false;

        public void DisableItem()
        {
            daoBookData = null;
            imageLoader.DestroyCoverImg();
            imageLoader.gameObject.SetActive(false);
            objComplete.gameObject.SetActive(false);
            objContinue.gameObject.SetActive(false);
            objLock.gameObject.SetActive(false);
            textBookName.transform.parent.gameObject.SetActive(false);
        }

        public void ClearPoolItem()
        {
            daoBookData = null;
            imageLoader.bIsCompleteImage = false;
            imageLoader.bIsLoading = false;
            imageLoader.DestroyCoverImg();
            imageLoader.gameObject.SetActive(false);
            objComplete.gameObject.SetActive(false);
            objContinue.gameObject.SetActive(false);
            objLock.gameObject.SetActive(false);
        }
    }
}
