/*
 * Holds one ebook page's data and builds its tappable word overlay. ParsePageData turns server
 * overlay and vocabulary data into word boxes and sentences, and ParsePageDataTranslate fills the
 * translations. The CoMakeImageBox coroutine then sizes the parent to the page aspect ratio,
 * creates a filled Image per word, assigns words to sentences and text lines, and draws one
 * highlight rect per line. Tapping a word opens a shared action box from the viewer for playing
 * that word's audio span and adding or removing it from the vocabulary. RefleshWordBox and
 * CoRefleshWordBox reposition the existing images after a size change, and ClearData releases the
 * page's assets and overlay objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lorleria.Http;
using UnityEngine.UI;

namespace Lorleria
{
    /// <summary>
    /// Serializable so Unity can store and show the page's fields; the viewer reference is hidden
    /// from the Inspector but is used by every word click handler and by RefleshWordBox.
    /// </summary>
    [Serializable]
    public class EbookPageDataObject
    {

        [HideInInspector] public EbookViewerScript ebookViewerScript;

        /// <summary>
        /// Page number passed to the vocabulary add request and to the viewer's vocabulary list
        /// updates.
        /// </summary>
        public int pageIndex = 0;
        /// <summary>
        /// Sentences in page order; CoMakeImageBox hands out word boxes in this order, so an
        /// earlier sentence claims a box first when several could match it.
        /// </summary>
        public List<SentenceBoxData> sentenceList = new List<SentenceBoxData>();
        public Sprite pageSprite;

        public AudioClip pageAudioClip;

        public Texture2D tempTexture2D;
        /// <summary>
        /// Word boxes indexed by position: ParsePageData sets each wordNum to its list index, which
        /// the vocabulary callbacks rely on when they index this list by wordNum.
        /// </summary>
        public List<WordBoxData> wordBoxDatas;

        /// <summary>
        /// False while CoMakeImageBox is building the overlay and true once it finishes, so callers
        /// can poll it.
        /// </summary>
        public bool bLoadingCompleteImageBox = false;

        /// <summary>
        /// Source page size; only the ratio is used here, 1200 / 1440 = 0.833, to turn a display
        /// height into a display width.
        /// </summary>
        public float orignWidth = 1200;
        public float orignHeight = 1440;
        /// <summary>
        /// Smallest left and right gaps in pixels between any word box and the page edges, seeded
        /// at 20% of curWidth and lowered by each box in CoMakeImageBox and RefleshWordBox.
        /// </summary>
        public float leftPosX = 200;
        public float rightPosX = 200;
        /// <summary>
        /// Page display width in pixels, derived from the display height times the source aspect
        /// ratio.
        /// </summary>
        public float curWidth = 900;

        /// <summary>
        /// Releases the page's loaded texture, audio and sprite, destroys the overlay images and
        /// empties the word and sentence lists, leaving the page ready to be parsed again.
        /// </summary>
        public void ClearData()
        {
            // Every line highlight is hidden first by setting its fill to zero, before the
            // sentence list is emptied.
            for (int _i = 0; _i < sentenceList.Count; _i++)
            {
                foreach (RectData _rect in sentenceList[_i].rectList)
                {
                    if (_rect != null)
                    {
                        if (_rect.imgBox != null)
                        {
                            _rect.imgBox.fillAmount = 0;
                        }
                    }
                }
            }
            sentenceList.Clear();

            // Passing true lets DestroyImmediate remove objects that are assets as well as scene
            // objects.
            GameObject.DestroyImmediate(tempTexture2D, true);
            // A clip whose name contains "Empty" is kept rather than destroyed.
            if (pageAudioClip != null && !pageAudioClip.name.Contains("Empty"))
            {
                GameObject.DestroyImmediate(pageAudioClip, true);
            }
            GameObject.DestroyImmediate(pageSprite, true);
            if (wordBoxDatas != null)
            {
                foreach (WordBoxData _wordBox in wordBoxDatas)
                {
                    if (_wordBox.imgBox != null)
                    {
                        GameObject.DestroyImmediate(_wordBox.imgBox, true);
                    }
                }
                wordBoxDatas.Clear();
            }

            if (sentenceList != null)
            {
                foreach (SentenceBoxData _sentenceBox in sentenceList)
                {
                    foreach (RectData _rect in _sentenceBox.rectList)
                    {
                        if (_rect.imgBox != null)
                        {
                            GameObject.DestroyImmediate(_rect.imgBox, true);
                        }
                    }
                }
                sentenceList.Clear();
            }

            // The fields are nulled so they no longer point at destroyed objects.
            pageAudioClip = null;
            tempTexture2D = null;
            pageSprite = null;
        }

        /// <summary>
        /// Translation strings in the order the server sent them, one per item, refilled by
        /// ParsePageDataTranslate.
        /// </summary>
        public List<string> translateList = new List<string>();

        /// <summary>
        /// 웹서버에서 position데이터 가져와서 단어발음 플레이 처리
        /// </summary>
        /// <param name="_overlay"></param>
        /// <param name="_vocabulary"></param>
        public void ParsePageData(OverlayPageDao _overlay, VocabularyPageDao _vocabulary = null)
        {
            // Builds one WordBoxData per overlay word, with wordNum set to its index, then one
            // SentenceBoxData per overlay sentence; no Image objects are made here, so
            // CoMakeImageBox must run afterwards to draw them.
            List<WordBoxData> _tempWordBoxDatas = new List<WordBoxData>();
            if (wordBoxDatas == null)
                wordBoxDatas = new List<WordBoxData>();

            // Clearing the list does not destroy Image objects from an earlier CoMakeImageBox;
            // ClearData is what destroys those.
            wordBoxDatas.Clear();
            for (int _i = 0; _i < _overlay.wordList.Count; _i++)
            {
                OverlayWordDao _inWord = _overlay.wordList[_i];

                var _newWordBox = new WordBoxData();
                _newWordBox.startTime = _inWord.startTime;
                _newWordBox.endTime = _inWord.endTime;
                _newWordBox.rectX = _inWord.rect.left;
                _newWordBox.rectY = _inWord.rect.top;
                _newWordBox.rectWidth = _inWord.rect.width;
                _newWordBox.rectHeight = _inWord.rect.height;
                _newWordBox.word = _inWord.word;
                _newWordBox.wordNum = _i;

                // wordIdx links the box to a saved vocabulary entry: it takes the entry's idx only
                // when an entry has the same wordNum and exactly the same word text, otherwise -1.
                // Example: box 5 "apple" against entry wordNum 5, word "apple", idx 42 gives 42;
                // an entry word "Apple" gives -1 because Equals is case-sensitive.
                if (_vocabulary != null && _vocabulary.wordList.Count != 0)
                {
                    int _idxWordBoxWordNum = _newWordBox.wordNum;
                    int _idxBookWord = _vocabulary.wordList.FindIndex((w) => w.wordNum == _idxWordBoxWordNum);
                    if (_idxBookWord != -1)
                    {
                        //단어의 번호로 매칭되는 단어가 같은지 일단 체크한다음에 idx와 매칭처리
                        _newWordBox.wordIdx = _newWordBox.word.Equals(_vocabulary.wordList[_idxBookWord].word) ? _vocabulary.wordList[_idxBookWord].idx : -1;
                    }
                    else
                    {
                        _newWordBox.wordIdx = -1;
                    }
                }
                else
                {
                    _newWordBox.wordIdx = -1;
                }

                wordBoxDatas.Add(_newWordBox);
                _tempWordBoxDatas.Add(_newWordBox);
            }


            // Sentences keep only their trimmed text and space-split tokens here; their word
            // boxes, line rects and times are filled in by CoMakeImageBox.
            sentenceList.Clear();
            foreach (OverlaySentenceDao _inSentence in _overlay.sentenceList)
            {
                SentenceBoxData _newSentenceBox = new SentenceBoxData();
                _newSentenceBox.wordBoxDatas = new List<WordBoxData>();

                _newSentenceBox.sentence = _inSentence.sentence.Trim();
                _newSentenceBox.words = _inSentence.sentence.Trim().Split(" ");

                sentenceList.Add(_newSentenceBox);
            }

        }

        public void ParsePageDataTranslate(TranslatePageDao _translatePage)
        {
            // Each call replaces the whole translation list.
            translateList.Clear();
            foreach (TranslateItemDao _inTranslate in _translatePage.translateList)
            {
                translateList.Add(_inTranslate.translate);
            }
        }

        /// <summary>
        /// Coroutine that builds the overlay under tfParent from the lists ParsePageData filled;
        /// word boxes are drawn from one shared pool across all sentences, so each box ends up in
        /// at most one sentence.
        /// </summary>
        public IEnumerator CoMakeImageBox(Transform tfParent)
        {
            bLoadingCompleteImageBox = false;
            // Waits one frame before reading the parent's rect.
            yield return null;

            float _ratioPage = orignWidth / orignHeight;

            Debug.Log(string.Format("MakeImageBox before rect width {0}", tfParent.GetComponent<RectTransform>().rect.width));
            Debug.Log(string.Format("MakeImageBox before rect height {0}", tfParent.GetComponent<RectTransform>().rect.height));

            // For a tall page (ratio below 1), and for any page in portrait mode, width becomes
            // height × ratio, e.g. height 1080 gives width 900; only a wide page in landscape mode
            // keeps the width and sets height = width / ratio, e.g. 1600 at ratio 1.25 gives 1280.
            if (_ratioPage < 1)
            {
                if (AppManager.Instance.bIsPortraitMode)
                {
                    tfParent.GetComponent<RectTransform>().sizeDelta = new Vector2(tfParent.GetComponent<RectTransform>().rect.height * _ratioPage, tfParent.GetComponent<RectTransform>().rect.height);
                }
                else
                {
                    tfParent.GetComponent<RectTransform>().sizeDelta = new Vector2(tfParent.GetComponent<RectTransform>().rect.height * _ratioPage, tfParent.GetComponent<RectTransform>().rect.height);
                }
            }
            else
            {
                if (AppManager.Instance.bIsPortraitMode)
                {
                    tfParent.GetComponent<RectTransform>().sizeDelta = new Vector2(tfParent.GetComponent<RectTransform>().rect.height * _ratioPage, tfParent.GetComponent<RectTransform>().rect.height);
                }
                else
                {
                    tfParent.GetComponent<RectTransform>().sizeDelta = new Vector2(tfParent.GetComponent<RectTransform>().rect.width, tfParent.GetComponent<RectTransform>().rect.width / _ratioPage);
                }
            }

            Debug.Log(string.Format("tfParent name {0}", tfParent.name));
            Debug.Log(string.Format("MakeImageBox _curWidth {0}", tfParent.GetComponent<RectTransform>().rect.width));
            Debug.Log(string.Format("MakeImageBox _curHeight {0}", tfParent.GetComponent<RectTransform>().rect.height));

            // sizeDelta.y holds the height just assigned; times the source ratio it gives the page
            // width, e.g. 1080 × 1200 / 1440 = 900; in the landscape case the height is width /
            // ratio, so this yields the width itself.
            float _curWidth = tfParent.GetComponent<RectTransform>().sizeDelta.y;
            this.curWidth = _curWidth * orignWidth / (float)orignHeight;
            // Margins start at 20% of the width, 180 for a 900-wide page, and the loop below
            // lowers them to the tightest word box.
            leftPosX = curWidth * 0.2f;
            rightPosX = curWidth * 0.2f;

            // Working pool of word boxes not yet given to a sentence; entries are removed as
            // sentences claim them.
            List<WordBoxData> _tempWordBoxDatas = new List<WordBoxData>();

            //워드박스 그리기
            foreach (WordBoxData _wordBoxData in wordBoxDatas)
            {
                // Stores the current display size on each box so its pos and size properties turn
                // its page fractions into pixels.
                _wordBoxData.curWidth = this.curWidth;
                _wordBoxData.curHeight = tfParent.GetComponent<RectTransform>().rect.height;

                GameObject tempWordBox = new GameObject();
                tempWordBox.name = _wordBoxData.word;
                tempWordBox.transform.SetParent(tfParent);
                tempWordBox.transform.localPosition = Vector3.zero;

                tempWordBox.AddComponent<Image>();
                tempWordBox.GetComponent<Image>().sprite = Resources.Load<Sprite>("default-square");
                tempWordBox.GetComponent<Image>().type = Image.Type.Filled;
                // Near-square boxes (width/height below 1.1) with at most two characters fill
                // vertically, and all others fill horizontally. Example: a 40×38 box is 1.05, so
                // "it" fills vertically while "cat" fills horizontally.
                if ((float)_wordBoxData.width / (float)_wordBoxData.height < 1.1f)
                {
                    if (_wordBoxData.word.Length <= 2)
                    {
                        tempWordBox.GetComponent<Image>().fillMethod = Image.FillMethod.Vertical;
                    }
                    else
                    {
                        tempWordBox.GetComponent<Image>().fillMethod = Image.FillMethod.Horizontal;
                    }
                }
                else
                {
                    tempWordBox.GetComponent<Image>().fillMethod = Image.FillMethod.Horizontal;
                }
                // Fill starts at zero so the box stays invisible until a vocabulary link or save
                // sets it to 1.
                tempWordBox.GetComponent<Image>().fillAmount = 0;
                tempWordBox.GetComponent<Image>().color = new Color(255, 245, 0, 127.5f / 255f);

                // Anchor and pivot sit at the parent's top-left, so posX grows rightward and the
                // negative posY moves the box down.
                tempWordBox.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                tempWordBox.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                tempWordBox.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
                tempWordBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(_wordBoxData.posX, _wordBoxData.posY);
                tempWordBox.GetComponent<RectTransform>().sizeDelta = new Vector2(_wordBoxData.width, _wordBoxData.height);
                tempWordBox.transform.localScale = Vector3.one;
                _wordBoxData.imgBox = tempWordBox.GetComponent<Image>();

                // Tracks the tightest margins: the left margin is the box's posX, and the right
                // margin is curWidth minus the box's right edge. For example, a box at 120 with
                // width 300 on a 900-wide page leaves 480.
                if (leftPosX > _wordBoxData.posX)
                {
                    leftPosX = _wordBoxData.posX;
                }

                if (rightPosX > this.curWidth - (_wordBoxData.posX + _wordBoxData.width))
                {
                    rightPosX = (this.curWidth - (_wordBoxData.posX + _wordBoxData.width));
                }

                _tempWordBoxDatas.Add(_wordBoxData);
            }
            Debug.Log(string.Format("MakeImageBox _tempWordBoxDatas  total Count {0} ", _tempWordBoxDatas.Count));

            // Each sentence claims word boxes token by token, taking the first box still in the
            // pool that matches the token and passes the line test.
            foreach (SentenceBoxData sentenceBox in sentenceList)
            {
                sentenceBox.wordBoxDatas.Clear();
                List<List<WordBoxData>> lineWords = new List<List<WordBoxData>>();

                float _topY = 0;
                float _bottomY = 0;
                float _centerY = 0;
                string _firstWord = "";

                int _lineCheck = -1;
                for (int _i = 0; _i < sentenceBox.words.Length; _i++)
                {
                    _firstWord = sentenceBox.words[_i];
                    for (int _j = 0; _j < _tempWordBoxDatas.Count; _j++)
                    {
                        // A box matches when either its word or the token contains the other,
                        // ignoring case, so a token "cat." matches a box word "cat".
                        if (_tempWordBoxDatas[_j].word.ToLower().Contains(_firstWord.ToLower()) || _firstWord.ToLower().Contains(_tempWordBoxDatas[_j].word.ToLower()))
                        {
                            WordBoxData _tempWordBox = _tempWordBoxDatas[_j];

                            string thisWord = _tempWordBox.word;

                            int thisWordNum = _tempWordBox.wordNum;

                            GameObject objWordBox = _tempWordBox.imgBox.gameObject;
                            // A box is shown filled when it is linked to a saved vocabulary entry,
                            // so saved words appear highlighted once they are matched.
                            _tempWordBox.imgBox.fillAmount = _tempWordBox.wordIdx != -1 ? 1f : 0f;

                            Button btnWordBox = objWordBox.GetComponent<Button>();
                            // An existing Button is reused and earlier listeners are dropped, so
                            // repeated builds do not stack handlers.
                            if (btnWordBox == null)
                            {
                                btnWordBox = objWordBox.AddComponent<Button>();
                            }

                            btnWordBox.onClick.RemoveAllListeners();
                            // This click handler toggles the viewer's shared action box on this
                            // word; thisWord, thisWordNum and _tempWordBox are captured per box so
                            // each handler refers to its own word.
                            btnWordBox.onClick.AddListener(() =>
                            {
                                Debug.Log("wordbox.word " + thisWord);
                                // Words containing any digit get no action box.
                                bool bIsNumber = System.Text.RegularExpressions.Regex.IsMatch(thisWord, @"[0-9]");

                                Debug.Log(string.Format("btnWordBox wordbox.word {0} isNumber {1}", thisWord, bIsNumber));

                                if (bIsNumber)
                                {
                                    return;
                                }

                                // The saved state is read from the fill at click time, where fill
                                // 1 means saved.
                                bool bIsSavedWord = _tempWordBox.imgBox.fillAmount == 1;

                                // The action box is created once per viewer and is then moved
                                // between word boxes.
                                if (ebookViewerScript.goWordSaveSoundBox == null)
                                {
                                    ebookViewerScript.goWordSaveSoundBox = GameObject.Instantiate(ebookViewerScript.prefabWordSaveSoundBox);
                                    ebookViewerScript.goWordSaveSoundBox.transform.localScale = Vector3.one;
                                    ebookViewerScript.goWordSaveSoundBox.transform.localPosition = Vector3.zero;
                                }

                                GameObject goActionBox = ebookViewerScript.goWordSaveSoundBox;

                                // Clicking toggles the box. If it is hidden, it is parented under
                                // this word and shown. If it is already shown on any word, it is
                                // moved back under the viewer's parent and hidden, so clicking a
                                // second word while it is open only closes it.
                                bool _bIsActive = !goActionBox.activeSelf;
                                goActionBox.transform.SetParent(_bIsActive ? objWordBox.transform : ebookViewerScript.transform.parent);
                                goActionBox.transform.localScale = Vector3.one;
                                goActionBox.transform.localPosition = Vector3.zero;
                                // overrideSorting makes the box's own Canvas sort order apply
                                // instead of the parent's.
                                goActionBox.GetComponent<Canvas>().overrideSorting = true;
                                goActionBox.SetActive(_bIsActive);
                                if (_bIsActive)
                                {
                                    Debug.Log(string.Format("RefleshWordActionBox"));
                                    // The box is anchored to the word's bottom-right with a
                                    // top-right pivot, then shifted by half the word width and by
                                    // its own height. For example, a word 100 wide and 30 high
                                    // gives x = -50 + 43 = -7 and y = 30 + 77 - 9 = 98.
                                    goActionBox.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                                    goActionBox.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                                    goActionBox.GetComponent<RectTransform>().pivot = new Vector2(1, 1);
                                    goActionBox.GetComponent<RectTransform>().sizeDelta = new Vector2(160, 77);
                                    goActionBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(-_tempWordBox.width / 2 + 43, _tempWordBox.height + goActionBox.GetComponent<RectTransform>().rect.height - 9f);

                                    // Child 1 is the play button and its child 0 is the playing
                                    // indicator; the flag ignores further presses until the
                                    // PlaySoundText callback clears it.
                                    bool bIsWordSoundPlay = false;
                                    goActionBox.transform.GetChild(1).GetChild(0).gameObject.SetActive(bIsWordSoundPlay);
                                    goActionBox.transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
                                    goActionBox.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                                    {
                                        if (bIsWordSoundPlay)
                                        {
                                            return;
                                        }

                                        bIsWordSoundPlay = true;
                                        goActionBox.transform.GetChild(1).GetChild(0).gameObject.SetActive(bIsWordSoundPlay);

                                        float _startTime = _tempWordBox.startTime;
                                        float _endTime = _tempWordBox.endTime;

                                        // PlayAudioObject(false) and StopSoundText are called
                                        // first. PlaySoundText then gets the page clip, this
                                        // word's start and end times, and a callback that resets
                                        // the indicator.
                                        ebookViewerScript.PlayAudioObject(false);
                                        ebookViewerScript.StopSoundText();
                                        ebookViewerScript.PlaySoundText(pageAudioClip, _startTime, _endTime, () =>
                                        {
                                            bIsWordSoundPlay = false;
                                            goActionBox.transform.GetChild(1).GetChild(0).gameObject.SetActive(bIsWordSoundPlay);
                                        });
                                    });

                                    //Vocabulary 단어 추가, 제거
                                    bool bIsLockSave = false;
                                    // Child 2 is the save toggle, and its indicator shows the
                                    // saved state. bIsLockSave ignores presses while a request is
                                    // pending, and the lock is released only inside the request
                                    // callbacks.
                                    goActionBox.transform.GetChild(2).GetChild(0).gameObject.SetActive(bIsSavedWord);
                                    goActionBox.transform.GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
                                    goActionBox.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                                    {
                                        Debug.Log(string.Format("btnWordBox wordbox.word {0}", thisWord));

                                        if (bIsLockSave)
                                        {
                                            return;
                                        }
                                        bIsLockSave = true;

                                        bIsSavedWord = !bIsSavedWord;
                                        if (bIsSavedWord)
                                        {
                                            // The add request passes the page, sentence text, word
                                            // and wordNum. The response's wordNum indexes
                                            // wordBoxDatas, which works because wordNum equals the
                                            // list index, and its idx becomes the box's wordIdx.
                                            ebookViewerScript.RequestVocaAdd(pageIndex, sentenceBox.sentence, thisWord, thisWordNum, (res, responseDao) =>
                                            {
                                                bIsLockSave = false;
                                                wordBoxDatas[responseDao.bookWord.wordNum].wordIdx = responseDao.bookWord.idx;
                                                bIsSavedWord = true;
                                                _tempWordBox.imgBox.fillAmount = bIsSavedWord ? 1f : 0f;
                                                ebookViewerScript.AddVocabularyWord(pageIndex, new BookWordDao().CopyBookWordDao(responseDao.bookWord));
                                                goActionBox.transform.GetChild(2).GetChild(0).gameObject.SetActive(bIsSavedWord);
                                                AppManager.Instance.ShowToastEbook(LocalizeData.GetString("text_word_save"));
                                            });
                                        }
                                        else
                                        {
                                            // Remove uses the box's current wordIdx, which
                                            // includes an idx set by an earlier add.
                                            ebookViewerScript.RequestVocaRemove(wordBoxDatas[thisWordNum].wordIdx, () =>
                                            {
                                                bIsLockSave = false;

                                                bIsSavedWord = false;
                                                _tempWordBox.imgBox.fillAmount = bIsSavedWord ? 1f : 0f;
                                                ebookViewerScript.RemoveVocabularyWord(wordBoxDatas[thisWordNum].wordIdx);
                                                goActionBox.transform.GetChild(2).GetChild(0).gameObject.SetActive(bIsSavedWord);
                                                AppManager.Instance.ShowToastEbook(LocalizeData.GetString("text_word_remove"));
                                            });
                                        }
                                    });

                                    // Child 0 hides the box without moving it back under the
                                    // viewer.
                                    goActionBox.transform.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                                    goActionBox.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                                    {
                                        goActionBox.SetActive(false);
                                    });
                                }
                            });

                            if (lineWords.Count == 0)
                            {
                                _lineCheck++;
                                lineWords.Add(new List<WordBoxData>());
                                lineWords[_lineCheck].Add(_tempWordBox);

                                _topY = _tempWordBox.rectY;
                                _bottomY = _tempWordBox.rectY + _tempWordBox.rectHeight;



                                sentenceBox.wordBoxDatas.Add(_tempWordBox);
                                // Removing at _j and then breaking means each token claims at most
                                // one box, and each box joins only one sentence.
                                _tempWordBoxDatas.RemoveAt(_j);

                                Debug.Log(string.Format("MakeImageBox _tempWordBoxDatas Remove after total Count {0} _firstWord {1} _tempWordBox word {2}", _tempWordBoxDatas.Count, _firstWord, _tempWordBox.word));
                                break;
                            }
                            else
                            {
                                // Later matches join the current line when their vertical centre
                                // lies strictly inside the band. Example: for a band of 0.10–0.14,
                                // a box at rectY 0.105 with height 0.04 has centre 0.125 and
                                // joins.
                                _centerY = _tempWordBox.rectY + _tempWordBox.rectHeight / 2f;
                                if (_centerY > _topY && _centerY < _bottomY)
                                {
                                    lineWords[_lineCheck].Add(_tempWordBox);

                                    Debug.Log(string.Format("lineWords {0} _centerY {1} _topY {2} _bottomY {3}", _tempWordBox.word, _centerY, _topY, _bottomY));

                                    sentenceBox.wordBoxDatas.Add(_tempWordBox);
                                    _tempWordBoxDatas.RemoveAt(_j);


                                    Debug.Log(string.Format("MakeImageBox _tempWordBoxDatas Remove after total Count {0} _firstWord {1} _tempWordBox word {2}", _tempWordBoxDatas.Count, _firstWord, _tempWordBox.word));
                                    break;
                                }
                                else
                                {
                                    // Otherwise a new line starts when the band's bottom is above
                                    // rectY + 1.5 × rectHeight. Example: a box at rectY 0.16 with
                                    // height 0.04 gives 0.22 > 0.14, so a new band 0.16–0.20
                                    // opens. A box at rectY 0.02 gives 0.08 and fails, and the
                                    // search moves on to the next pool box for the same token.
                                    if (_bottomY < _tempWordBox.rectY + _tempWordBox.rectHeight * 1.5f)
                                    {
                                        _lineCheck++;
                                        lineWords.Add(new List<WordBoxData>());
                                        lineWords[_lineCheck].Add(_tempWordBox);

                                        _topY = _tempWordBox.rectY;
                                        _bottomY = _tempWordBox.rectY + _tempWordBox.rectHeight;

                                        Debug.Log(string.Format("lineWords AddLine {0} _topY {1} _bottomY {2}", _centerY, _topY, _bottomY));

                                        sentenceBox.wordBoxDatas.Add(_tempWordBox);
                                        _tempWordBoxDatas.RemoveAt(_j);

                                        Debug.Log(string.Format("MakeImageBox _tempWordBoxDatas Remove after total Count {0} _firstWord {1} _tempWordBox word {2}", _tempWordBoxDatas.Count, _firstWord, _tempWordBox.word));
                                        break;
                                    }
                                    else
                                    {
                                        Debug.Log(string.Format("Not Find lineWords {0} _centerY {1} _topY {2} _bottomY {3}", _tempWordBox.word, _centerY, _topY, _bottomY));
                                    }
                                }
                            }
                        }
                    }
                }

                // One highlight rect is built per line; if no box was matched, _lineCheck stays -1
                // and no rects are made.
                sentenceBox.rectList.Clear();
                for (int _lw = 0; _lw <= _lineCheck; _lw++)
                {
                    string _tempSentence = "";

                    // The horizontal extent runs from the first box's left edge to the last box's
                    // right edge, so boxes are expected in left-to-right order. The vertical
                    // extent is the minimum top and maximum bottom over all boxes on the line.
                    float _lineXfirst = lineWords[_lw][0].rectX;
                    float _lineXlast = lineWords[_lw][lineWords[_lw].Count - 1].rectX + lineWords[_lw][lineWords[_lw].Count - 1].rectWidth;
                    float _lineYfirst = lineWords[_lw][0].rectY;
                    float _lineYlast = lineWords[_lw][0].rectY + lineWords[_lw][0].rectHeight;

                    for (int _tmp = 0; _tmp < lineWords[_lw].Count; _tmp++)
                    {
                        if (_lineYfirst > lineWords[_lw][_tmp].rectY)
                        {
                            _lineYfirst = lineWords[_lw][_tmp].rectY;
                        }

                        if (_lineYlast < lineWords[_lw][_tmp].rectY + lineWords[_lw][_tmp].rectHeight)
                        {
                            _lineYlast = lineWords[_lw][_tmp].rectY + lineWords[_lw][_tmp].rectHeight;
                        }

                        _tempSentence += lineWords[_lw][_tmp].word + " ";
                    }

                    // RectData gets the source page size and the line's fractions; the later
                    // curWidth assignment sets it to the same page width the word boxes use.
                    RectData _newRect = new RectData(orignWidth, orignHeight);
                    _newRect.curWidth = tfParent.GetComponent<RectTransform>().rect.width;
                    _newRect.curHeight = tfParent.GetComponent<RectTransform>().rect.height;
                    _newRect.rectX = _lineXfirst;
                    _newRect.rectY = _lineYfirst;
                    _newRect.rectWidth = (_lineXlast) - _lineXfirst;
                    _newRect.rectHeight = _lineYlast - _lineYfirst;
                    _newRect.curWidth = this.curWidth;
                    _newRect.curHeight = tfParent.GetComponent<RectTransform>().rect.height;

                    GameObject tempWordBox = new GameObject();
                    tempWordBox.transform.SetParent(tfParent);
                    // Made the first sibling so the line highlight is drawn behind the word boxes.
                    tempWordBox.transform.SetAsFirstSibling();
                    tempWordBox.transform.localPosition = Vector3.zero;
                    tempWordBox.transform.localScale = Vector3.one;
                    tempWordBox.AddComponent<Image>();
                    tempWordBox.GetComponent<Image>().sprite = Resources.Load<Sprite>("default-square");
                    tempWordBox.GetComponent<Image>().type = Image.Type.Filled;
                    tempWordBox.GetComponent<Image>().fillMethod = Image.FillMethod.Horizontal;
                    tempWordBox.GetComponent<Image>().fillAmount = 0;
                    tempWordBox.GetComponent<Image>().color = new Color(Color.yellow.r, Color.yellow.g, Color.yellow.b, 0.6f);

                    tempWordBox.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                    tempWordBox.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                    tempWordBox.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
                    tempWordBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(_newRect.posX, _newRect.posY);
                    tempWordBox.GetComponent<RectTransform>().sizeDelta = new Vector2(_newRect.width, _newRect.height);
                    _newRect.imgBox = tempWordBox.GetComponent<Image>();
                    // Raycasts are off so the highlight never catches pointer events.
                    _newRect.imgBox.raycastTarget = false;

                    sentenceBox.rectList.Add(_newRect);
                }

                // Sentence timing runs from the first matched word's start to the last matched
                // word's end; e.g. words at 1.2–1.5 and 3.0–3.4 give 1.2–3.4. With no matches, the
                // times keep their earlier values.
                if (sentenceBox.wordBoxDatas.Count != 0)
                {
                    sentenceBox.startTime = sentenceBox.wordBoxDatas[0].startTime;
                    sentenceBox.endTime = sentenceBox.wordBoxDatas[sentenceBox.wordBoxDatas.Count - 1].endTime;
                }
            }

            bLoadingCompleteImageBox = true;
        }

        /// <summary>
        /// Repositions the existing word and line images for a new display height without
        /// recreating them. It recomputes curWidth, pushes it into each box and rect so their pixel
        /// properties change, recomputes the margins, then asks the viewer to refresh the action
        /// box after 0.1 s. Example: height 1200 gives curWidth 1000.
        /// </summary>
        public void RefleshWordBox(float _curHeight)
        {
            Debug.Log(string.Format("RefleshWordBox _curHeight {0}", _curHeight));
            this.curWidth = _curHeight * orignWidth / (float)orignHeight;
            leftPosX = curWidth * 0.2f;
            rightPosX = curWidth * 0.2f;

            // Returns before touching sentence rects, though curWidth and the margins have already
            // been reset.
            if (wordBoxDatas == null)
            {
                return;
            }
            //오버레이 박스가 없는 페이지는 넘어간다.
            if (wordBoxDatas.Count == 0)
            {
                return;
            }

            Debug.Log(string.Format("RefleshWordBox wordBoxDatas.Count {0}", wordBoxDatas.Count));
            //워드박스 그리기
            foreach (WordBoxData _wordBoxData in wordBoxDatas)
            {
                _wordBoxData.curHeight = _curHeight;
                _wordBoxData.curWidth = this.curWidth;
                if (_wordBoxData.imgBox != null)
                {
                    _wordBoxData.imgBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(_wordBoxData.posX, _wordBoxData.posY);
                    _wordBoxData.imgBox.GetComponent<RectTransform>().sizeDelta = new Vector2(_wordBoxData.width, _wordBoxData.height);
                    _wordBoxData.imgBox.transform.localScale = Vector3.one;
                    // The first child of a word box, which can be the action box reparented there,
                    // is placed just below the box at 20% of its height.
                    if (_wordBoxData.imgBox.transform.childCount != 0)
                    {
                        _wordBoxData.imgBox.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -_wordBoxData.height);
                        _wordBoxData.imgBox.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(_wordBoxData.width, _wordBoxData.height * 0.2f);
                    }

                    if (leftPosX > _wordBoxData.posX)
                    {
                        leftPosX = _wordBoxData.posX;
                    }

                    if (rightPosX > this.curWidth - (_wordBoxData.posX + _wordBoxData.width))
                    {
                        rightPosX = (this.curWidth - (_wordBoxData.posX + _wordBoxData.width));
                    }
                }
            }

            foreach (SentenceBoxData sentenceBox in sentenceList)
            {
                foreach (RectData _rectData in sentenceBox.rectList)
                {
                    _rectData.curHeight = _curHeight;
                    _rectData.curWidth = this.curWidth;
                    if (_rectData.imgBox != null)
                    {
                        _rectData.imgBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(_rectData.posX, _rectData.posY);
                        _rectData.imgBox.GetComponent<RectTransform>().sizeDelta = new Vector2(_rectData.width, _rectData.height);
                        _rectData.imgBox.transform.localScale = Vector3.one;
                    }
                }
            }


            Debug.Log(string.Format("RefleshWordBox leftPosX {0}", leftPosX));
            Debug.Log(string.Format("RefleshWordBox rightPosX {0}", rightPosX));

            ebookViewerScript.RefleshWordActionBoxWithDelay(0.1f);

        }

        /// <summary>
        /// Same repositioning as RefleshWordBox but one frame later. It does not update
        /// this.curWidth, the margins or the action box, and computes each width directly from the
        /// height.
        /// </summary>
        public IEnumerator CoRefleshWordBox(float _curHeight)
        {
            Debug.Log(string.Format("CoRefleshWordBox _curHeight {0}", _curHeight));
            yield return null;

            // Only null is checked; an empty list simply runs no iterations.
            if (wordBoxDatas == null)
            {
                yield break;
            }

            //워드박스 그리기
            foreach (WordBoxData _wordBoxData in wordBoxDatas)
            {
                _wordBoxData.curHeight = _curHeight;
                _wordBoxData.curWidth = (_curHeight * orignWidth / (float)orignHeight);
                if (_wordBoxData.imgBox != null)
                {
                    _wordBoxData.imgBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(_wordBoxData.posX, _wordBoxData.posY);
                    _wordBoxData.imgBox.GetComponent<RectTransform>().sizeDelta = new Vector2(_wordBoxData.width, _wordBoxData.height);
                    _wordBoxData.imgBox.transform.localScale = Vector3.one;
                }
            }

            foreach (SentenceBoxData sentenceBox in sentenceList)
            {
                foreach (RectData _rectData in sentenceBox.rectList)
                {
                    _rectData.curHeight = _curHeight;
                    _rectData.curWidth = (_curHeight * orignWidth / (float)orignHeight);
                    if (_rectData.imgBox != null)
                    {
                        _rectData.imgBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(_rectData.posX, _rectData.posY);
                        _rectData.imgBox.GetComponent<RectTransform>().sizeDelta = new Vector2(_rectData.width, _rectData.height);
                        _rectData.imgBox.transform.localScale = Vector3.one;
                    }
                }
            }
        }
    }
}
