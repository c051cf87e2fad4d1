/*
 * Lays out a bank of word buttons in two rows and lets the user select one of them at a time.
 * SetWordData or ShuffleItems lock input, reset the row layout and start CoMakeWordItem. That
 * coroutine fills a pool of WordBankItem objects, growing it from the prefab when needed, and
 * waits for each item to report that loading is complete. It shrinks long words when the whole set
 * is far too wide, moves trailing words from the first row into the second until the first fits,
 * then hides or reveals the items and unlocks input. ClickWordItem finds items by their index in
 * words, so that list must stay in the same order as the indices captured by the button listeners.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorleria;
using DG.Tweening;
using Diagram;
using Lorleria.Http;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WordBank : MonoBehaviour
{
    /// <summary>
    /// Currently selected item, or null; set by ClickWordItem and cleared by DeactiveWordItem,
    /// UnSelectedWordItem and SetWordData.
    /// </summary>
    public WordBankItem selectedWordItem;
    /// <summary>
    /// Item pool. An item's position here is the index its button listener passes to ClickWordItem,
    /// so items are only ever appended.
    /// </summary>
    public List<WordBankItem> words;
    [SerializeField] private GameObject prefabWordItem;
    /// <summary>
    /// Row containers; the layout code uses lines[0] and lines[1], so at least two must be
    /// assigned.
    /// </summary>
    public List<RectTransform> lines = new List<RectTransform>();
    /// <summary>
    /// Parking parent for unused items; Awake also builds the initial pool from its children.
    /// </summary>
    [SerializeField] private Transform tfContent;
    /// <summary>
    /// Parent of the rows. Its CanvasGroup hides the rows while layout runs, and its
    /// VerticalLayoutGroup left padding is subtracted from the usable width.
    /// </summary>
    [SerializeField] private RectTransform rectTfLineContent;
    float wordSpaceWidth = 10f;
    int offsetLeftWidth = 20;
    /// <summary>
    /// Usable row width: content rect width minus left padding, recomputed before each layout pass.
    /// </summary>
    [SerializeField] private float width = 0f;
    public CanvasGroup canvasGroup;
    
    /// <summary>
    /// SetWordData stores the caller's list itself rather than a copy, so ShuffleItems and
    /// SetLocaleDataInDataWords act on that same list object.
    /// </summary>
    [SerializeField] private List<DiagramQuestionDao> dataWords = new List<DiagramQuestionDao>();
    public System.Action onClickWordItem;
    /// <summary>
    /// True while a layout coroutine runs; ClickWordItem ignores clicks then.
    /// </summary>
    public bool bIsLockInput = false;
    private bool bStopLoop;
    private int loopCnt;

    void Awake()
    {
        // Registers each pre-placed child as a pooled item in child order, so child i becomes
        // words[i], and hides it until data arrives.
        for (int i = 0; i < tfContent.childCount; i++)
        {
            // Copy of i per iteration: a lambda capturing the for variable itself would see its
            // final value and send every click to the same index.
            int idxBtn = i;
            tfContent.GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
            {
                ClickWordItem(idxBtn);
            });
            words.Add(tfContent.GetChild(i).GetComponent<WordBankItem>());
            tfContent.GetChild(i).gameObject.SetActive(false);
        }
        bIsLockInput = false;
    }

    /// <summary>
    /// Toggles the clicked item and keeps at most one item selected. Clicks are ignored while input
    /// is locked or when the item's bIsActive is false. Selecting item 2 calls OnClickItem(true) on
    /// words[2] and OnClickItem(false) on every other item; clicking it again passes false to all
    /// items and sets selectedWordItem to null. onClickWordItem fires only for accepted clicks,
    /// after the visuals are updated.
    /// </summary>
    public void ClickWordItem(int _idxBtn)
    {
        if (bIsLockInput)
            return;

        var item = words[_idxBtn];
        if (!item.bIsActive)
            return;
        item.bIsSelected = !item.bIsSelected;

        selectedWordItem =  item.bIsSelected ? item : null;

        if (!item.bIsSelected)
        {
            for (int i = 0; i < words.Count; i++)
            {
                words[i].OnClickItem(false);
            }
        }
        else
        {
            for (int i = 0; i < words.Count; i++)
            {
                words[i].OnClickItem(_idxBtn == i);
            }
        }

        if (onClickWordItem != null) onClickWordItem();
    }

    /// <summary>
    /// Expects a current selection: with selectedWordItem null this throws NullReferenceException.
    /// Hides the item through SetActiveItem(false) and clears the selection.
    /// </summary>
    public void DeactiveWordItem()
    {
        selectedWordItem.SetActiveItem(false);
        selectedWordItem = null;
    }

    /// <summary>
    /// Same precondition as DeactiveWordItem; clears the item's selected look but leaves it active.
    /// </summary>
    public void UnSelectedWordItem()
    {
        selectedWordItem.UnSelectedItem();
        selectedWordItem = null;
    }

    /// <summary>
    /// Reactivates every pooled item whose id equals the word's strTextBoxId and whose strWord
    /// matches; with duplicates all matches come back, with none nothing changes.
    /// </summary>
    public void ReturnWordItem(DiagramWordItem _word)
    {
        foreach (var item in words)
        {
            if (item.id.Equals(_word.strTextBoxId) && item.strWord.Equals(_word.strWord))
            {
                item.SetActiveItem(true);
            }
        }
    }

    /// <summary>
    /// Starts a fresh layout for new data. Input is locked and the rows made transparent before any
    /// item moves, so intermediate layouts are never visible; CoMakeWordItem unlocks input when it
    /// finishes. The coroutine is started without the fade flag, so the items end transparent until
    /// HoverItems fades them in.
    /// </summary>
    public void SetWordData(List<DiagramQuestionDao> _words )
    {
        selectedWordItem = null;
        bIsLockInput = true;
        dataWords.Clear();
        dataWords = _words;
        foreach(var data in dataWords) {
            Debug.Log("SetWordData _words "+data.word);
        }
        canvasGroup.alpha = 1f;
        rectTfLineContent.GetComponent<CanvasGroup>().alpha = 0f;
        offsetLeftWidth = rectTfLineContent.GetComponent<VerticalLayoutGroup>().padding.left;
        width = rectTfLineContent.rect.width -offsetLeftWidth;
        // The gap added per word in every width sum below is the first row's HorizontalLayoutGroup
        // spacing.
        wordSpaceWidth = lines[0].GetComponent<HorizontalLayoutGroup>().spacing;
        // Parks every item so both rows start empty; items beyond the new data count stay
        // disabled.
        for (int i = 0; i < words.Count; i++)
        {
            words[i].transform.SetParent(tfContent);
            words[i].DisableObject();
        }

        // Restores the default row mode (row width fitted to content, children sizing themselves),
        // which the shrink branch of CoMakeWordItem switches off, and hides all rows.
        for (int i = 0; i < lines.Count; i++)
        {
            lines[i].GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.MinSize;
            lines[i].GetComponent<HorizontalLayoutGroup>().childControlWidth = true;
            lines[i].GetComponent<HorizontalLayoutGroup>().childForceExpandWidth = false;
            lines[i].gameObject.SetActive(false);
        }

        // Only the first row is visible; the second is shown only if the split step runs.
        lines[0].gameObject.SetActive(true);

        loopCnt = 0;
        bStopLoop = false;
        StartCoroutine(CoMakeWordItem(_words));
    }

    /// <summary>
    /// Unlocks input and parks every item without starting a new layout.
    /// </summary>
    public void ResetWordItems()
    {
        bIsLockInput = false;
        for (int i = 0; i < words.Count; i++)
        {
            words[i].transform.SetParent(tfContent);
            words[i].DisableObject();
        }
    }

    public void RefleshItems(bool _bIsFadeShow = true)
    {
    }

    /// <summary>
    /// Reorders the stored data through Shuffle and reruns layout on it. Unlike SetWordData, items
    /// are not parked first and row modes and visibility are left as they are; CoMakeWordItem moves
    /// each used item into the first row anyway. The fade flag defaults to true, so the items are
    /// revealed one by one.
    /// </summary>
    public void ShuffleItems(bool _bIsFadeShow = true)
    {
        bIsLockInput = true;
        dataWords.Shuffle();
        rectTfLineContent.GetComponent<CanvasGroup>().alpha = 0f;
        offsetLeftWidth = rectTfLineContent.GetComponent<VerticalLayoutGroup>().padding.left;
        width = rectTfLineContent.rect.width -offsetLeftWidth;
        wordSpaceWidth = lines[0].GetComponent<HorizontalLayoutGroup>().spacing;

        loopCnt = 0;
        bStopLoop = false;
        StartCoroutine(CoMakeWordItem(dataWords, _bIsFadeShow));
    }

    /// <summary>
    /// Multi-frame layout. It puts every entry into the first row, shrinks long words when that row
    /// is far too wide, splits the row into two, then hides or reveals the items and unlocks input.
    /// Several steps yield a frame so Unity's layout groups recompute sizes before sizeDelta is
    /// read.
    /// </summary>
    private IEnumerator CoMakeWordItem(List<DiagramQuestionDao> _words, bool _bIsFadeShow = false)
    {
        Debug.Log($"CoMakeWordItem _bIsFadeShow {_bIsFadeShow}");
        int cnt = 0;
        var _curLine = lines[0];
        var _ctrCurLine = _curLine.GetComponent<WordBankItemLine>();
        var _nextLine = lines[1];
        var _ctrNextLine = _nextLine.GetComponent<WordBankItemLine>();
        // The tfWords lists drive the split step, so they are emptied before being refilled in
        // data order.
        _ctrCurLine.tfWords.Clear();
        _ctrNextLine.tfWords.Clear();

        foreach (var data in _words)
        {
            // The pool is too small. cnt grows by one per entry, so here cnt equals words.Count
            // and the new item's listener index idxBtn matches its position after words.Add.
            if (cnt > words.Count - 1)
            {
                var go = Instantiate(prefabWordItem);
                var btn = go.GetComponent<WordBankItem>();
                btn.transform.SetParent(tfContent);
                btn.transform.localPosition = Vector3.zero;
                btn.transform.localScale = Vector3.one;
                int idxBtn = cnt;

                btn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    ClickWordItem(idxBtn);
                });

                words.Add(btn);
            }

            // Every used item starts in the first row in data order, and that row's tfWords
            // records the same order.
            words[cnt].transform.SetParent(lines[0]);
            lines[0].GetComponent<WordBankItemLine>().tfWords.Add(words[cnt].transform);
            words[cnt].gameObject.SetActive(true);
            words[cnt].fMaxWidth = width;
            words[cnt].SetData(data);
            cnt++;
        }

        // Waits one frame at a time until each active item reports bIsLoadingComplete, then
        // records its width. There is no timeout, so input stays locked until every item has
        // completed.
        var _wordWidths = new List<float>();
        foreach (var box in words)
        {
            if (box.gameObject.activeSelf)
            {
                while (true)
                {
                    if(box.bIsLoadingComplete)
                        break;
                    yield return new WaitForEndOfFrame();
                }
                _wordWidths.Add(box.GetComponent<RectTransform>().sizeDelta.x);
            }
        }


        // Shrink test: the row counts as too long when it is at least twice the usable width minus
        // 200; for width 800 that threshold is 1400.
        float _minWordWidth = 200f;
        var checkWidth = width * 2 - _minWordWidth;
        if (lines[0].sizeDelta.x >= checkWidth)
        {
            // Searches downward in steps of 0.01 for a rate whose shrunken total fits checkWidth;
            // only words wider than 200 that stay above 200 after scaling are shrunk. Example:
            // checkWidth 1400, spacing 10, widths 700, 600 and 150 give 1467 at 0.99, 1402 at 0.94
            // and 1389 at 0.93, so the rate ends near 0.93. If no word can shrink at the current
            // rate, the loop steps back up 0.01 and stops; when every word is at most 200 wide
            // that gives 1.0.
            float _scaleRate = 0.99f;
            while (true)
            {
                bool isContinue = true;
                float tempLine = 0f;
                foreach (float wordWidth in _wordWidths)
                {
                    
                    if (wordWidth > _minWordWidth)
                    {
                        if ((wordWidth * _scaleRate) > _minWordWidth)
                        {
                            isContinue = false;
                            tempLine += wordWidth * _scaleRate;
                        }
                        else
                        {
                            tempLine += wordWidth;
                        }
                    }
                    else
                    {
                        tempLine += wordWidth;
                    }     
                    tempLine += wordSpaceWidth;
                }

                if (isContinue)
                {
                    _scaleRate += 0.01f;
                    break;
                }

                if (tempLine > checkWidth)
                    _scaleRate -= 0.01f;
                else
                    break;
            }

            // Fixed-width mode: rows stop fitting their content and the layout groups stop setting
            // child widths, so the fMaxWidth values set below take effect. One frame passes before
            // widths are read.
            lines[0].GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            lines[0].GetComponent<HorizontalLayoutGroup>().childControlWidth = false;
            lines[0].GetComponent<HorizontalLayoutGroup>().childForceExpandWidth = true;
            lines[1].GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            lines[1].GetComponent<HorizontalLayoutGroup>().childControlWidth = false;
            lines[1].GetComponent<HorizontalLayoutGroup>().childForceExpandWidth = true;
            yield return new WaitForEndOfFrame();
            
            // Rebuilds each word still wider than 200 at its scaled width; the test repeats the
            // one in the rate search, so the same words are shrunk.
            foreach (var tf in _ctrCurLine.tfWords)
            {
                float _unitWidth = tf.GetComponent<RectTransform>().sizeDelta.x;
                if (_unitWidth > _minWordWidth)
                {
                    if ((_unitWidth * _scaleRate) > _minWordWidth)
                    {
                        tf.GetComponent<WordBankItem>().fMaxWidth = _unitWidth * _scaleRate;
                        tf.GetComponent<WordBankItem>().MakeWord();
                    }
                }
            }

            // Waits for every active item to report complete again, asks each for RefleshWordWidth
            // after a frame, then waits once more.
            foreach (var box in words)
            {
                if (box.gameObject.activeSelf)
                {
                    while (true)
                    {
                        if(box.bIsLoadingComplete)
                            break;
                        yield return new WaitForEndOfFrame();
                    }
                }
            }

            yield return new WaitForEndOfFrame();
            foreach(var item in words) {
                if(item.gameObject.activeSelf) {
                    item.RefleshWordWidth();
                }
            }
            foreach (var box in words)
            {
                if (box.gameObject.activeSelf)
                {
                    while (true)
                    {
                        if(box.bIsLoadingComplete)
                            break;
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
            
            //확인용 로그
            float _all = 0f;
            // Sums fMaxWidth over all pooled items, inactive ones included, for the log only.
            foreach(var item in words) {
                _all += item.fMaxWidth;
            }
            Debug.Log($"<color=green>WORDS totalWidth  {_all}</color>");

            // The first row fits its content again, so the sizeDelta read below reflects the
            // shrunken words.
            lines[0].GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.MinSize;
            yield return new WaitForEndOfFrame();
        }
        else
        {
            lines[0].GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.MinSize;
            lines[0].GetComponent<HorizontalLayoutGroup>().childControlWidth = true;
            lines[0].GetComponent<HorizontalLayoutGroup>().childForceExpandWidth = false;
            lines[1].GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.MinSize;
            lines[1].GetComponent<HorizontalLayoutGroup>().childControlWidth = true;
            lines[1].GetComponent<HorizontalLayoutGroup>().childForceExpandWidth = false;
        }
        // Split step: runs only when the first row is wider than the usable width; otherwise the
        // second row stays hidden.
        float _curLineWidth = _curLine.sizeDelta.x;
        if (_curLineWidth > width)
        {
            Debug.Log($"<color=red> Line _curLineWidth {_curLineWidth} width {width}</color>");
            // _scaleRate is reused here to hold the first row's width after words are moved out.
            float _scaleRate = _curLineWidth;
            float _removeLineWidth = 0;
            float _tempRemoveLineWidth = 0;
            int _idxRemove = _ctrCurLine.tfWords.Count - 1;
            bool _bIsSuccessPosition = false;
            // Moves words from the end of the first row to the front of the second while their
            // summed width plus spacing stays within width, until what remains fits. A word that
            // would push the moved total past width is skipped, the one before it is tried, and
            // the sum resets to what was actually moved. Example: width 800, spacing 10, row 1280
            // wide ending in words 350 and 200: moving 200 gives 210 moved and 1070 left; moving
            // 350 gives 570 moved and 710 left, which fits. Running past index 0 ends the search
            // unsuccessfully.
            while (true)
            {
                var _tfLastWord = _ctrCurLine.tfWords[_idxRemove];
                Debug.Log($"<color=red> Line _idxRemove {_idxRemove} _tfLastWord {_tfLastWord.GetComponent<RectTransform>().sizeDelta.x} </color>");
                _tempRemoveLineWidth += (wordSpaceWidth + _tfLastWord.GetComponent<RectTransform>().sizeDelta.x);
                Debug.Log($"<color=red> Line _tempRemoveLineWidth {_tempRemoveLineWidth} width {width} </color>");
                if (_tempRemoveLineWidth <= width)
                {
                    _removeLineWidth = _tempRemoveLineWidth;
                    _ctrCurLine.tfWords.RemoveAt(_idxRemove);
                    // Insert at 0 together with SetAsFirstSibling keeps the moved words in their
                    // original order on the second row.
                    _ctrNextLine.tfWords.Insert(0, _tfLastWord);
                    _tfLastWord.SetParent(_nextLine);
                    _tfLastWord.SetAsFirstSibling();
                    yield return new WaitForEndOfFrame();
                    // The remaining width is derived from the width measured before any move, not
                    // remeasured.
                    _scaleRate = _curLineWidth - _removeLineWidth;
                    Debug.Log($"<color=red> Line _afterLineWidth {_scaleRate} width {width}</color>");
                    if (_scaleRate <= width)
                    {
                        Debug.Log(
                            $"<color=red>CoMakeWordItem Line width {width} _afterLineWidth {_scaleRate} _removeLineWidth{_removeLineWidth} </color>");
                        _bIsSuccessPosition = true;
                        break;
                    }
                    _idxRemove = _ctrCurLine.tfWords.Count - 1;
                }
                else
                {
                    _idxRemove--;
                    Debug.Log($"<color=red>  _idxRemove {_idxRemove} 다시 시도 한다  </color>");
                    _tempRemoveLineWidth = _removeLineWidth;
                    if (_idxRemove < 0)
                    {
                        break;
                    }
                }
            }

            // Fallback: moves words from the end to the second row until one word is left in the
            // first, then rebuilds both tfWords lists from actual child order after a frame.
            if (_bIsSuccessPosition == false)
            {
                _idxRemove = 0;
                Debug.Log($"<color=red>  _idxRemove {_idxRemove} 워드 뱅크 아이템 생성 실패 </color>");
                Debug.Log($"<color=green> Line _tempRemoveLineWidth {_tempRemoveLineWidth} width {width}</color>");
                var isFindPosition = false;
                Debug.Log($"<color=red>  _bIsSuccessPosition {_bIsSuccessPosition} 다시 시도 한다  </color>");
                for (int i = _ctrCurLine.tfWords.Count - 1; i >= 0; i--)
                {
                    var _tfLastWord = _ctrCurLine.tfWords[i];
                    _ctrCurLine.tfWords.RemoveAt(i);
                    _ctrNextLine.tfWords.Add(_tfLastWord);
                    _tfLastWord.SetParent(_nextLine);
                    _tfLastWord.SetAsFirstSibling();
                    if (_ctrCurLine.tfWords.Count == 1)
                        break;
                }

                yield return new WaitForEndOfFrame();
                _ctrCurLine.tfWords.Clear();
                _ctrNextLine.tfWords.Clear();
                for (int i = 0; i < _ctrCurLine.transform.childCount; i++)
                {
                    _ctrCurLine.tfWords.Add(_ctrCurLine.transform.GetChild(i));
                }

                for (int i = 0; i < _ctrNextLine.transform.childCount; i++)
                {
                    _ctrNextLine.tfWords.Add(_ctrNextLine.transform.GetChild(i));
                }

                // Both row widths are recomputed from the rebuilt lists, counting one spacing per
                // word.
                _curLineWidth = 0;
                Debug.Log($"<color=red>  _ctrCurLine.tfWords {_ctrCurLine.tfWords.Count} _ctrNextLine.tfWords {_ctrNextLine.tfWords.Count}  </color>");
                foreach (var tfWord in _ctrCurLine.tfWords)
                {
                    Debug.Log($"<color=red>  tfWord.length {tfWord.GetComponent<RectTransform>().sizeDelta.x}  </color>");
                    _curLineWidth += (wordSpaceWidth + tfWord.GetComponent<RectTransform>().sizeDelta.x);
                    Debug.Log($"<color=green>_curLineWidth {_curLineWidth}  </color>");
                }

                var _nextLineWidth = 0f;
                foreach (var tfWord in _ctrNextLine.tfWords)
                {
                    Debug.Log($"<color=red>  tfWord.length {tfWord.GetComponent<RectTransform>().sizeDelta.x}  </color>");
                    _nextLineWidth += (wordSpaceWidth + tfWord.GetComponent<RectTransform>().sizeDelta.x);
                    Debug.Log($"<color=green>_nextLineWidth {_nextLineWidth}  </color>");
                }

                Debug.Log($"<color=red>  _curLineWidth {_curLineWidth} _nextLineWidth {_nextLineWidth}  </color>");
                // Moves back to the first row only the first second-row word that fits there while
                // also letting the second row fit within width.
                foreach (var tfWord in _ctrNextLine.tfWords)
                {
                    Debug.Log($"<color=red>  _curLineWidth {_curLineWidth} _nextLineWidth {_nextLineWidth}  </color>");
                    var addLineWidth = (wordSpaceWidth + tfWord.GetComponent<RectTransform>().sizeDelta.x);
                    Debug.Log($"<color=red>  addLineWidth {addLineWidth}   </color>");
                    Debug.Log($"<color=red>  _curLineWidth {_curLineWidth + addLineWidth} <= width {width}   </color>");
                    Debug.Log($"<color=red>  _nextLineWidth {_nextLineWidth - addLineWidth}  <= width {width}  </color>");
                    if (_curLineWidth + addLineWidth <= width && _nextLineWidth - addLineWidth <= width)
                    {
                        isFindPosition = true;
                        Debug.Log($"<color=red>  찾았음 워드 뱅크 아이템 생성  </color>");
                        _ctrNextLine.tfWords.Remove(tfWord);
                        _ctrCurLine.tfWords.Insert(0, tfWord);
                        tfWord.SetParent(_curLine);
                        tfWord.SetAsLastSibling();
                        yield return new WaitForEndOfFrame();
                        Debug.Log($"<color=red> width {width} _curLineWidth {_curLineWidth} _nextLineWidth {_nextLineWidth}  </color>");
                        break;
                    }
                }

                // No single move works, so every second-row word loses an equal share of the
                // overflow: a second row 1000 wide with width 800 and four words takes 50 off
                // each. Auto-sizing is turned on only for text that TextMeshPro reports as
                // wrapping onto more than two lines.
                if (!isFindPosition)
                {  //축약
                    float perRemoveLength = (_nextLineWidth - width) / _ctrNextLine.tfWords.Count;
                    Debug.Log($"<color=red>  못 찾았음 워드 뱅크 아이템 생성  모자라는 길이 {_nextLineWidth - width} perRemoveLength {perRemoveLength}</color>");
                    float _nextLines = 0;
                    foreach (var tfWord in _ctrNextLine.tfWords)
                    {
                        var _rectWord = tfWord.GetComponent<RectTransform>();
                        _rectWord.sizeDelta = new Vector2(_rectWord.sizeDelta.x - perRemoveLength, _rectWord.sizeDelta.y);
                        Debug.Log($"<color=red>  tfWord.length {tfWord.GetComponent<RectTransform>().sizeDelta.x}  </color>");
                        _nextLines += (wordSpaceWidth + tfWord.GetComponent<RectTransform>().sizeDelta.x);
                        Debug.Log($"<color=green>__nextLineWidth {_nextLines}  </color>");
                        var _ctr = tfWord.GetComponent<WordBankItem>().textWord;
                        _ctr.enableAutoSizing = _ctr.textInfo.lineCount > 2;
                    }

                    // Each first-row word whose text runs past two lines is widened by the first
                    // row's full leftover width.
                    float _restLineWidth = width - _curLineWidth;
                    
                    foreach (var tfWord in _ctrCurLine.tfWords)
                    {
                        var _ctr = tfWord.GetComponent<WordBankItem>().textWord;
                        if (_ctr.textInfo.lineCount > 2)
                        {
                            var _rectWord = tfWord.GetComponent<RectTransform>();
                            _rectWord.sizeDelta = new Vector2(_rectWord.sizeDelta.x + _restLineWidth, _rectWord.sizeDelta.y);
                            Debug.Log($"<color=red> 3줄이면 남는 길이 추가한다 길이 {_restLineWidth} {_rectWord.sizeDelta.x}</color>");
                        }
                        _ctr.enableAutoSizing = _ctr.textInfo.lineCount > 2;
                    }
                }
            }

            if (_removeLineWidth > width)
            {
                float _addMoveLenth = 0f;
                List<float> _leftestWord = new List<float>();
                foreach (var tfWord in _ctrNextLine.tfWords)
                {
                    _leftestWord.Add(tfWord.GetComponent<RectTransform>().sizeDelta.x);
                }

                int _idxLeft = _leftestWord.IndexOf(_leftestWord.Min());
                var _tfLeftWord = _ctrNextLine.tfWords[_idxLeft];

                _addMoveLenth = (wordSpaceWidth + _tfLeftWord.GetComponent<RectTransform>().sizeDelta.x);
                _scaleRate += _addMoveLenth;
                _removeLineWidth -= _addMoveLenth;

                _ctrNextLine.tfWords.RemoveAt(_idxLeft);
                _ctrCurLine.tfWords.Insert(_ctrCurLine.tfWords.Count - 1, _tfLeftWord);
                _tfLeftWord.SetParent(_curLine);
                _tfLeftWord.SetAsLastSibling();
                yield return new WaitForEndOfFrame();
            }

            // The second row becomes visible only after the split step.
            _nextLine.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }
        
        // Hides every active item at once. Running tweens on its CanvasGroup are killed first so
        // an earlier DOFade cannot bring it back, and selection visuals are cleared.
        foreach (var box in words)
        {
            if (box.gameObject.activeSelf)
            {
                box.rectTf.GetComponent<CanvasGroup>().DOKill();
                box.rectTf.GetComponent<CanvasGroup>().alpha = 0f;
                box.UnSelectedItem();
            }
        }
        
        lines[1].GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.MinSize;
        // The rows become visible while their items are still transparent.
        rectTfLineContent.GetComponent<CanvasGroup>().alpha = 1f;
        yield return new WaitForEndOfFrame();
        // Reveals one item every 0.15 seconds with its hover effect and a sound; without the fade
        // flag the items stay transparent until HoverItems runs.
        if (_bIsFadeShow)
        {
            foreach (var box in words)
            {
                if (box.gameObject.activeSelf)
                {
                    box.rectTf.GetComponent<CanvasGroup>().alpha = 1f;
                    yield return new WaitForSeconds(0.15f);
                    box.HoverItem(_bIsFadeShow);
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);
                }
            }
        }

        // Input is unlocked only after all the waits above have finished.
        bIsLockInput = false;
    }

    /// <summary>
    /// Fades every active item in at the same time over 0.25 seconds and plays the sound once,
    /// instead of the staggered reveal.
    /// </summary>
    public void HoverItems()
    {
        AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);
        foreach (var item in words)
        {
            if (item.gameObject.activeSelf)
            {
                item.rectTf.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                item.HoverItem(false);
            }
        }
    }

    /// <summary>
    /// Copies wordLocale from each entry of localeList onto every stored entry whose word is equal.
    /// Stored entries without a match keep their value, and when localeList repeats a word its last
    /// entry wins.
    /// </summary>
    public void SetLocaleDataInDataWords(List<DiagramQuestionDao> localeList)
    {
        foreach (var locale in localeList)
        {
            Debug.Log("locale " + locale.wordLocale);

            foreach (var word in dataWords)
            {
                if (word.word.Equals(locale.word))
                {
                    word.wordLocale = locale.wordLocale;
                }
            }
        }
    }
}
