/*
 * Runs a vocabulary matching quiz: each row in items has a box hiding a correct word, and the
 * learner pairs a box with a word from wordBank in either order. Box clicks arrive through
 * ClickTextBoxItem and word clicks through the handler installed by ConnectedWordBank. Once both
 * are chosen, either path puts the word into the box; a correct word is reported to the server and
 * then the row's audio plays, while a wrong one counts a miss and is returned after a delay. The
 * shared bIsLockInput flag ignores clicks while such a sequence or the intro coroutine runs. When
 * every box holds its correct word, the bank is hidden and a summary request is posted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using DG.Tweening;
using Lorleria;
using Lorleria.Http;
using DrawingUI.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Diagram
{
    public class QuizVocabulary : MonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshProUGUI textDirection;

        /// <summary>
        /// Set only by the QuizQuestionDao load and played once by CoHoverAllItems before the boxes
        /// pulse.
        /// </summary>
        private string _directionAudioPath = "";

        public WordBank wordBank;

        /// <summary>
        /// Both loads index this list by question position, so it must hold at least as many rows
        /// as the quiz has items.
        /// </summary>
        public List<QuizVocabularyItem> items = new List<QuizVocabularyItem>();

        /// <summary>
        /// Null when no box is chosen; it is cleared after each answer is resolved.
        /// </summary>
        [SerializeField] private DiagramTextBox selectedTextBox; //현재 선택된 박스

        [SerializeField] private CanvasGroup _canvasGroup;

        /// <summary>
        /// Invoked after each correct answer's audio ends, both when boxes remain and when the quiz
        /// is complete.
        /// </summary>
        public Action onCorrectQuiz;

        /// <summary>
        /// Question index, set by the QuizQuestionDao load and sent as questionIndex in both answer
        /// requests.
        /// </summary>
        public int itemIdx = 0;

        public int wrongCnt = 0;

        /// <summary>
        /// _startTime is set only by the QuizQuestionDao load; the summary request reports whole
        /// seconds elapsed from it.
        /// </summary>
        private DateTime _startTime;
        private DateTime _endTime;


        private void Awake()
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Copies the loop index so each listener captures its own value; capturing i
                // directly would make every button report items.Count. Linking each box back to
                // its row lets the word-bank path find the row from selectedTextBox.
                int _idxBtn = i;
                items[i].textBox.linkVocaItem = items[i];

                items[i].textBox.GetComponent<Button>().onClick.AddListener(() => { ClickTextBoxItem(_idxBtn); });
            }
        }

        /// <summary>
        /// Assigns rather than adds to onClickWordItem, so calling this again replaces the handler.
        /// </summary>
        public void ConnectedWordBank()
        {
            Debug.Log("QuizVocabulary ConnetedWordBank");

            // Word-bank click. With a box already chosen and a word selected, the pair is
            // evaluated; otherwise only the select sound plays and, if a word is selected, the
            // unanswered boxes pulse to prompt a box choice.
            wordBank.onClickWordItem = () =>
            {
                if (bIsLockInput)
                    return;

                bIsLockInput = true;

                if (selectedTextBox != null && wordBank.selectedWordItem != null)
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_in");
                    // Mirrors the lock into the bank so its own clicks stop while the answer is
                    // checked.
                    wordBank.bIsLockInput = bIsLockInput;

                    //선택된 박스에 인풋단어 매칭
                    //정답확인
                    StopHovering();

                    //다른 단어 선택되어 있으면 취소
                    foreach (var item in wordBank.words)
                    {
                        if (wordBank.selectedWordItem != item)
                        {
                            item.UnSelectedItem();
                        }
                    }

                    wordBank.selectedWordItem.SelectedItem(true);

                    // The callback runs after the word is placed; bIsCorrectWord is read only
                    // after SetCorrectBox has run.
                    selectedTextBox.InputWordData(wordBank.selectedWordItem,
                        () =>
                        {
                            //단어확인
                            selectedTextBox.SetCorrectBox();

                            if (selectedTextBox.bIsCorrectWord)
                            {
                                // Audio and the completion check run only after the server accepts
                                // the answer; input stays locked until the audio's completion
                                // callback.
                                RequestBookQuizAnswer_VocaType(selectedTextBox.linkVocaItem, () =>
                                {
                                    //선택된 단어가 정답이면 사운드 플레이 후 선택 해제
                                    AppManager.Instance.PlaySound(selectedTextBox.linkVocaItem.audioPath, () =>
                                        {
                                            selectedTextBox = null;

                                            bool bComplete = true;

                                            // The quiz is complete only when every row in items
                                            // reports its correct word.
                                            foreach (var item in items)
                                            {
                                                if (item.textBox.bIsCorrectWord == false)
                                                    bComplete = false;
                                            }

                                            //퀴즈 완료
                                            if (bComplete)
                                            {
                                                wordBank.gameObject.SetActive(false);

                                                if (onCorrectQuiz != null)
                                                    onCorrectQuiz();

                                                RequestBookQuizAnswerLast_VocaType(null);
                                            }
                                            else
                                            {
                                                //단어 셔플
                                                wordBank.ShuffleItems(true);
                                                wordBank.selectedWordItem.SetActiveItem(true);
                                                wordBank.UnSelectedWordItem();

                                                if (onCorrectQuiz != null)
                                                    onCorrectQuiz();
                                            }

                                            bIsLockInput = false;
                                        },
                                        (soundLength) => { selectedTextBox.SoundBox(soundLength); });
                                });
                            }
                            else
                            {
                                // linkVocaItem is assigned in Awake for boxes in items; the null
                                // check skips counting for any other box.
                                if(selectedTextBox.linkVocaItem != null)
                                    selectedTextBox.linkVocaItem.wrongCnt++;
                                ReturnWordData();
                            }
                        });
                }
                else
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select");

                    //현재 단어 눌렀을때
                    bIsLockInput = false;
                    if (wordBank.selectedWordItem == null)
                        return;
                    HoverTextBoxes();
                }
            };
        }

        // 틀렸을때 단어 되돌림
        private void ReturnWordData()
        {
            // The wrong sound plays on every call, but bIsReturnWord lets only one return
            // coroutine run until it finishes.
            AppManager.Instance.PlayEffectNoOneShot("sound_studycommon_sfx_wrong");
            Debug.Log($"ReturnWordData bIsReturnWord {bIsReturnWord} bIsLockInput {bIsLockInput}");
            if (bIsReturnWord)
                return;

            bIsReturnWord = true;
            // Started and stopped by name, so the stop call can reach a previous run started the
            // same way.
            StopCoroutine("CoReturnWordData");
            StartCoroutine("CoReturnWordData");
        }

        /// <summary>
        /// Gate shared by box clicks, word-bank clicks, both loads and the intro coroutine.
        /// </summary>
        [SerializeField] private bool bIsLockInput = false;

        private bool bIsReturnWord = false;

        /// <summary>
        /// The 0.5 s wait keeps the wrong word visible briefly. After it, the word selection and
        /// the box's last input are cleared, the box choice is dropped, and both this component and
        /// the bank unlock; clearing bIsReturnWord lets a later miss start a new return.
        /// </summary>
        private IEnumerator CoReturnWordData()
        {
            yield return new WaitForSeconds(0.5f);

            wordBank.UnSelectedWordItem();
            selectedTextBox.ReturnWordData(); //마지막 단어 삭제
            selectedTextBox = null;
            bIsLockInput = false;
            bIsReturnWord = false;
            wordBank.bIsLockInput = bIsLockInput;

            Debug.Log($"Exit ReturnWordData {bIsReturnWord}");
        }

        /// <summary>
        /// Locks input, hides the canvas and starts the study timer. Nothing in this method unlocks
        /// input or shows the canvas; CoHoverAllItems does both.
        /// </summary>
        public void LoadQuiz(QuizQuestionDao _quizData)
        {
            bIsLockInput = true;

            _startTime = DateTime.Now;
            wrongCnt = 0;

            _canvasGroup.alpha = 0;
            selectedTextBox = null; //current selected box
            wordBank.selectedWordItem = null; //current selected word
            if (!string.IsNullOrEmpty(_quizData.direction))
            {
                textDirection.text = _quizData.direction;
            }
            else
            {
                textDirection.text = "";
            }

            _directionAudioPath = _quizData.directionAudio;
            //WordItems 세팅
            itemIdx = _quizData.idx;

            // Pairs each box id with its correct word; the bank receives this list after it is
            // shuffled.
            List<DiagramQuestionDao> _questions = new List<DiagramQuestionDao>();

            for (int i = 0; i < _quizData.itemList.Count; i++)
            {
                QuizVocabularyItem item = items[i];
                item.itemIdx = _quizData.itemList[i].idx;
                item.audioPath = _quizData.itemList[i].audio;
                // correctWord is read after SetData so that it reflects this row's sentence.
                item.SetData(_quizData.itemList[i].sentence, i);

                DiagramQuestionDao question = new DiagramQuestionDao();
                question.textId = item.textBox.id;
                question.word = item.textBox.correctWord;
                _questions.Add(question);
            }

            _questions.Shuffle();

            //wordBank words 세팅
            wordBank.canvasGroup.alpha = 0f;
            wordBank.gameObject.SetActive(true);
            wordBank.SetWordData(_questions);
        }

        /// <summary>
        /// Unlocks input and then starts CoHoverAllItems, which locks again until the intro ends.
        /// This overload leaves _startTime, _directionAudioPath and itemIdx unchanged and uses each
        /// row's position as its item index.
        /// </summary>
        public void LoadQuiz(QuizServerData _quizData)
        {
            bIsLockInput = false;

            wrongCnt = 0;

            _canvasGroup.alpha = 0;
            selectedTextBox = null; //current selected box
            wordBank.selectedWordItem = null; //current selected word
            if (!string.IsNullOrEmpty(_quizData.direction))
            {
                textDirection.text = _quizData.direction;
            }
            else
            {
                textDirection.text = "";
            }

            //WordItems 세팅
            List<DiagramQuestionDao> _questions = new List<DiagramQuestionDao>();

            for (int i = 0; i < _quizData.examples.Count; i++)
            {
                QuizVocabularyItem item = items[i];
                item.itemIdx = i;
                item.SetData(_quizData.examples[i], i);
                DiagramQuestionDao question = new DiagramQuestionDao();
                question.textId = item.textBox.id;
                question.word = item.textBox.correctWord;
                _questions.Add(question);
            }

            _questions.Shuffle();

            //wordBank words 세팅
            wordBank.gameObject.SetActive(true);
            wordBank.SetWordData(_questions);

            StartCoroutine(CoHoverAllItems());
        }

        /// <summary>
        /// Box click. An already-correct box only replays its audio and unlocks when the length
        /// callback arrives. Otherwise the click toggles the box: an active box becomes the
        /// selection and, if a word is already chosen, the pair is evaluated as in the word-bank
        /// handler, using _item directly.
        /// </summary>
        public void ClickTextBoxItem(int _idxBtn)
        {
            if (bIsLockInput)
                return;
            bIsLockInput = true;

            // Stops the intro and any pulses before the click is handled.
            StopHovering();
            Debug.Log($"ClickTextBoxItem  {_idxBtn}");
            QuizVocabularyItem _item = items[_idxBtn];
            var _diagramTextBox = _item.textBox;
            if (_diagramTextBox.bIsCorrectWord)
            {
                AppManager.Instance.StopSound();
                AppManager.Instance.PlaySound(_item.audioPath, null,
                    (soundLength) =>
                    {
                        _diagramTextBox.SoundBox(soundLength);
                        bIsLockInput = false;
                    });
                return;
            }

            _diagramTextBox.SetActiveBox(!_diagramTextBox.bIsActive);

            // Clicking the chosen box again deactivates it and clears the selection.
            selectedTextBox = _diagramTextBox.bIsActive ? _diagramTextBox : null;

            if (selectedTextBox != null && wordBank.selectedWordItem != null)
            {
                AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_in");
                wordBank.bIsLockInput = bIsLockInput;

                //선택된 박스에 인풋단어 매칭
                //정답확인
                if (wordBank.selectedWordItem != null)
                {
                    wordBank.selectedWordItem.SelectedItem(true);
                }

                //다른 단어 선택되어 있으면 취소
                foreach (var item in wordBank.words)
                {
                    if (wordBank.selectedWordItem != item)
                    {
                        item.UnSelectedItem();
                    }
                }

                selectedTextBox.InputWordData(wordBank.selectedWordItem,
                    () =>
                    {
                        //단어확인
                        selectedTextBox.SetCorrectBox();

                        if (selectedTextBox.bIsCorrectWord)
                        {
                            RequestBookQuizAnswer_VocaType(_item, () =>
                            {
                                Debug.Log($"ClickTextBoxItem audioPath {_item.audioPath}");
                                // Stops the wrong effect and any earlier audio so the row's own
                                // clip is heard.
                                AppManager.Instance.StopEffectNoOneShot();
                                AppManager.Instance.StopSound();
                                //선택된 단어가 정답이면 사운드 플레이 후 선택 해제
                                AppManager.Instance.PlaySound(_item.audioPath, () =>
                                    {
                                        selectedTextBox = null;

                                        bool bComplete = true;

                                        foreach (var item in items)
                                        {
                                            if (item.textBox.bIsCorrectWord == false)
                                                bComplete = false;
                                        }

                                        //퀴즈 완료
                                        if (bComplete)
                                        {
                                            wordBank.gameObject.SetActive(false);

                                            if (onCorrectQuiz != null)
                                                onCorrectQuiz();
                                            RequestBookQuizAnswerLast_VocaType(null);
                                        }
                                        else
                                        {
                                            //단어 셔플
                                            wordBank.ShuffleItems(true);
                                            wordBank.selectedWordItem.SetActiveItem(true);
                                            wordBank.UnSelectedWordItem();
                                            if (onCorrectQuiz != null)
                                                onCorrectQuiz();
                                        }

                                        bIsLockInput = false;
                                    },
                                    (soundLength) => { selectedTextBox.SoundBox(soundLength); });
                            });
                        }
                        else
                        {
                            // Misses are counted per row and sent as wrongCount with that row's
                            // next correct answer.
                            ++_item.wrongCnt;
                            ReturnWordData();
                        }
                    });
            }
            else
            {
                AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select");


                // Keeps a single active box by turning off every other unanswered box, then pulses
                // the bank words to prompt a word choice.
                if (_diagramTextBox.bIsActive)
                {
                    foreach (var item in items)
                    {
                        if (item.textBox != _diagramTextBox && !item.textBox.bIsCorrectWord)
                        {
                            item.textBox.SetActiveBox(false);
                        }
                    }

                    wordBank.HoverItems();
                }

                bIsLockInput = false;
            }
        }

        /// <summary>
        /// Shows the canvas after 0.2 s, then pulses each unanswered visible box in turn, 0.2 s
        /// apart.
        /// </summary>
        private IEnumerator CoLoadQuiz()
        {
            yield return new WaitForSeconds(0.2f);
            _canvasGroup.alpha = 1;
            yield return new WaitForSeconds(0.2f);

            foreach (var item in items)
            {
                if (item.gameObject.activeSelf && item.textBox.bIsCorrectWord == false)
                {
                    item.textBox.HoverBox(false);

                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");

                    yield return new WaitForSeconds(0.2f);
                }
            }
        }

        /// <summary>
        /// Intro sequence with input locked throughout: hide the words, fade in the bank, play the
        /// direction audio, pulse the boxes one by one, then reveal and pulse the words one by one.
        /// </summary>
        public IEnumerator CoHoverAllItems()
        {
            bIsLockInput = true;
            wordBank.canvasGroup.alpha = 0f;
            foreach (var VARIABLE in wordBank.words)
            {
                if (VARIABLE.gameObject.activeSelf)
                {
                    // Waits until each visible word has finished loading, then zeroes its own
                    // CanvasGroup so the words stay hidden as the bank fades in and can appear one
                    // at a time later.
                    while (VARIABLE.bIsLoadingComplete == false)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    VARIABLE.rectTf.GetComponent<CanvasGroup>().DOKill();
                    VARIABLE.rectTf.GetComponent<CanvasGroup>().alpha = 0;
                }
            }

            wordBank.canvasGroup.DOFade(1, 0.2f);
            _canvasGroup.alpha = 1;
            //direction audio
            yield return new WaitForSeconds(0.2f);

            // Blocks until PlaySound's completion callback sets _soundEnd; the step is skipped
            // when there is no direction audio.
            if (!string.IsNullOrEmpty(_directionAudioPath))
            {
                bool _soundEnd = false;

                AppManager.Instance.PlaySound(_directionAudioPath, () => { _soundEnd = true; });

                while (_soundEnd == false)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            
            // Boxes, then words, pulse 0.2 s apart. For example, four unanswered boxes and four
            // words add 8 × 0.2 = 1.6 s after the direction audio before input unlocks.
            foreach (var item in items)
            {
                if (item.gameObject.activeSelf && item.textBox.bIsCorrectWord == false)
                {
                    item.textBox.HoverBox(false);

                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");

                    yield return new WaitForSeconds(0.2f);
                }
            }

            foreach (var item in wordBank.words)
            {
                if (item.gameObject.activeSelf)
                {
                    item.rectTf.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                    item.HoverItem(true);

                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");

                    yield return new WaitForSeconds(0.2f);
                }
            }

            yield return new WaitForFixedUpdate();

            bIsLockInput = false;
        }

        public void StopHovering()
        {
            // Stops every coroutine on this component, not only the hover ones, then halts pulses
            // on the visible boxes and words.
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
                if (item.gameObject.activeSelf)
                {
                    item.StopHoverItem();
                }
            }
        }

        /// <summary>
        /// Unlike the intro, pulses all unanswered boxes at once with a single sound.
        /// </summary>
        public void HoverTextBoxes()
        {
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");
            foreach (var item in items)
            {
                if (item.gameObject.activeSelf && item.textBox.bIsCorrectWord == false)
                {
                    item.textBox.HoverBox(false);
                }
            }
        }

        /// <summary>
        /// Posts one row's correct answer: the quiz index from the selected book, this question's
        /// itemIdx, the row's item index, its misses so far and its correct word.
        /// </summary>
        private void RequestBookQuizAnswer_VocaType(QuizVocabularyItem _item, CallbackEmptyParam _callback)
        {
            var requestDao = new RequestDao();
            requestDao.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;

            requestDao.quiz = new RequestBookQuizDao();
            requestDao.quiz.quizIndex = AppManager.Instance.selectedBookItemDao.quiz.quizIndex;
            requestDao.quiz.questionIndex = itemIdx;
            requestDao.quiz.itemIndex = _item.itemIdx;
            requestDao.quiz.wrongCount = _item.wrongCnt;

            requestDao.quiz.value = _item.textBox.correctWord;

            Debug.Log("RequestBookQuizAnswer value  : " + requestDao.quiz.value);
            Debug.Log("RequestBookQuizAnswer wrongCount  : " + requestDao.quiz.wrongCount.ToString());

            Singleton<RequestManager>.Instance.doPost(Constants.urlBookStemQuizAnswer, requestDao,
                (HTTPResponse res, ResponseDao responseDao) =>
                {
                    ResultDao result = responseDao.result;

                    Debug.Log("<color=green>result resultMsg </color> : " + result.message);

                    Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);

                    // The callback runs only when ResultDao.IsSucess accepts the result; the error
                    // handler does nothing.
                    if (ResultDao.IsSucess(result))
                    {
                        if (_callback != null)
                            _callback();
                    }
                },
                (HTTPRequest req, HTTPResponse res) =>
                {
                });
        }

        /// <summary>
        /// Posts the quiz summary to the same endpoint with no item index, adding the study time
        /// and the totals over all rows.
        /// </summary>
        private void RequestBookQuizAnswerLast_VocaType(CallbackEmptyParam _callback)
        {
            var requestDao = new RequestDao();
            requestDao.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;

            requestDao.quiz = new RequestBookQuizDao();
            requestDao.quiz.quizIndex = AppManager.Instance.selectedBookItemDao.quiz.quizIndex;
            requestDao.quiz.questionIndex = itemIdx;
            _endTime = DateTime.Now;
            TimeSpan elapsed = _endTime - _startTime;
            // The cast truncates, so 83.9 s elapsed is sent as 83.
            requestDao.quiz.studySec = (int) elapsed.TotalSeconds;
            int idxValue = 0;
            // Sums the misses of every row and joins the correct words with commas in items order;
            // for example, apple, tree and sun give apple,tree,sun.
            foreach (var item in items)
            {
                requestDao.quiz.wrongCount += item.wrongCnt;
                requestDao.quiz.value +=
                    (idxValue == 0 ? "" : ",") + item.textBox.correctWord;
                ++idxValue;
            }

            Singleton<RequestManager>.Instance.doPost(Constants.urlBookStemQuizAnswer, requestDao,
                (HTTPResponse res, ResponseDao responseDao) =>
                {
                    ResultDao result = responseDao.result;

                    Debug.Log("<color=green>result resultMsg </color> : " + result.message);

                    Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);

                    if (ResultDao.IsSucess(result))
                    {
                        if (_callback != null)
                            _callback();
                    }
                },
                (HTTPRequest req, HTTPResponse res) =>
                {
                });
        }
    }
}
