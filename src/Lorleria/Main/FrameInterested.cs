/*
 * Shows a row of book tiles from a list of BookItemDao. It reuses the child tiles under tfContent
 * and adds more from a prefab when the list is longer. Start collects the existing tiles into
 * books; SetData then fills, hides or rewires each child and scrolls back to the start. Tiles are
 * never destroyed, so the row only grows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lorleria.Http;

namespace Lorleria.Main{
public class FrameInterested : MonoBehaviour
{
    /// <summary>
    /// Filled once in Start from tfContent's children, then appended to when SetData creates tiles.
    /// </summary>
    public List<BookItem> books = new List<BookItem>();          //book item list
    public Transform tfContent;
    public GameObject prefabBookItem;
    public GameObject objFadeLeft;
    public GameObject objFadeRight;

    void Start()
    {
        books.Clear();
        for (int i = 0; i < tfContent.childCount; i++)
        {
            BookItem item = tfContent.GetChild(i).GetComponent<BookItem>();
            books.Add(item);
        }
    }

    /// <summary>
    /// Example: with 3 tiles and 5 books, 2 prefabs are made and all 5 children are filled. With 3
    /// tiles and 2 books, nothing is made and the third child is disabled and hidden.
    /// </summary>
    public void SetData(List<BookItemDao> _books)
    {
        //book count
        int cntBooks = _books.Count;    //전달받은 book 개수
        
        int listCount = tfContent.childCount;   //생성된 book 개수
        
        //book level count
        if(listCount < cntBooks)//생성된 책 개수 < 전달 받은 책 개수 인경우 추가 생성
        {
            //생성해야할 개수
            int cnt = cntBooks - listCount;
            for (int i = 0; i < cnt; i++)
            {
                GameObject item = GameObject.Instantiate(prefabBookItem, tfContent, false);
                item.transform.localScale = Vector3.one;
                // For each new prefab instance, the BookItem of each of its own children is added
                // to books. The fill loop below reads BookItem from tfContent's direct children.
                for (int j = 0; j < item.transform.childCount; j++)
                {
                    BookItem itemReference = item.transform.GetChild(j).GetComponent<BookItem>();
                    books.Add(itemReference);
                }
            }
        }

        //Set BookItem Info
        for (int i = 0; i < tfContent.childCount; i++)
        {
            BookItem _item = tfContent.GetChild(i).GetComponent<BookItem>();
            if(i < cntBooks)
            {
                _item.gameObject.SetActive(true);
                // Each tile stores a copy made by CopySimpleBookItemDao, and its click handler
                // reads that copy, not the caller's list entry.
                _item.daoBookData = new BookItemDao().CopySimpleBookItemDao(_books[i]);

                _item.imageLoader.gameObject.SetActive(true);

                _item.imageLoader.GetCoverImg(_item.daoBookData.cover
                    , 1f
                    , null);

                _item.textBookName.text =  _item.daoBookData.title;
                _item.objLock.SetActive(_item.daoBookData.use == 0);
                // objComplete is set only when use is 1; for any other value it keeps the state it
                // already had.
                if(_item.daoBookData.use == 1){
                    _item.objComplete.SetActive(_item.daoBookData.complete > 0);
                }
                _item.GetComponent<Button>().onClick.RemoveAllListeners();
                _item.GetComponent<Button>().onClick.AddListener(()=>{
                    Debug.Log("book name " + _item.daoBookData.title);
                    AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_common_button_default_in, 0.50f);
                    AppManager.Instance.selectedBookItemDao = _item.daoBookData;
                    AppManager.Instance.ShowBookDetailPopup(true, false);   //backdim true로
                });
            }
            else
            {
                // Leftover tiles are cleared with DisableItem and then hidden, ready for reuse on
                // a later call.
                _item.DisableItem();
                _item.gameObject.SetActive(false);
            }
        }
        // Sets the ScrollRect's horizontal position to 0, its left edge, after each refill.
        GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
    }
}
}
