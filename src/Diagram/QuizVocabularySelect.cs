/*
 * Runs a four-choice vocabulary quiz screen: it builds each question's choices, styles the picked
 * choice as right or wrong, plays its audio, and posts the result to the server. A quiz can be
 * loaded from a local QuizServerData or from a server QuizQuestionDao. On the server path,
 * LoadQuiz must run first to fill the question list and the pool of wrong choices and to hide
 * every choice. CoLoadQuiz then shows the first question, and each later question comes from
 * CoLoadNextQuizList through the next button. bIsCompleteQuiz, curQuizDataitemIdx and wrongCnt are
 * shared by the click handlers, the loaders and the answer request.
 */
using BestHTTP;
using Lorleria;
using Lorleria.Http;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Diagram
{
    public class QuizVocabularySelect : MonoBehaviour
    {
        /// <summary>
        /// Copied into every choice and into the question item before their SetData calls. When
        /// false, a correct pick plays the question item's audio instead of the choice's, and the
        /// question button stays usable afterwards to replay it.
        /// </summary>
        public bool bPictureType = true;

        public TextMeshProUGUI textDirection;
        public QuizVocabularySelectItem questionItem;
        public List<QuizVocabularySelectItem> items = new List<QuizVocabularySelectItem>();

        [SerializeField] Transform tfContents;
        /// <summary>
        /// Slot in items that holds the correct choice after mapping, e.g. 2 when the answer landed
        /// in the third slot.
        /// </summary>
        int idxAnswer = 0;

        /// <summary>
        /// Stored by the server LoadQuiz and played once by CoLoadQuiz before the choices become
        /// clickable.
        /// </summary>
        string _directionAudioPath = "";

        /// <summary>
        /// Index into quizDataQuestionList of the question on screen. It starts at 0 and only the
        /// next button increments it.
        /// </summary>
        public int curQuizDataitemIdx = 0;
        public int itemIdx;

        /// <summary>
        /// Questions to ask, in shuffled order.
        /// </summary>
        [SerializeField] private List<QuizItemListDao> quizDataQuestionList = new List<QuizItemListDao>();
        /// <summary>
        /// Pool that wrong choices are drawn from.
        /// </summary>
        [SerializeField] private List<QuizItemListDao> quizDataItemList     = new List<QuizItemListDao>();
        /// <summary>
        /// Choices for the current question: the question entry plus up to three pool entries, then
        /// shuffled.
        /// </summary>
        [SerializeField] private List<QuizItemListDao> quizDataExamples     = new List<QuizItemListDao>();

        string answer = "";
        /// <summary>
        /// Counts wrong picks on the current question. It is sent with the answer and reset for
        /// each question.
        /// </summary>
        public int wrongCnt = 0;
        /// <summary>
        /// Number of questions found by the server LoadQuiz.
        /// </summary>
        public int totalItemCnt = 0;

        GameObject thisGO;

        public void Awake()
        {
            // Cached because both LoadQuiz overloads and CoLoadQuiz read this object's CanvasGroup
            // through it.
            thisGO = this.gameObject;
            for(int i = 0; i < items.Count; i++)
            {
                // Copies the loop index so each listener keeps its own slot, not the value i has
                // after the loop.
                int _idxBtn = i;
                items[i].btnItem.onClick.AddListener(() => { ClickItem(_idxBtn); });
            }
        }

        public Action onCorrectQuiz;

        private void OnDisable()
        {
            // Blanks the question and every choice when the screen is disabled, so the next load
            // does not flash the last quiz's words or images.
            questionItem.textBox.textWord.text = "";
            questionItem.textMeaning.text = "";
            questionItem.imgVoca.gameObject.SetActive(false);

            foreach (QuizVocabularySelectItem item in items)
            {
                item.textBox.textWord.text = "";
                item.imgVoca.gameObject.SetActive(false);
                if (item.imgVocaGrayscale != null)
                {
                    item.imgVocaGrayscale.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Set only in the server LoadQuiz, so studySec for every question in the set is measured
        /// from that load.
        /// </summary>
        DateTime _startTime;
        DateTime _endTime;
        [HideInInspector] public Button btnNextSubDiagram;
        /// <summary>
        /// True once the server accepts the correct answer. While it is set, wrong picks are not
        /// counted and a correct pick is not posted again.
        /// </summary>
        [SerializeField] private bool bIsCompleteQuiz = false;

        public void ClickItem(int _idxBtn)
        {
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select");
            Debug.Log(string.Format("ClickItem  {0}", _idxBtn));

            // All choices and the question button are locked before the coroutine starts, so a
            // second tap cannot start another one while feedback plays.
            foreach (QuizVocabularySelectItem item in items)
            {
                item.btnItem.interactable = false;
            }

            questionItem.btnItem.interactable = false;

            // An index outside items starts nothing, which leaves every button locked.
            for (int i = 0; i < items.Count; i++)
            {
                QuizVocabularySelectItem _item = items[i];

                if (i == _idxBtn)
                {
                    StartCoroutine(CoActionSelectedItems(_item));
                    break;
                }
            }
        }

        private IEnumerator CoActionSelectedItems(QuizVocabularySelectItem _item)
        {
            if (_item.bIsCorrect)
            {
                 _item.SetCorrectExample();

                // Waits one frame after SetCorrectExample before the other choices are dimmed.
                yield return new WaitForEndOfFrame();

                // From here on _item is the source of the audio and of the sound-box display, so
                // in text mode both come from the question item.
                if (!bPictureType)
                {
                    _item = questionItem;
                }

                foreach (QuizVocabularySelectItem item in items)
                {
                    if (!item.bIsCorrect)
                    {
                        item.SetDimedExample();
                    }
                }

                // Stops the select effect and any playing sound so the answer audio starts
                // cleanly.
                AppManager.Instance.StopEffectNoOneShot();
                AppManager.Instance.StopSound();

                AppManager.Instance.PlaySound(_item.urlAudio, () =>
                {
                    foreach (QuizVocabularySelectItem item in items)
                    {
                        // After the audio, only the correct choice stays clickable, plus the
                        // question button.
                        item.btnItem.interactable = item.bIsCorrect;
                    }

                    questionItem.btnItem.interactable = true;

                    // The answer is posted only when the audio finishes, and the completion steps
                    // run only when the server reports success. A failed request leaves the flag
                    // false, so another correct tap posts again.
                    if (!bIsCompleteQuiz)
                    {
                        RequestBookQuizAnswer(() =>
                        {
                            bIsCompleteQuiz = true;

                            // The next button appears only while another question remains. With 4
                            // questions it shows for indices 0 to 2, so the increment below never
                            // passes the last index.
                            if (curQuizDataitemIdx < quizDataQuestionList.Count - 1)
                            {
                                btnNextSubDiagram.gameObject.SetActive(true);

                                AppManager.Instance.PlayEffect("sound_studycommon_sfx_next");

                                // Pops the next button to 1.5 times its size, then settles it back
                                // to normal with an elastic ease.
                                btnNextSubDiagram.transform.DOScale(Vector3.one * 1.5f, 0.1f).SetEase(Ease.OutQuad).OnComplete(() => {
                                    btnNextSubDiagram.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutElastic).OnComplete(() => {

                                    });
                                });

                                // Old listeners are removed first so one tap advances only one
                                // question.
                                btnNextSubDiagram.GetComponent<Button>().onClick.RemoveAllListeners();
                                btnNextSubDiagram.GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    questionItem.btnItem.gameObject.SetActive(false);


                                    AppManager.Instance.StopEffectNoOneShot();
                                    AppManager.Instance.StopSound();

                                    _item.textBox.StopSoundBox();

                                    AppManager.Instance.PlayEffect("sound_common_button_default_in");

                                    // The index must move before CoLoadNextQuizList reads it to
                                    // pick the next answer.
                                    curQuizDataitemIdx++;

                                    StartCoroutine("CoLoadNextQuizList");

                                    btnNextSubDiagram.gameObject.SetActive(false);
                                });
                            }

                            // Raised once per question, after the server has accepted the answer.
                            if (onCorrectQuiz != null)
                            {
                                onCorrectQuiz.Invoke();
                            }

                            // In text mode the question button becomes a replay control. During
                            // playback it locks every button and unlocks all choices when the
                            // sound ends.
                            if (!bPictureType)
                            {
                                questionItem.btnItem.gameObject.SetActive(true);
                                questionItem.btnItem.interactable = true;

                                questionItem.btnItem.onClick.RemoveAllListeners();
                                questionItem.btnItem.onClick.AddListener(() => {
                                    foreach (QuizVocabularySelectItem item in items)
                                    {
                                        item.btnItem.interactable = false;
                                    }

                                    questionItem.btnItem.interactable = false;

                                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select");
                                    AppManager.Instance.StopEffectNoOneShot();
                                    AppManager.Instance.StopSound();

                                    AppManager.Instance.PlaySound(questionItem.urlAudio, () => {
                                        foreach (QuizVocabularySelectItem item in items)
                                        {
                                            item.btnItem.interactable = true;
                                        }

                                        questionItem.btnItem.interactable = true;

                                    }, (soundLength) => {
                                        // The sound length from PlaySound drives the sound-box
                                        // display on the question item.
                                        questionItem.textBox.SoundBox(soundLength);
                                    });
                                });
                            }
                        });
                    }

                }, (soundLength) => {
                    // Same sound-length hook for the first playback, on whichever item _item now
                    // refers to.
                    _item.textBox.SoundBox(soundLength);
                });
            }
            else
            {
                // A wrong pick shows the wrong style for 1.5 seconds, then returns to the default
                // style. After completion it only unlocks the buttons.
                if (!bIsCompleteQuiz)
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_wrong");

                    wrongCnt++;

                    _item.SetWrongExample();

                    yield return new WaitForSeconds(1.5f);
                    _item.SetDefaultExample();
                }

                // Unlocks every choice again, including the wrong one just picked.
                foreach (QuizVocabularySelectItem item in items)
                {
                    item.btnItem.interactable = true;
                }
            }
        }
        #region local
        public void LoadQuiz(QuizServerData _quizData)
        {
            // Local path: fills the choices straight from _quizData. items must have at least as
            // many entries as quizObjects.
            bIsCompleteQuiz = false;

            answer = _quizData.answer;
            wrongCnt = 0;

            thisGO.GetComponent<CanvasGroup>().alpha = 0;

            if (!string.IsNullOrEmpty(_quizData.direction))
            {
                textDirection.text = _quizData.direction;
            }
            else
            {
                textDirection.text = "";
            }

            for (int i = 0; i < _quizData.quizObjects.Count; i++)
            {
                QuizVocabularySelectItem _item = items[i];
                _item.bPictureType = this.bPictureType;
                _item.SetData(_quizData.quizObjects[i].word, _quizData.quizObjects[i].meaning, _quizData.quizObjects[i].urlImage, _quizData.quizObjects[i].urlAudio, i);

                // Compares case-insensitively, so an answer "Apple" matches the word "apple".
                // Every matching choice is marked correct, and the question item takes its data
                // from the last match.
                if (_quizData.answer.ToLower().Equals(_quizData.quizObjects[i].word.ToLower()))
                {
                    _item.bIsCorrect = true;

                    questionItem.bPictureType = this.bPictureType;
                    questionItem.SetData(_quizData.quizObjects[i].word, _quizData.quizObjects[i].meaning, _quizData.quizObjects[i].urlImage, _quizData.quizObjects[i].urlAudio, i);

                    idxAnswer = i;

                    questionItem.SetDefaultQuestion();
                }
                else
                {
                    _item.bIsCorrect = false;
                }

                _item.SetDefaultExample();
            }

            foreach(QuizVocabularySelectItem item in items)
            {
                item.btnItem.interactable = true;
            }

            thisGO.GetComponent<CanvasGroup>().alpha = 1;
        }
        #endregion
        #region server
        public void LoadQuiz(QuizQuestionDao _quizData)
        {
            bIsCompleteQuiz = false;

            // Server path: only prepares the lists and hides the view. CoLoadQuiz must run
            // afterwards to show anything.
            btnNextSubDiagram.gameObject.SetActive(false);
            _startTime = DateTime.Now;
            itemIdx = _quizData.idx;

            wrongCnt = 0;

            questionItem.btnItem.gameObject.SetActive(false);

            thisGO.GetComponent<CanvasGroup>().alpha = 0;

            if (!string.IsNullOrEmpty(_quizData.direction))
            {
                textDirection.text = _quizData.direction;
            }
            else
            {
                textDirection.text = "";
            }

            _directionAudioPath = _quizData.directionAudio;

            // Every child of tfContents needs a CanvasGroup. The choices stay invisible until the
            // mapping loop sets alpha to 1.
            for (int i = 0; i < tfContents.childCount; i++)
            {
                tfContents.GetChild(i).GetComponent<CanvasGroup>().alpha = 0;
            }

            quizDataItemList.Clear();
            quizDataQuestionList.Clear();

            // When wrongList has entries, it becomes the pool of wrong choices instead of
            // itemList.
            bool isWrongData = (_quizData.wrongList != null && _quizData.wrongList.Count > 0) ? true : false;

            for (int i = 0; i < _quizData.itemList.Count; i++)
            {
                QuizItemListDao tempVoca = _quizData.itemList[i];

                if (!isWrongData)
                {
                    quizDataItemList.Add(tempVoca);
                }

                bool _bIsQuestion = false;
                // An item whose idx appears in answerList is left out of the questions. Example:
                // itemList idx 1 to 5 and answerList idx 2 give questions 1, 3, 4 and 5, and
                // totalItemCnt 4.
                foreach (QuizItemListDao data in _quizData.answerList)
                {
                    if (data.idx == tempVoca.idx)
                    {
                        _bIsQuestion = true;
                        break;
                    }
                }

                if (!_bIsQuestion)
                {
                    quizDataQuestionList.Add(tempVoca);
                }
            }

            if (isWrongData)
            {
                for (int i = 0; i < _quizData.wrongList.Count; i++)
                {
                    QuizItemListDao tempVoca = _quizData.wrongList[i];
                    quizDataItemList.Add(tempVoca);
                }
            }

            totalItemCnt = quizDataQuestionList.Count;
            // Restarts at the first question. The list is shuffled later, in CoLoadQuiz.
            curQuizDataitemIdx = 0;
        }

        public IEnumerator CoLoadQuiz()
        {
            thisGO.GetComponent<CanvasGroup>().alpha = 1;

            // The question order is shuffled once per set, here, before the first answer is
            // picked.
            Extention.Shuffle(quizDataQuestionList);

            yield return new WaitForEndOfFrame();
            #region 정답 지정

            // The answer is remembered by word. The idx below keeps the same entry from being
            // drawn again as a wrong choice.
            string _answer = quizDataQuestionList[curQuizDataitemIdx].word;

            quizDataExamples.Clear();

            quizDataExamples.Add(quizDataQuestionList[curQuizDataitemIdx]);

            int _idx = quizDataQuestionList[curQuizDataitemIdx].idx;

            Extention.Shuffle(quizDataItemList);

            // Takes the first three pool entries with a different idx from the shuffled pool. A
            // smaller pool gives fewer than four choices, and slots past that count are not
            // touched.
            foreach (QuizItemListDao data in quizDataItemList)
            {
                if (data.idx != _idx)
                {
                    quizDataExamples.Add(data);

                    if (quizDataExamples.Count == 4)
                    {
                        break;
                    }

                }
            }

            yield return new WaitForEndOfFrame();
            #endregion

            #region textItem 매핑

            // Shuffled again so the correct choice does not always sit in the first slot.
            Extention.Shuffle(quizDataExamples);

            yield return new WaitForEndOfFrame();

            for (int i = 0; i < quizDataExamples.Count; i++)
            {
                QuizVocabularySelectItem _item = items[i];
                _item.bPictureType = this.bPictureType;
                _item.SetData(quizDataExamples[i].word, quizDataExamples[i].meaning, quizDataExamples[i].image, quizDataExamples[i].audio, i);

                // A pool entry with the same word as the answer, in any case, is also marked
                // correct.
                if (_answer.ToLower().Equals(quizDataExamples[i].word.ToLower()))
                {
                    _item.bIsCorrect = true;

                    questionItem.bPictureType = this.bPictureType;
                    questionItem.SetData(quizDataExamples[i].word, quizDataExamples[i].meaning, quizDataExamples[i].image, quizDataExamples[i].audio, i);

                    idxAnswer = i;

                    questionItem.SetDefaultQuestion();
                }
                else
                {
                    _item.bIsCorrect = false;
                }

                _item.SetDefaultExample();

                _item.GetComponent<CanvasGroup>().alpha = 1;
            }

            #endregion

            // Waits for the direction audio to finish before unlocking the choices. With no path
            // set, they unlock at once.
            if (!string.IsNullOrEmpty(_directionAudioPath))
            {
                bool _soundEnd = false;

                AppManager.Instance.PlaySound(_directionAudioPath, () => {
                    _soundEnd = true;
                });

                while (!_soundEnd)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            foreach(QuizVocabularySelectItem item in items)
            {
                item.btnItem.interactable = true;
            }
        }

        /// <summary>
        /// Picks and maps the next question the same way as CoLoadQuiz, but without reshuffling
        /// questions, playing direction audio or changing button interactability.
        /// </summary>
        public IEnumerator CoLoadNextQuizList()
        {
            wrongCnt = 0;

            #region 정답 지정

            string _answer = quizDataQuestionList[curQuizDataitemIdx].word;

            quizDataExamples.Clear();

            quizDataExamples.Add(quizDataQuestionList[curQuizDataitemIdx]);

            int _idx = quizDataQuestionList[curQuizDataitemIdx].idx;

            Extention.Shuffle(quizDataItemList);

            foreach (QuizItemListDao data in quizDataItemList)
            {
                if (data.idx != _idx)
                {
                    quizDataExamples.Add(data);

                    if (quizDataExamples.Count == 4)
                    {
                        break;
                    }

                }
            }

            yield return new WaitForEndOfFrame();
            #endregion

            #region textItem 매핑

            Extention.Shuffle(quizDataExamples);

            yield return new WaitForEndOfFrame();

            for (int i = 0; i < quizDataExamples.Count; i++)
            {
                QuizVocabularySelectItem _item = items[i];
                _item.bPictureType = this.bPictureType;
                _item.SetData(quizDataExamples[i].word, quizDataExamples[i].meaning, quizDataExamples[i].image, quizDataExamples[i].audio, i);

                if (_answer.ToLower().Equals(quizDataExamples[i].word.ToLower()))
                {
                    _item.bIsCorrect = true;

                    questionItem.bPictureType = this.bPictureType;
                    questionItem.SetData(quizDataExamples[i].word, quizDataExamples[i].meaning, quizDataExamples[i].image, quizDataExamples[i].audio, i);

                    idxAnswer = i;

                    questionItem.SetDefaultQuestion();
                }
                else
                {
                    _item.bIsCorrect = false;
                }

                _item.SetDefaultExample();

                _item.GetComponent<CanvasGroup>().alpha = 1;
            }

            #endregion

            // Cleared only after the new choices are in place, so the next correct pick posts an
            // answer again.
            bIsCompleteQuiz = false;
        }

        #endregion

        /// <summary>
        /// Maps the letters "a" to "d" to slots 0 to 3. Any other string leaves idxAnswer
        /// unchanged.
        /// </summary>
        private void GetAnswerExampleIndex(string _answer)
        {
            if (_answer.Equals("a"))
            {
                idxAnswer = 0;
                return;
            }

            if (_answer.Equals("b"))
            {
                idxAnswer = 1;
                return;
            }

            if (_answer.Equals("c"))
            {
                idxAnswer = 2;
                return;
            }

            if (_answer.Equals("d"))
            {
                idxAnswer = 3;
                return;
            }
        }

        private void RequestBookQuizAnswer(CallbackEmptyParam _callback)
        {
            RequestDao requestDao = new RequestDao();
            requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            requestDao.quiz = new RequestBookQuizDao();
            requestDao.quiz.quizIndex = AppManager.Instance.selectedBookItemDao.quiz.quizIndex;
            requestDao.quiz.questionIndex = this.itemIdx;
            // The item index and value both come from the current question entry, and the question
            // index comes from the server LoadQuiz.
            requestDao.quiz.itemIndex = quizDataQuestionList[curQuizDataitemIdx].idx;
            requestDao.quiz.wrongCount = wrongCnt;
            requestDao.quiz.value = quizDataQuestionList[curQuizDataitemIdx].word;

            _endTime = DateTime.Now;
            TimeSpan time = _endTime - _startTime;
            // Truncates to whole seconds since _startTime, e.g. 75.8 seconds is sent as 75.
            requestDao.quiz.studySec = (int)time.TotalSeconds;

            RequestManager.Instance.doPost(Constants.urlBookStemQuizAnswer, requestDao, (res, responseDao) => {
                ResultDao resultDao = responseDao.result;

                Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
                Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);

                // The callback runs only on a successful result. Failures are logged above and
                // otherwise ignored, because the error handler is empty.
                if (ResultDao.IsSucess(resultDao))
                {
                    if (_callback != null)
                    {
                        _callback();
                    }

                }

            }, (req, res) => {
            });
        }
    }
}
