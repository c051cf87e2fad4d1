/*
 * Runs one quiz question on screen: a multiple-choice list of sentence options, or a two-button
 * true/false pair, and reports a correct answer to the server. A question is loaded from either
 * server data shape through a LoadQuiz overload, which fills the QuizComprehensionItem options.
 * For the list form, CoLoadQuiz and CoLoadQuizComprehension then shuffle, label and fade in the
 * options. A click disables the buttons; a wrong pick counts a miss and re-shuffles the list or
 * resets the pair. A correct pick posts the answer with the miss count and elapsed seconds, and
 * only a successful response raises onCorrectQuiz.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using DG.Tweening;
using Lorleria;
using Lorleria.Http;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram
{
    public class QuizComprehension : MonoBehaviour
    {
        /// <summary>
        /// Option slots in index order; LoadQuiz fills slot i from example or item i, so a question
        /// must not have more entries than this list holds.
        /// </summary>
        public List<QuizComprehensionItem> sentences = new List<QuizComprehensionItem>();

        public TextMeshProUGUI textDirection;

        public TextMeshProUGUI textQuestion;

        public TextMeshProUGUI textQuestionNum;

        [SerializeField]
        private Transform tfContents;

        /// <summary>
        /// Slot index of the correct option on the QuizServerData path, set by
        /// GetAnswerExampleIndex.
        /// </summary>
        private int idxAnswer;

        /// <summary>
        /// Value sent as the answer: the server's answer letter on the QuizServerData path, or the
        /// correct item's num on the QuizQuestionDao path.
        /// </summary>
        private string answer = "";

        /// <summary>
        /// Misses on the current question; reset by each LoadQuiz and sent as wrongCount.
        /// </summary>
        public int wrongCnt;

        private GameObject thisGO;

        private string _directionAudioPath = "";

        public void Awake()
        {
            thisGO = base.gameObject;
            for (int i = 0; i < sentences.Count; i++)
            {
                // Copied per iteration so each listener keeps its own index rather than the loop
                // variable's final value.
                int _idxBtn = i;
                sentences[i].imgBg.GetComponent<Button>().onClick.AddListener(delegate
                {
                    ClickItem(_idxBtn);
                });
            }
        }

        public void ClickItem(int _idxBtn)
        {
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select");
            Debug.Log($"ClickItem  {_idxBtn}");
            foreach (QuizComprehensionItem sentence in sentences)
            {
                // Every option is locked before the result plays, so a second tap cannot start
                // another coroutine; only the wrong-answer path unlocks them again.
                sentence.imgBg.GetComponent<Button>().interactable = false;
            }
            for (int i = 0; i < sentences.Count; i++)
            {
                QuizComprehensionItem _item = sentences[i];
                // Starts the coroutine only for the slot matching the clicked index; an index with
                // no slot starts nothing.
                if (i == _idxBtn)
                {
                    StartCoroutine(CoActionSelectedItems(_item));
                    break;
                }
            }
        }

        private IEnumerator CoActionSelectedItems(QuizComprehensionItem _item)
        {
            if (_item.bIsCorrect)
            {
                AppManager.Instance.PlayEffectNoOneShot("sound_studycommon_sfx_answer");
                _item.SetCorrectExample();
                // The correct mark stays up for one second before the answer is posted; buttons
                // stay locked after this.
                yield return new WaitForSeconds(1f);
                _item.CheckExamTextLine();
                RequestBookQuizAnswer(new CallbackEmptyParam(delegate
                {
                    if (onCorrectQuiz != null)
                    {
                        onCorrectQuiz();
                    }
                }));
                yield break;
            }
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_wrong");
            wrongCnt++;
            _item.SetWrongExample();
            // Waits a frame so the bold font's new line layout is in textInfo before
            // CheckExamTextLine reads the line count.
            yield return new WaitForEndOfFrame();
            _item.CheckExamTextLine();
            yield return new WaitForSeconds(0.5f);
            int i;
            // Hides every child one frame apart, then resets and re-shuffles the options out of
            // sight. With four children, the reveal below takes 4 × 0.25 = 1 s after the 0.5 s
            // pause.
            for (i = 0; i < tfContents.childCount; i++)
            {
                tfContents.GetChild(i).GetComponent<CanvasGroup>().alpha = 0f;
                yield return new WaitForEndOfFrame();
            }
            _item.SetDefaultExample();
            ShuffleItem();
            yield return new WaitForSeconds(0.5f);
            _item.CheckExamTextLine();
            for (i = 0; i < tfContents.childCount; i++)
            {
                AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");
                tfContents.GetChild(i).GetComponent<CanvasGroup>().alpha = 1f;
                yield return new WaitForSeconds(0.25f);
            }
            foreach (QuizComprehensionItem sentence in sentences)
            {
                sentence.imgBg.GetComponent<Button>().interactable = true;
            }
        }

        public void LoadQuiz(QuizServerData _quizData)
        {
            answer = _quizData.answer;
            wrongCnt = 0;
            thisGO.GetComponent<CanvasGroup>().alpha = 0f;
            if (!string.IsNullOrEmpty(_quizData.direction))
            {
                textDirection.text = _quizData.direction;
            }
            else
            {
                textDirection.text = "";
            }
            textQuestion.text = _quizData.question;
            textQuestionNum.text = $"{_quizData.quizNumber}.";
            // Lower-casing makes "B" and "b" both map to slot 1.
            GetAnswerExampleIndex(_quizData.answer.ToLower());
            for (int i = 0; i < _quizData.examples.Count; i++)
            {
                // Only one slot can match idxAnswer, so at most one option is marked correct.
                sentences[i].bIsCorrect = idxAnswer == i;
                sentences[i].textSentence.text = _quizData.examples[i];
                sentences[i].SetDefaultExample();
            }
            // Starts from the parent at alpha 0 so nothing shows until CoLoadQuiz reveals it.
            StartCoroutine(CoLoadQuiz());
        }

        public void ShuffleItem()
        {
            List<Transform> list = new List<Transform>();
            for (int i = 0; i < tfContents.childCount; i++)
            {
                // Inactive slots, which are unused on a question with fewer items, are left out,
                // so letters stay consecutive over the options shown.
                if (tfContents.GetChild(i).gameObject.activeSelf)
                {
                    list.Add(tfContents.GetChild(i));
                }
            }
            list.Shuffle();
            for (int j = 0; j < list.Count; j++)
            {
                // Moving each transform to the end in list order leaves the siblings in exactly
                // the order list.Shuffle() produced.
                list[j].SetAsLastSibling();
                // Letters follow the new position: the first sibling gets "A.", the fifth "E."; a
                // sixth or later option keeps whatever label it had.
                switch (j)
                {
                    case 0:
                        list[j].GetComponent<QuizComprehensionItem>().textNo.text = "A.";
                        break;
                    case 1:
                        list[j].GetComponent<QuizComprehensionItem>().textNo.text = "B.";
                        break;
                    case 2:
                        list[j].GetComponent<QuizComprehensionItem>().textNo.text = "C.";
                        break;
                    case 3:
                        list[j].GetComponent<QuizComprehensionItem>().textNo.text = "D.";
                        break;
                    case 4:
                        list[j].GetComponent<QuizComprehensionItem>().textNo.text = "E.";
                        break;
                }
            }
        }

        public int itemIdx;

        private DateTime _startTime;

        private DateTime _endTime;

        public void LoadQuiz(QuizQuestionDao _quizData)
        {
            // Start of the timing that RequestBookQuizAnswer turns into studySec.
            _startTime = DateTime.Now;
            itemIdx = _quizData.idx;
            wrongCnt = 0;
            thisGO.GetComponent<CanvasGroup>().alpha = 0f;
            if (!string.IsNullOrEmpty(_quizData.direction))
            {
                textDirection.text = _quizData.direction;
            }
            else
            {
                textDirection.text = "";
            }
            textQuestion.text = _quizData.question;
            textQuestionNum.text = $"{_quizData.seq}.";
            _directionAudioPath = _quizData.directionAudio;
            // Both containers are hidden first; the chosen loader re-activates only its own.
            tfContents.gameObject.SetActive(value: false);
            tfContainerTF.gameObject.SetActive(value: false);
            // The trimmed type must equal "TrueFalse" exactly, including case; any other value is
            // treated as the list form.
            bIsTrueFalseType = _quizData.type.Trim().Equals("TrueFalse");
            if (!bIsTrueFalseType)
            {
                LoadQuizComprehension(_quizData);
            }
            else
            {
                LoadQuizTrueFalse(_quizData);
            }
        }

        public IEnumerator CoLoadQuiz()
        {
            Debug.Log($"CoLoadQuiz  bIsTrueFalseType {bIsTrueFalseType}");
            // Children are hidden before the parent is made visible, so the full list never
            // flashes on screen.
            for (int i = 0; i < tfContents.childCount; i++)
            {
                tfContents.GetChild(i).GetComponent<CanvasGroup>().alpha = 0f;
            }
            thisGO.GetComponent<CanvasGroup>().alpha = 1f;
            // After one frame the list form gets its staged reveal; the true/false pair gets none
            // here.
            yield return new WaitForEndOfFrame();
            if (!bIsTrueFalseType)
            {
                StartCoroutine(CoLoadQuizComprehension());
            }
        }

        public System.Action onCorrectQuiz;

        private void RequestBookQuizAnswer(CallbackEmptyParam _callback)
        {
            RequestDao _requestDao = new RequestDao();
            // Needs a logged-in account, since the access key is read from the stored login
            // response.
            _requestDao.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;
            _requestDao.quiz = new RequestBookQuizDao();
            _requestDao.quiz.quizIndex = AppManager.Instance.selectedBookItemDao.quiz.quizIndex;
            _requestDao.quiz.questionIndex = itemIdx;
            _requestDao.quiz.wrongCount = wrongCnt;
            _requestDao.quiz.value = answer;
            _endTime = DateTime.Now;
            TimeSpan _spanTime = _endTime - _startTime;
            // Whole seconds since _startTime, truncated: 12.8 s gives 12.
            _requestDao.quiz.studySec = (int)_spanTime.TotalSeconds;
            Singleton<RequestManager>.Instance.doPost(Constants.urlBookStemQuizAnswer, _requestDao, delegate(HTTPResponse res, ResponseDao responseDao)
            {
                ResultDao result = responseDao.result;
                Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);
                // onCorrectQuiz fires only when the server result is a success; the failure
                // handler does nothing, so a failed post leaves the buttons locked.
                if (ResultDao.IsSucess(result) && _callback != null)
                {
                    _callback();
                }
            }, delegate
            {
            });
        }

        private void LoadQuizComprehension(QuizQuestionDao _quizData)
        {
            tfContents.gameObject.SetActive(value: true);
            // All slots are deactivated first, so slots past the item count stay hidden.
            foreach (QuizComprehensionItem sentence in sentences)
            {
                sentence.gameObject.SetActive(value: false);
            }
            for (int i = 0; i < tfContents.childCount; i++)
            {
                tfContents.GetChild(i).GetComponent<CanvasGroup>().alpha = 0f;
            }
            for (int j = 0; j < _quizData.itemList.Count; j++)
            {
                sentences[j].gameObject.SetActive(value: true);
                // Only an exact "Y" marks the correct option. If several items carry "Y", the last
                // one's num becomes answer.
                sentences[j].bIsCorrect = _quizData.itemList[j].answer.Equals("Y");
                if (sentences[j].bIsCorrect)
                {
                    answer = _quizData.itemList[j].num.ToString();
                }
                sentences[j].textSentence.text = _quizData.itemList[j].sentence;
                // Re-enables the buttons that the previous question's click disabled.
                sentences[j].imgBg.GetComponent<Button>().interactable = true;
                sentences[j].SetDefaultExample();
            }
        }

        public IEnumerator CoLoadQuizComprehension()
        {
            foreach (QuizComprehensionItem sentence in sentences)
            {
                // Line counts are checked before shuffling, on every slot, including inactive
                // ones.
                sentence.CheckExamTextLine();
            }
            ShuffleItem();
            yield return new WaitForEndOfFrame();
            for (int j = 0; j < tfContents.childCount; j++)
            {
                // Inactive slots are skipped, so no sound or 0.25 s wait is spent on them.
                if (tfContents.GetChild(j).gameObject.activeSelf)
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");
                    tfContents.GetChild(j).GetComponent<CanvasGroup>().alpha = 1f;
                    yield return new WaitForSeconds(0.25f);
                }
            }
            Debug.Log("CoLoadQuizComprehension 디렉션을 읽어준다  _directionAudioPath " + _directionAudioPath);
            // The direction audio plays only after the last option is visible.
            AppManager.Instance.PlaySound(_directionAudioPath, delegate
            {
            });
        }

        private void GetAnswerExampleIndex(string _answer)
        {
            // Letters "a" to "d" map to slots 0 to 3; any other value leaves idxAnswer as the
            // previous question set it.
            if (_answer.Equals("a"))
            {
                idxAnswer = 0;
            }
            else if (_answer.Equals("b"))
            {
                idxAnswer = 1;
            }
            else if (_answer.Equals("c"))
            {
                idxAnswer = 2;
            }
            else if (_answer.Equals("d"))
            {
                idxAnswer = 3;
            }
        }

        /// <summary>
        /// Fixed buttons for the true/false form, kept apart from the sentences list.
        /// </summary>
        public QuizComprehensionItem itemTrue;

        public QuizComprehensionItem itemFalse;

        /// <summary>
        /// Set by LoadQuiz(QuizQuestionDao); CoLoadQuiz reads it to skip the list reveal.
        /// </summary>
        private bool bIsTrueFalseType;

        [SerializeField]
        private Transform tfContainerTF;

        private void LoadQuizTrueFalse(QuizQuestionDao _quizData)
        {
            Debug.Log("LoadQuizTrueFalse ");
            tfContainerTF.gameObject.SetActive(value: true);
            for (int i = 0; i < _quizData.itemList.Count; i++)
            {
                Debug.Log("_quizData  " + _quizData.itemList[i].sentence + " answer " + _quizData.itemList[i].answer);
                // Only the first item whose trimmed, lower-cased sentence is "true" decides the
                // answer: its "Y" makes itemTrue correct, anything else makes itemFalse correct.
                // With no such item, both flags keep their earlier values.
                if (_quizData.itemList[i].sentence.ToLower().Trim().Equals("true"))
                {
                    if (_quizData.itemList[i].answer.Equals("Y"))
                    {
                        itemTrue.bIsCorrect = true;
                        itemFalse.bIsCorrect = false;
                        break;
                    }
                    itemTrue.bIsCorrect = false;
                    itemFalse.bIsCorrect = true;
                    break;
                }
            }
            itemTrue.imgBg.GetComponent<Button>().interactable = true;
            itemFalse.imgBg.GetComponent<Button>().interactable = true;
            itemTrue.gameObject.SetActive(value: true);
            itemTrue.SetDefault_TrueFalse();
            // Old listeners are removed because this runs on every load; without this, handlers
            // would stack up and fire once per earlier question.
            itemTrue.imgBg.GetComponent<Button>().onClick.RemoveAllListeners();
            itemTrue.imgBg.GetComponent<Button>().onClick.AddListener(delegate
            {
                itemTrue.imgBg.GetComponent<Button>().interactable = false;
                itemFalse.imgBg.GetComponent<Button>().interactable = false;
                if (itemTrue.bIsCorrect)
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_answer");
                    itemTrue.SetCorrect_TrueFalse();
                    // The unchosen button is greyed, and the answer is posted after a one-second
                    // delay.
                    itemFalse.SetDimmed_TrueFalse();
                    DOVirtual.DelayedCall(1f, delegate
                    {
                        RequestBookQuizAnswer(new CallbackEmptyParam(delegate
                        {
                            if (onCorrectQuiz != null)
                            {
                                onCorrectQuiz();
                            }
                        }));
                    });
                }
                else
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_wrong");
                    wrongCnt++;
                    itemTrue.SetWrong_TrueFalse();
                    // After 1.5 s both buttons return to their default look and are unlocked for
                    // another try.
                    DOVirtual.DelayedCall(1.5f, delegate
                    {
                        itemTrue.SetDefault_TrueFalse();
                        itemFalse.SetDefault_TrueFalse();
                        itemTrue.imgBg.GetComponent<Button>().interactable = true;
                        itemFalse.imgBg.GetComponent<Button>().interactable = true;
                    });
                }
            });
            itemFalse.gameObject.SetActive(value: true);
            itemFalse.SetDefault_TrueFalse();
            itemFalse.imgBg.GetComponent<Button>().onClick.RemoveAllListeners();
            // Mirrors the itemTrue handler, with the roles of the two buttons swapped.
            itemFalse.imgBg.GetComponent<Button>().onClick.AddListener(delegate
            {
                itemTrue.imgBg.GetComponent<Button>().interactable = false;
                itemFalse.imgBg.GetComponent<Button>().interactable = false;
                if (itemFalse.bIsCorrect)
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_answer");
                    itemFalse.SetCorrect_TrueFalse();
                    itemTrue.SetDimmed_TrueFalse();
                    DOVirtual.DelayedCall(1f, delegate
                    {
                        RequestBookQuizAnswer(new CallbackEmptyParam(delegate
                        {
                            if (onCorrectQuiz != null)
                            {
                                onCorrectQuiz();
                            }
                        }));
                    });
                }
                else
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_wrong");
                    wrongCnt++;
                    itemFalse.SetWrong_TrueFalse();
                    DOVirtual.DelayedCall(1.5f, delegate
                    {
                        itemTrue.SetDefault_TrueFalse();
                        itemFalse.SetDefault_TrueFalse();
                        itemTrue.imgBg.GetComponent<Button>().interactable = true;
                        itemFalse.imgBg.GetComponent<Button>().interactable = true;
                    });
                }
            });
        }
    }
}
