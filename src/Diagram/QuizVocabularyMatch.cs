/*
 * Runs a vocabulary matching quiz in which the learner pairs words from a word bank with item text
 * boxes, choosing either the word first or the box first. LoadQuiz fills the item boxes and the
 * word bank from one of two data shapes. The handler installed by ConnectedWordBank and the button
 * listeners added in Awake send every pairing through InputWordData. Its callback either reports a
 * correct match to the server or sends the word back after a delay. The bIsLockInput flag is
 * shared by these handlers, the coroutines and the word bank, and it blocks input while sounds,
 * animations or requests run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using DG.Tweening;
using Lorleria;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram
{
    public class QuizVocabularyMatch : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textDirection;
        public WordBank wordBank;
        [SerializeField] private DiagramTextBox selectedTextBox;
        [SerializeField] private CanvasGroup _canvasGroup;
        public Action onCorrectQuiz = null;
        /// <summary>
        /// Pool of item slots. LoadQuiz fills it from index 0, so it must hold at least as many
        /// entries as there are questions, or items[i] throws. The list index is also the index
        /// that Awake binds to each button.
        /// </summary>
        public List<QuizVocabularyItem> items = new List<QuizVocabularyItem>();
        /// <summary>
        /// The data items that are not in the answer list, shuffled. Each one becomes a box to
        /// fill.
        /// </summary>
        [SerializeField] private List<Lorleria.Http.QuizItemListDao> quizDataQuestionList = new List<Lorleria.Http.QuizItemListDao>();
        /// <summary>
        /// Every data item in its original order. It is used to build the word bank, so answer-list
        /// words also appear in the bank.
        /// </summary>
        [SerializeField] private List<Lorleria.Http.QuizItemListDao> quizDataItemList = new List<Lorleria.Http.QuizItemListDao>();

        /// <summary>
        /// Question index from the server data, sent as questionIndex with each answer.
        /// </summary>
        public int itemIdx = 0;
        public int wrongCnt = 0;
        /// <summary>
        /// Number of boxes shown on the first page. When exactly this many boxes are correct and
        /// the quiz is not finished, the next-page button appears.
        /// </summary>
        public int nextItemCnt = 0;
        /// <summary>
        /// Number of boxes to fill across all pages. Once this many boxes are correct, the quiz
        /// ends.
        /// </summary>
        public int totalItemCnt = 0;
        /// <summary>
        /// Start of the interval reported as studySec. It is reset after each successful answer
        /// request, so each report covers only the time since the previous one.
        /// </summary>
        DateTime _startTime;
        DateTime _endTime;

        /// <summary>
        /// When true, box clicks and word-bank clicks return at once. The value is copied to
        /// wordBank.bIsLockInput when a pairing starts and when it is undone.
        /// </summary>
        [SerializeField] private bool bIsLockInput;
        [HideInInspector] public Button btnNextSubDiagram;

        /// <summary>
        /// Set only by the QuizQuestionDao overload of LoadQuiz. When it is not empty,
        /// CoHoverAllItems plays it before the hover sequence.
        /// </summary>
        private string _directionAudioPath = "";

        private void Awake()
        {
            // The copy in _idxBtn gives each listener its own index. Capturing i would give every
            // listener the value i has when the loop ends. linkVocaItem lets the word-first path
            // find the item that owns the selected box.
            for (var i = 0; i < items.Count; i++)
            {
                var _idxBtn = i;
                items[i].textBox.linkVocaItem = items[i];
                items[i].textBox.GetComponent<Button>().onClick.AddListener(() =>
                {
                    ClickTextBoxItem(_idxBtn);
                });
            }
        }

        /// <summary>
        /// Installs the handler for word-first selection. This must be called, or clicking a bank
        /// word does nothing here.
        /// </summary>
        public void ConnectedWordBank()
        {
            Debug.Log("QuizVocabulary ConnetedWordBank");            
            wordBank.onClickWordItem = () =>
            {
                if (bIsLockInput == true)
                    return;
                // The lock is set before the check. In the pairing branch it stays set until
                // CoReturnWordData or the sound callback in RequestBookQuizAnswer clears it.
                bIsLockInput = true;
                if (selectedTextBox != null && wordBank.selectedWordItem != null)
                {
                    Lorleria.AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_in", 0.5f);
                    wordBank.bIsLockInput = bIsLockInput;
                    StopHovering();
                    // Dims every bank word except the chosen one, so only the word being placed
                    // stays highlighted.
                    foreach (var word in wordBank.words)
                    {
                        if (wordBank.selectedWordItem != word)
                        {
                            word.UnSelectedItem();
                        }
                    }

                    wordBank.selectedWordItem.SelectedItem(true);

                    selectedTextBox.InputWordData(wordBank.selectedWordItem, () =>
                    {
                        selectedTextBox.SetCorrectBox();

                        if (selectedTextBox.bIsCorrectWord)
                        {
                            RequestBookQuizAnswer(selectedTextBox.linkVocaItem);
                        }
                        else
                        {
                            // The wrong count is kept per item and is sent as wrongCount once that
                            // item is finally answered correctly.
                            if (selectedTextBox.linkVocaItem != null)
                                selectedTextBox.linkVocaItem.wrongCnt++;
                            ReturnWordData();
                        }
                    }, _maxNumWordCharacter: 37);
                }
                else
                {
                    Lorleria.AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select", 0.5f);
                    // No box is selected yet, so input is freed again. If a word is chosen, the
                    // unfilled boxes are hovered to invite a box click.
                    bIsLockInput = false;
                    if (wordBank.selectedWordItem == null) return;
                    HoverTextBoxes();
                }
            };
        }

        /// <summary>
        /// Guards against a second return while one is still pending. CoReturnWordData clears it at
        /// its end.
        /// </summary>
        bool bIsReturnWord = false;

        /// <summary>
        /// The wrong sound plays on every call, including calls ignored because a return is already
        /// pending. The coroutine is started by name so that StopCoroutine with the same string can
        /// stop it.
        /// </summary>
        void ReturnWordData()
        {
            Lorleria.AppManager.Instance.PlayEffectNoOneShot("sound_studycommon_sfx_wrong", 0.5f);
            Debug.Log($"ReturnWordData bIsReturnWord {bIsReturnWord} bIsLockInput {bIsLockInput}");
            if (bIsReturnWord == true) return;
            bIsReturnWord = true;
            StopCoroutine("CoReturnWordData");
            StartCoroutine("CoReturnWordData");
        }

        /// <summary>
        /// The 0.5 s wait keeps the wrong word visible before the bank selection is cleared, the
        /// word is taken back from the box and both locks are released.
        /// </summary>
        IEnumerator CoReturnWordData()
        {
            yield return new WaitForSeconds(0.5f);
            wordBank.UnSelectedWordItem();
            selectedTextBox.ReturnWordData();
            selectedTextBox = null;
            bIsLockInput = false;
            bIsReturnWord = false;
            wordBank.bIsLockInput = bIsLockInput;
            Debug.Log($"Exit ReturnWordData {bIsReturnWord}");
        }

        /// <summary>
        /// Items whose idx appears in answerList get no box. For example, itemList idx 1 to 5 with
        /// answerList idx 2 gives four shuffled boxes for 1, 3, 4 and 5, and a bank of all five
        /// words.
        /// </summary>
        public void LoadQuiz(Lorleria.Http.QuizQuestionDao _quizData)
        {
            bIsLockInput = true;
            _startTime = DateTime.Now;
            wrongCnt = 0;

            // The panel starts hidden. CoHoverAllItems is what sets the alpha back to 1.
            _canvasGroup.alpha = 0;

            selectedTextBox = null;
            wordBank.selectedWordItem = null;
            if (!string.IsNullOrEmpty(_quizData.direction))
            {
                textDirection.text = _quizData.direction;
            }
            else
            {
                textDirection.text = "";
            }
            
            _directionAudioPath = _quizData.directionAudio;

            itemIdx = _quizData.idx;
            bIsLockInput = false;

            // Every slot is reset and hidden first, so slots left over from a larger earlier quiz
            // do not stay visible.
            foreach (var item in items)
            {
                item.textBox.bIsCorrectWord = false;
                item.gameObject.SetActive(false);
            }
            quizDataItemList.Clear();
            quizDataQuestionList.Clear();
            for (int i = 0; i < _quizData.itemList.Count; i++)
            {
                var _data = _quizData.itemList[i];
                quizDataItemList.Add(_data);
                var _bIsAnswer = false;
                foreach (var biz in _quizData.answerList)
                {
                    if (biz.idx == _data.idx)
                    {
                        _bIsAnswer = true;
                        break;
                    }
                }
                if (_bIsAnswer == false)
                {
                    quizDataQuestionList.Add(_data);
                }
            }

            quizDataQuestionList.Shuffle();
            for (int i = 0; i < quizDataQuestionList.Count; i++)
            {
                var _item = items[i];
                _item.gameObject.SetActive(true);
                _item.itemIdx = quizDataQuestionList[i].idx;
                _item.SetData(quizDataQuestionList[i].word, quizDataQuestionList[i].meaning, quizDataQuestionList[i].image,
                    quizDataQuestionList[i].audio, i);
            }

            List<Lorleria.Http.DiagramQuestionDao> _words = new List<Lorleria.Http.DiagramQuestionDao>();
            _words.Clear();
            for (int i = 0; i < quizDataItemList.Count; i++)
            {
                var _data = new Lorleria.Http.DiagramQuestionDao();
                // Bank text ids here are the index in the full item list, written as a string. The
                // other overload uses the box's own id instead.
                _data.textId = i.ToString();
                _data.word = quizDataItemList[i].word;
                _words.Add(_data);
            }

            totalItemCnt = quizDataQuestionList.Count;
            // Splits the boxes into two pages. With 6 boxes, the first 3 are shown and nextItemCnt
            // is 3. With 5, the first 3 are shown. With 4, the first 2 are shown. Any other count
            // shows every box on one page, and nextItemCnt equals the total. The hidden boxes
            // appear when the next-page button is pressed.
            if (totalItemCnt == 6)
            {
                nextItemCnt = 3;
                items[3].gameObject.SetActive(false);
                items[4].gameObject.SetActive(false);
                items[5].gameObject.SetActive(false);
            }else if (totalItemCnt == 5)
            {
                nextItemCnt = 3;
                items[3].gameObject.SetActive(false);
                items[4].gameObject.SetActive(false);
            }
            else if (totalItemCnt == 4)
            {
                nextItemCnt = 2;
                items[2].gameObject.SetActive(false);
                items[3].gameObject.SetActive(false);
            }
            else
            {
                nextItemCnt = totalItemCnt;
            }

            _words.Shuffle();

            wordBank.gameObject.SetActive(true);
            wordBank.SetWordData(_words);
        }



        /// <summary>
        /// Every quiz object becomes a box at the same index, with no paging and no audio.
        /// CoHoverAllItems then reveals the panel and holds the lock until its sequence ends.
        /// </summary>
        public void LoadQuiz(QuizServerData _quizData)
        {
            bIsLockInput = false;
            wrongCnt = 0;

            _canvasGroup.alpha = 0;

            selectedTextBox = null;
            wordBank.selectedWordItem = null;
            if (!string.IsNullOrEmpty(_quizData.direction))
            {
                textDirection.text = _quizData.direction;
            }
            else
            {
                textDirection.text = "";
            }


            var _tmpWords = new List<Lorleria.Http.DiagramQuestionDao>();
            totalItemCnt = _quizData.quizObjects.Count;
            nextItemCnt = totalItemCnt;

            for (var i = 0; i < _quizData.quizObjects.Count; i++)
            {
                var _item = items[i];
                _item.itemIdx = i;
                _item.SetData(_quizData.quizObjects[i].word, _quizData.quizObjects[i].meaning,
                    _quizData.quizObjects[i].urlImage, null, i);

                var _tmpWord = new Lorleria.Http.DiagramQuestionDao();
                // The id and correctWord are read from the box after SetData, so the bank word
                // matches whatever SetData stored. Moving these lines above SetData would break
                // that match.
                _tmpWord.textId = _item.textBox.id;
                _tmpWord.word = _item.textBox.correctWord;
                _tmpWords.Add(_tmpWord);
            }

            _tmpWords.Shuffle();

            wordBank.gameObject.SetActive(true);
            wordBank.SetWordData(_tmpWords);

            StartCoroutine(CoHoverAllItems());
        }

        /// <summary>
        /// Runs after a correct pairing. The sound and the page logic start only after the server
        /// reports success.
        /// </summary>
        void RequestBookQuizAnswer(QuizVocabularyItem _item)
        {
            // 정답임
            if (_item.objCorrectBg != null)
                _item.objCorrectBg.SetActive(true);

            RequestBookQuizAnswer_VocaType(_item, () =>
            {
                Lorleria.AppManager.Instance.StopEffectNoOneShot();
                Lorleria.AppManager.Instance.StopSound();

                // Once the item's audio finishes, every slot in items is counted, including
                // inactive ones. That count decides whether the quiz ends, the next-page button
                // shows, or the bank is reshuffled.
                Lorleria.AppManager.Instance.PlaySound(_item.audioPath, () =>
                {
                    if (_item.objCorrectBg != null)
                        _item.objCorrectBg.SetActive(false);

                    selectedTextBox = null;
                    var _bIsCorrect = true;
                    var _cntCorrectWord = 0;
                    foreach (var biz in items)
                    {
                        if (biz.textBox.bIsCorrectWord == false)
                        {
                            _bIsCorrect = false;
                        }
                        else
                        {
                            _cntCorrectWord++;
                        }
                    }

                    if (_bIsCorrect)
                    {
                        wordBank.gameObject.SetActive(false);
                        if (onCorrectQuiz != null)
                        {
                            onCorrectQuiz();
                        }
                    }
                    else
                    {
                        Debug.Log($"_cntCorrectWord  {_cntCorrectWord} nextItemCnt  {nextItemCnt}");
                        // This covers a pool larger than the total, where unused slots are never
                        // correct. For example, with total 6 and nextItemCnt 3: the third correct
                        // box shows the next-page button, the fourth and fifth reshuffle the bank,
                        // and the sixth ends the quiz.
                        if (_cntCorrectWord >= totalItemCnt)
                        {
                            wordBank.gameObject.SetActive(false);
                            if (onCorrectQuiz != null)
                            {
                                onCorrectQuiz();
                            }
                        }
                        else if (_cntCorrectWord == nextItemCnt)
                        {
                            wordBank.UnSelectedWordItem();
                            btnNextSubDiagram.gameObject.SetActive(true);
                            Lorleria.AppManager.Instance.PlayEffect("sound_studycommon_sfx_next", 0.5f);
                            // The button pops to 1.5 times its size over 0.1 s, then settles back
                            // to 1 with an OutBack ease over 0.25 s.
                            btnNextSubDiagram.transform.DOScale(Vector3.one * 1.5f, 0.1f)
                                .SetEase(Ease.InOutSine)
                                .OnComplete(() =>
                                {
                                    btnNextSubDiagram.transform.DOScale(Vector3.one, 0.25f)
                                        .SetEase(Ease.OutBack)
                                        .OnComplete(() => { });
                                });

                            // Old listeners are cleared first, so reaching this branch again does
                            // not stack handlers.
                            btnNextSubDiagram.GetComponent<Button>().onClick.RemoveAllListeners();
                            btnNextSubDiagram.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                Lorleria.AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                                // Hides the first-page slots and shows the rest. For example, with
                                // total 5 and nextItemCnt 3, slots 0 to 2 are hidden, and slots 3
                                // and 4 are activated and show their images.
                                for (int i = 0; i < totalItemCnt; i++)
                                {
                                    if (i < nextItemCnt)
                                    {
                                        if (items[i].gameObject.activeSelf)
                                            items[i].gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        if (!items[i].gameObject.activeSelf)
                                        {
                                            items[i].gameObject.SetActive(true);
                                            items[i].ShowImage();                                        
                                        }
                                    }
                                }

                                wordBank.ShuffleItems(false);
                                if (wordBank.selectedWordItem != null)
                                {
                                    wordBank.selectedWordItem.SetActiveItem(true);
                                    wordBank.UnSelectedWordItem();
                                }
                                if (onCorrectQuiz != null)
                                {
                                    onCorrectQuiz();
                                }

                                btnNextSubDiagram.gameObject.SetActive(false);
                                // CoNextQuizPage waits for the word bank to unlock before running
                                // the hover sequence for the new page.
                                StartCoroutine(CoNextQuizPage());
                            });
                        }
                        else
                        {
                            btnNextSubDiagram.gameObject.SetActive(false);
                            wordBank.ShuffleItems(true);
                            if (wordBank.selectedWordItem != null)
                                wordBank.selectedWordItem.SetActiveItem(true);
                            wordBank.UnSelectedWordItem();
                            if (onCorrectQuiz != null)
                            {
                                onCorrectQuiz();
                            }
                        }

                    }

                    // Input is released only after the item's audio has finished.
                    bIsLockInput = false;
                }, (float soundLength) => { selectedTextBox.SoundBox(soundLength); });
            });
        }

        /// <summary>
        /// Box-first selection. A box that is already correct only replays its audio. For any other
        /// box, the active state is toggled, and it becomes the selected box only if it ends up
        /// active.
        /// </summary>
        public void ClickTextBoxItem(int _idxBtn)
        {
            if (bIsLockInput)
                return;
            
            bIsLockInput = true;
            StopHovering();
            Debug.Log($"ClickTextBoxItem  {_idxBtn}");
            var _item = items[_idxBtn];
            var _diagramTextBox = _item.textBox;

            if (_diagramTextBox.bIsCorrectWord)
            {
                // 정답박스 클릭 시
                if (_item.objCorrectBg != null)
                    _item.objCorrectBg.SetActive(true);

                Lorleria.AppManager.Instance.StopSound();
                Lorleria.AppManager.Instance.PlaySound(_item.audioPath, () =>
                {
                    if (_item.objCorrectBg != null)
                        _item.objCorrectBg.SetActive(false);
                }, (float soundLength) =>
                {
                    _diagramTextBox.SoundBox(soundLength);
                    // The lock is cleared when the sound length is reported, not when the sound
                    // ends, so the next click can arrive during playback.
                    bIsLockInput = false;
                });
            }
            else
            {
                _diagramTextBox.SetActiveBox(!_diagramTextBox.bIsActive);
                // Clicking the active box again deactivates it and clears the selection.
                selectedTextBox = _diagramTextBox.bIsActive ? _diagramTextBox : null;

                // This follows the same pairing as the word-bank handler, but it uses the clicked
                // item directly instead of linkVocaItem.
                if (selectedTextBox != null && wordBank.selectedWordItem != null)
                {
                    Lorleria.AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_in", 0.5f);
                    wordBank.bIsLockInput = bIsLockInput;
                    if (wordBank.selectedWordItem != null)
                    {
                        wordBank.selectedWordItem.SelectedItem(true);
                    }

                    foreach (var word in wordBank.words)
                    {
                        if (wordBank.selectedWordItem != word)
                        {
                            word.UnSelectedItem();
                        }
                    }

                    selectedTextBox.InputWordData(wordBank.selectedWordItem, () =>
                    {
                        selectedTextBox.SetCorrectBox();

                        if (selectedTextBox.bIsCorrectWord)
                        {
                            RequestBookQuizAnswer(_item);
                        }
                        else
                        {
                            _item.wrongCnt++;
                            ReturnWordData();
                        }
                    }, _maxNumWordCharacter: 37);
                }
                else
                {
                    Lorleria.AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select", 0.5f);
                    if (_diagramTextBox.bIsActive)
                    {
                        // Keeps a single active unfilled box. Boxes that are already correct are
                        // left as they are.
                        foreach (var item in items)
                        {
                            if (item.textBox != _diagramTextBox)
                            {
                                if(item.textBox.bIsCorrectWord == false)
                                    item.textBox.SetActiveBox(false);
                            }
                        }

                        wordBank.HoverItems();
                    }
                    bIsLockInput = false;
                }
            }
        }

        /// <summary>
        /// Polls each frame until the word bank is unlocked. It then hovers each visible unfilled
        /// box and each visible bank word in turn, 0.2 s apart, fading each word in.
        /// </summary>
        IEnumerator CoNextQuizPage()
        {
            while (wordBank.bIsLockInput == true)
            {
                yield return null;
            }
            foreach (var item in items)
            {
                if (item.gameObject.activeSelf)
                {
                    if (item.textBox.bIsCorrectWord == false)
                    {
                        item.textBox.HoverBox(false);
                        Lorleria.AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select",0.5f);
                        yield return new WaitForSeconds(0.2f);
                    }
                }
            }

            foreach (var item in wordBank.words)
            {
                if (item.gameObject.activeSelf == true)
                {
                    item.rectTf.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                    item.HoverItem(true);
                    Lorleria.AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select",0.5f);
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }

        /// <summary>
        /// Holds the lock for the whole intro. It waits until each visible bank word has finished
        /// loading and hides it, fades the bank in, shows the panel and plays the direction audio
        /// to its end. It then hovers boxes and words as CoNextQuizPage does.
        /// </summary>
        public IEnumerator CoHoverAllItems()
        {
            bIsLockInput = true;
            wordBank.canvasGroup.alpha = 0;
            foreach (var item in wordBank.words)
            {
                if (item.gameObject.activeSelf == true)
                {
                    while (item.bIsLoadingComplete == false)
                        yield return new WaitForEndOfFrame();
                    item.rectTf.GetComponent<CanvasGroup>().DOKill();
                    item.rectTf.GetComponent<CanvasGroup>().alpha = 0;
                }   
            }

            wordBank.canvasGroup.DOFade(1, 0.2f);
            _canvasGroup.alpha = 1;
            yield return new WaitForSeconds(0.2f);
            
            if (string.IsNullOrEmpty(_directionAudioPath) == false)
            {
                var _soundEnd = false;
                Lorleria.AppManager.Instance.PlaySound(_directionAudioPath, () => { _soundEnd = true; }, null);
                while (_soundEnd == false)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            
            foreach (var item in items)
            {
                if (item.gameObject.activeSelf)
                {
                    if (item.textBox.bIsCorrectWord == false)
                    {
                        item.textBox.HoverBox(false);
                        Lorleria.AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select",0.5f);
                        yield return new WaitForSeconds(0.2f);
                    }
                }
            }

            foreach (var item in wordBank.words)
            {
                if (item.gameObject.activeSelf == true)
                {
                    item.rectTf.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                    item.HoverItem(true);
                    Lorleria.AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select",0.5f);
                    yield return new WaitForSeconds(0.2f);
                }
            }

            // The lock is released one fixed update after the last hover starts.
            yield return new WaitForFixedUpdate();
            bIsLockInput = false;
        }

        /// <summary>
        /// StopAllCoroutines ends every coroutine on this component, including the intro, page and
        /// return coroutines. Callers set bIsLockInput before calling this.
        /// </summary>
        public void StopHovering()
        {
            StopAllCoroutines();
            foreach (var item in items)
            {
                if (item.gameObject.activeSelf)
                {
                    item.textBox.StopHoverBox();
                }
            }

            foreach (var item in wordBank.words)
            {
                if (item.gameObject.activeSelf == true)
                {
                    item.StopHoverItem();
                }
            }
        }

        public void HoverTextBoxes()
        {
            Lorleria.AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select",0.5f);
            foreach (var item in items)
            {
                if (item.gameObject.activeSelf)
                {
                    if (item.textBox.bIsCorrectWord == false)
                        item.textBox.HoverBox(false);
                }
            }
        }

        /// <summary>
        /// Builds the answer report: the access key from the login response, the selected book's
        /// quizIndex, this question's index, the item's index, its wrong count and its correct
        /// word. studySec is whole seconds since _startTime; for example, 12.8 s is sent as 12.
        /// </summary>
        void RequestBookQuizAnswer_VocaType(QuizVocabularyItem _item, Lorleria.CallbackEmptyParam _callback = null)
        {
            var _postData = new Lorleria.Http.RequestDao();
            _postData.accessKey = Lorleria.Http.RequestManager.Instance.responseLoginDao.account.accessKey;
            _postData.quiz = new Lorleria.Http.RequestBookQuizDao();
            _postData.quiz.quizIndex = Lorleria.AppManager.Instance.selectedBookItemDao.quiz.quizIndex;
            _postData.quiz.questionIndex = itemIdx;
            _postData.quiz.itemIndex = _item.itemIdx;
            _postData.quiz.wrongCount = _item.wrongCnt;
            _postData.quiz.value = _item.textBox.correctWord;
            _endTime = DateTime.Now;
            var _timeSpan = _endTime - _startTime;
            _postData.quiz.studySec = (int)_timeSpan.TotalSeconds;

            Debug.Log("RequestBookQuizAnswer value  : " + _postData.quiz.value);
            Debug.Log("RequestBookQuizAnswer wrongCount  : " + _postData.quiz.wrongCount);

            Lorleria.Http.RequestManager.Instance.doPost(Constants.urlBookStemQuizAnswer, _postData,
                (HTTPResponse res, Lorleria.Http.ResponseDao responseDao) =>
                {
                    Lorleria.Http.ResultDao _resultDao = responseDao.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + _resultDao.message);
                    Debug.Log("<color=green>result resultCode</color> : " + _resultDao.resultCode);
                    // The callback and the timer reset happen only on success. The error handler
                    // does nothing.
                    if (Lorleria.Http.ResultDao.IsSucess(_resultDao))
                    {
                        if (_callback != null)
                        {
                            _callback();
                        }
                        _startTime = DateTime.Now;
                    }
                },
                (HTTPRequest req, HTTPResponse res) =>
                {
                });
        }
    }
}
