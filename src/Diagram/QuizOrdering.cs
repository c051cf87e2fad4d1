/*
 * Runs a sentence-ordering quiz in which each sentence has a target box in the correct order and a
 * matching item shown in shuffled order, and the player pairs an item with a box. The player can
 * pick the item first or the box first. Awake collects the child boxes and items and wires their
 * buttons. LoadQuiz fills the first N slots and shuffles how the items are displayed. The two
 * click handlers share selectedOrderingItem, selectedOrderingBox and bIsLockInput, and lock input
 * during each 0.5-second feedback delay. Once every item is hidden, CoCompleteQuestion plays each
 * box's audio in order, marks the quiz cleared and posts the result, and onCorrectQuiz runs only
 * after the server reports success.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using Lorleria;
using Lorleria.Http;

using TMPro;

using UnityEngine;
using UnityEngine.UI;


namespace Diagram
{
    /// <summary>
    /// ordering of diagram question
    /// </summary>
    public class QuizOrdering : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textDirection;
        [SerializeField] private CanvasGroup _canvasGroup;

        /// <summary>
        /// Awake appends one entry per child of tfContentsBox to whatever the serialized list
        /// already holds, so button index i addresses slot i only when the list starts empty.
        /// </summary>
        [SerializeField] private List<QuizOrderingBox> orderingBoxes = new List<QuizOrderingBox>();
        [SerializeField] private Transform tfContentsBox;
        /// <summary>
        /// Filled from tfContentsItem's children the same way as orderingBoxes, and indexed by the
        /// button index that ClickOrderingItem receives; the shuffle changes sibling order, never
        /// this list's order.
        /// </summary>
        [SerializeField] private List<QuizOrderingItem> orderingItems = new List<QuizOrderingItem>();
        [SerializeField] private Transform tfContentsItem;

        [SerializeField] private GameObject objCompletedIcon;

        /// <summary>
        /// The item the player has toggled on and that is waiting for a box; null when none is
        /// chosen.
        /// </summary>
        [SerializeField] private QuizOrderingItem selectedOrderingItem;
        /// <summary>
        /// The box picked first in the box-first flow; the next item click is placed into it
        /// straight away.
        /// </summary>
        [SerializeField] private QuizOrderingBox selectedOrderingBox;

        // 문항 방향 음성 파일
        private string _directionAudioPath = "";

        /// <summary>
        /// Set at the end of Awake; LoadQuiz defers itself through CoLoadQuiz while this is still
        /// false.
        /// </summary>
        private bool bIsInit;
        public Action onCorrectQuiz;
        /// <summary>
        /// Sent as questionIndex; only the QuizQuestionDao overload of LoadQuiz assigns it.
        /// </summary>
        public int itemIdx;
        /// <summary>
        /// Counts wrong placements since the last LoadQuiz and is submitted as wrongCount.
        /// </summary>
        public int wrongCnt;
        /// <summary>
        /// Paired with _endTime to compute the whole seconds reported as studySec.
        /// </summary>
        private DateTime _startTime;
        private DateTime _endTime;

        /// <summary>
        /// 문제 정답을 모두 맞추어 문제를 해결된 상태
        /// 화면이 리로드 되지 않는 이상 문제의 수정은 불가
        /// </summary>
        private bool bIsClearQuestion;
        /// <summary>
        /// 문제 데이터 로드 완료까지 입력 락
        /// </summary>
        private bool bIsLockInput;

        /// <summary>
        /// Both loops copy the loop counter into a fresh local before building the listener, so
        /// each button's lambda keeps its own index instead of sharing the final value of i.
        /// </summary>
        private void Awake()
        {
            for (var i = 0; i < tfContentsBox.childCount; i++)
            {
                var _idxBtn = i;

                var tfBtn = tfContentsBox.GetChild(i);

                orderingBoxes.Add(tfBtn.GetComponent<QuizOrderingBox>());

                var btn = tfBtn.GetComponent<Button>();
                btn.onClick.AddListener(() => { ClickOrderingBox(_idxBtn); });

                tfBtn.gameObject.SetActive(false);
            }

            for (var i = 0; i < tfContentsItem.childCount; i++)
            {
                var _idxBtn = i;

                var tfBtn = tfContentsItem.GetChild(i);

                orderingItems.Add(tfBtn.GetComponent<QuizOrderingItem>());

                var btn = tfBtn.GetComponent<Button>();
                btn.onClick.AddListener(() => { ClickOrderingItem(_idxBtn); });

                tfBtn.gameObject.SetActive(false);
            }

            bIsInit = true;
        }

        /// <summary>
        /// Checks bIsInit once per frame and then calls LoadQuiz again, which now passes its
        /// bIsInit check and completes the setup.
        /// </summary>
        private IEnumerator CoLoadQuiz(QuizServerData _quizData)
        {
            while (!bIsInit)
            {
                yield return new WaitForEndOfFrame();
            }

            LoadQuiz(_quizData);
        }
        private IEnumerator CoLoadQuiz(QuizQuestionDao _quizData)
        {
            while (!bIsInit)
            {
                yield return new WaitForEndOfFrame();
            }

            LoadQuiz(_quizData);
        }

        /// <summary>
        /// Resets per-question state and binds the question's sentences and audio. It relies on
        /// itemList.Count not exceeding the number of box children or item children, because slots
        /// are addressed directly by sentence index.
        /// </summary>
        public void LoadQuiz(QuizQuestionDao _quizData)
        {
            // 문제 데이터 로드 완료까지 입력 락
            bIsLockInput = true;

            bIsClearQuestion = false;

            _startTime = DateTime.Now;

            // 문제 인덱스 설정
            itemIdx = _quizData.idx;

            // 틀린문제 갯수 초기화
            wrongCnt = 0;

            _canvasGroup.alpha = 0;

            objCompletedIcon.SetActive(false);

            // 문제 방향 텍스트
            if (!string.IsNullOrEmpty(_quizData.question))
            {
                textDirection.text = _quizData.question;
            }
            else
            {
                textDirection.text = "";
            }

            _directionAudioPath = _quizData.questionAudio;

            // Everything above is safe to run twice, because the deferred retry repeats it before
            // going on to the slot setup below.
            if (!bIsInit)
            {
                StartCoroutine(CoLoadQuiz(_quizData));
                return;
            }

            selectedOrderingItem = null;

            foreach (var box in orderingBoxes)
            {
                box.gameObject.SetActive(false);
            }

            foreach (var item in orderingItems)
            {
                item.gameObject.SetActive(false);
            }

            // Sentence i goes to box i and to item i, so a shared index marks a correct pair. For
            // example, three sentences activate boxes 0 to 2 and items 0 to 2 and leave every
            // later slot hidden.
            var tfOrder = new List<Transform>();
            for (var i = 0; i < _quizData.itemList.Count; i++)
            {
                orderingBoxes[i].gameObject.SetActive(true);
                orderingBoxes[i].SetData(i, _quizData.itemList[i].sentence, _quizData.itemList[i].audio);

                orderingItems[i].gameObject.SetActive(true);
                orderingItems[i].SetData(i, _quizData.itemList[i].sentence);

                tfOrder.Add(orderingItems[i].transform);
            }

            // Only the transform list is shuffled. Moving each transform to the end in shuffled
            // order rebuilds the display order: shuffled [item2, item0, item1] ends with the
            // children laid out as item2, item0, item1.
            tfOrder.Shuffle();

            foreach (var tf in tfOrder)
            {
                tf.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Same setup built from plain example strings, with no sentence or direction audio. It
        /// does not touch itemIdx, so the later submission sends whatever index was stored before.
        /// </summary>
        public void LoadQuiz(QuizServerData _quizData)
        {
            bIsLockInput = false;

            bIsClearQuestion = false;

            _startTime = DateTime.Now;

            // 틀린문제 갯수 초기화
            wrongCnt = 0;

            _canvasGroup.alpha = 0;

            objCompletedIcon.SetActive(false);

            // 문제 방향 텍스트
            if (!string.IsNullOrEmpty(_quizData.question))
            {
                textDirection.text = _quizData.question;
            }
            else
            {
                textDirection.text = "";
            }

            _directionAudioPath = "";

            if (!bIsInit)
            {
                StartCoroutine(CoLoadQuiz(_quizData));
                return;
            }

            selectedOrderingItem = null;

            foreach (var box in orderingBoxes)
            {
                box.gameObject.SetActive(false);
            }

            foreach (var item in orderingItems)
            {
                item.gameObject.SetActive(false);
            }

            var tfOrder = new List<Transform>();
            for (var i = 0; i < _quizData.examples.Count; i++)
            {
                orderingBoxes[i].gameObject.SetActive(true);
                orderingBoxes[i].SetData(i, _quizData.examples[i], "");

                orderingItems[i].gameObject.SetActive(true);
                orderingItems[i].SetData(i, _quizData.examples[i]);

                tfOrder.Add(orderingItems[i].transform);
            }

            tfOrder.Shuffle();

            foreach (var tf in tfOrder)
            {
                tf.SetAsLastSibling();
            }

            // Shows the canvas and plays the intro hover sequence; it locks input right away, so
            // clearing the lock at the start of this method only lasts until then.
            StartCoroutine(CoHoverAllItems());
        }

        /// <summary>
        /// Handles a box click in one of three ways. After the quiz is cleared it replays that
        /// box's audio. With an item selected and this box not active, it tries the placement. With
        /// no item selected, it toggles this box as the box-first selection.
        /// </summary>
        public void ClickOrderingBox(int _idxBtn)
        {
            Debug.Log($"ClickOrderingBox  {_idxBtn}");

            if (bIsLockInput)
            {
                return;
            }

            // Stops every coroutine on this component, cutting short any hover animation.
            // CoCompleteQuestion keeps input locked while it runs, so a click returns before
            // reaching this line and cannot stop it.
            StopHovering();

            var _orderingBox = orderingBoxes[_idxBtn];

            // Once cleared, boxes only act as playback buttons: other box animations and app audio
            // stop first, then the reported sound length drives this box's SoundBox animation.
            if (bIsClearQuestion)
            {
                foreach (var box in orderingBoxes)
                {
                    box.StopSoundBox();
                }

                AppManager.Instance.StopSound();

                AppManager.Instance.PlaySound(_orderingBox.audioPath, null,
                    soundLength =>
                    {
                        _orderingBox.SoundBox(soundLength);
                    }
                );

                return;
            }

            // A box already filled with its correct word refuses any further placement.
            if (!_orderingBox.bIsActive && selectedOrderingItem != null)
            {
                // 정답유무 검색
                if (_orderingBox.bIsCorrectWord)
                {
                    return;
                }

                if (selectedOrderingItem == null)
                {
                    return;
                }

                AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_in", 0.5f);

                // Locks input until the delayed callback below finishes, so no click can change
                // the selection while the result is shown.
                bIsLockInput = true;

                _orderingBox.InputWordData(selectedOrderingItem.curWord);
                _orderingBox.SetCorrectBox();

                _orderingBox.SetOXObject(true);

                // This check reads bIsCorrectWord only after InputWordData and SetCorrectBox have
                // run on the new word.
                if (_orderingBox.bIsCorrectWord)
                {
                    AppManager.Instance.PlayEffectNoOneShot("sound_studycommon_sfx_answer", 0.5f);

                    // After 0.5 seconds the placed item is hidden. DeactiveOrderingItem needs
                    // selectedOrderingItem, which this branch leaves set. The quiz counts as
                    // complete when no item object is still active; for example, the third correct
                    // placement out of three hides the last item.
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        _orderingBox.SetOXObject(false);

                        DeactiveOrderingItem();

                        // 모든 아이템 선택하여 모든 문항을 맞췄는지 검색
                        var isCompleted = true;
                        foreach (var item in orderingItems)
                        {
                            if (item.gameObject.activeSelf)
                            {
                                isCompleted = false;
                            }
                        }

                        objCompletedIcon.SetActive(isCompleted);

                        if (isCompleted)
                        {
                            CompleteQuestion();
                        }
                        else
                        {
                            bIsLockInput = false;
                        }
                    });
                }
                else
                {
                    // The selection is cleared at once. After the delay the word comes back:
                    // box.curWord still holds the word just placed, so ReturnOrderingItem can find
                    // its item before ReturnWordData empties the box.
                    wrongCnt += 1;

                    selectedOrderingItem = null;
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        AppManager.Instance.PlayEffect("sound_studycommon_sfx_wrong", 0.5f);

                        ReturnOrderingItem(_orderingBox.curWord);
                        _orderingBox.ReturnWordData();
                        _orderingBox.SetOXObject(false);

                        foreach (var item in orderingItems)
                        {
                            item.SelectedItem(false);
                        }

                        bIsLockInput = false;
                    });
                }
            }
            else
            {
                // Box-first flow, reached only when no item is selected. A click on an active box
                // while an item is selected also lands in this else branch and does nothing.
                if (selectedOrderingItem == null)
                {
                    if (_orderingBox.bIsCorrectWord)
                    {
                        return;
                    }

                    _orderingBox.SetActiveBox(!_orderingBox.bIsActive);
                    // Activating a box switches off every other box not yet correctly filled and
                    // clears all item highlights, so only one box waits for an item at a time.
                    selectedOrderingBox = (_orderingBox.bIsActive) ? _orderingBox : null;

                    if (_orderingBox.bIsActive)
                    {
                        AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select", 0.5f);

                        foreach (var box in orderingBoxes)
                        {
                            if (box != _orderingBox)
                            {
                                if (!box.bIsCorrectWord)
                                {
                                    box.SetActiveBox(false);
                                }
                            }
                        }

                        foreach (var item in orderingItems)
                        {
                            item.SelectedItem(false);
                        }

                        StartCoroutine(CoHoverItems());
                    }
                    else
                    {
                        AppManager.Instance.PlayEffect("sound_studycommon_sfx_tab", 0.5f);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the clicked item. If a box was picked first, the placement happens at once using
        /// selectedOrderingBox; otherwise the boxes are highlighted to prompt the next step.
        /// </summary>
        public void ClickOrderingItem(int _idxBtn)
        {
            if (bIsLockInput)
            {
                return;
            }

            Debug.Log($"ClickOrderingItem  {_idxBtn}");

            StopHovering();

            var _orderingItem = orderingItems[_idxBtn];
            // Clicking a different item while one is selected flips the new item on and makes it
            // the selection; OnClickItem then refreshes the visual state of every item against the
            // clicked index.
            _orderingItem.bIsSelected = !_orderingItem.bIsSelected;
            selectedOrderingItem = (_orderingItem.bIsSelected) ? _orderingItem : null;

            if (!_orderingItem.bIsSelected)
            {
                AppManager.Instance.PlayEffect("sound_studycommon_sfx_tab", 0.5f);

                for (var i = 0; i < orderingItems.Count; i++)
                {
                    orderingItems[i].OnClickItem(false);
                }
            }
            else
            {
                for (var i = 0; i < orderingItems.Count; i++)
                {
                    orderingItems[i].OnClickItem(_idxBtn == i);
                }

                if (selectedOrderingBox != null)
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_in", 0.5f);

                    bIsLockInput = true;

                    selectedOrderingBox.InputWordData(selectedOrderingItem.curWord);
                    selectedOrderingBox.SetCorrectBox();

                    selectedOrderingBox.SetOXObject(true);

                    if (selectedOrderingBox.bIsCorrectWord)
                    {
                        AppManager.Instance.PlayEffectNoOneShot("sound_studycommon_sfx_answer", 0.5f);

                        // The delayed callback reads the selectedOrderingBox field rather than a
                        // local copy, which stays correct because input is locked until the
                        // callback finishes.
                        DOVirtual.DelayedCall(0.5f, () =>
                        {
                            selectedOrderingBox.SetOXObject(false);
                            selectedOrderingBox = null;

                            DeactiveOrderingItem();

                            // 모든 아이템 선택하여 모든 문항을 맞췄는지 검색
                            var isCompleted = true;
                            foreach (var item in orderingItems)
                            {
                                if (item.gameObject.activeSelf)
                                {
                                    isCompleted = false;
                                }
                            }

                            objCompletedIcon.SetActive(isCompleted);

                            if (isCompleted)
                            {
                                CompleteQuestion();
                            }
                            else
                            {
                                bIsLockInput = false;
                            }
                        });
                    }
                    else
                    {
                        wrongCnt += 1;

                        selectedOrderingItem = null;
                        DOVirtual.DelayedCall(0.5f, () =>
                        {
                            AppManager.Instance.PlayEffect("sound_studycommon_sfx_wrong", 0.5f);

                            // The box's word is read after the delay, and the field is cleared
                            // afterwards so the next item click does not place into this box
                            // again.
                            ReturnOrderingItem(selectedOrderingBox.curWord);
                            selectedOrderingBox.ReturnWordData();
                            selectedOrderingBox.SetOXObject(false);
                            selectedOrderingBox = null;

                            foreach (var item in orderingItems)
                            {
                                item.SelectedItem(false);
                            }

                            bIsLockInput = false;
                        });
                    }
                }
                else
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select", 0.5f);

                    StartCoroutine(CoHoverBoxes());
                }
            }
        }

        /// <summary>
        /// Re-enables every item whose word id matches the returned word and deselects all items.
        /// If two items share an id, both come back.
        /// </summary>
        public void ReturnOrderingItem(DiagramWordItem _word)
        {
            foreach (var item in orderingItems)
            {
                if (item.curWord.strTextBoxId == _word.strTextBoxId)
                {
                    item.SetActiveItem(true);
                }

                item.SelectedItem(false);
            }
        }

        /// <summary>
        /// Requires selectedOrderingItem to be set. It hides that item, which is how a correct
        /// placement removes it from the pool, then clears the selection and every highlight.
        /// </summary>
        public void DeactiveOrderingItem()
        {
            selectedOrderingItem.gameObject.SetActive(false);
            selectedOrderingItem = null;

            foreach (var item in orderingItems)
            {
                item.SelectedItem(false);
            }
        }

        /// <summary>
        /// Intro sequence: 0.2 s wait, show the canvas, another 0.2 s wait, then play the direction
        /// audio and wait for its end callback. After that it highlights each unfilled visible box
        /// and then each visible item, 0.2 s apart. With three sentences that makes six steps,
        /// about 1.2 s after the audio.
        /// </summary>
        public IEnumerator CoHoverAllItems()
        {
            // 음성 재생 중에는 입력 락
            bIsLockInput = true;

            yield return new WaitForSeconds(0.2f);
            _canvasGroup.alpha = 1;

            yield return new WaitForSeconds(0.2f);

            // 문제 방향 음성 재생
            if (!string.IsNullOrEmpty(_directionAudioPath))
            {
                var _soundEnd = false;
                AppManager.Instance.PlaySound(
                    _directionAudioPath,
                    () =>
                    {
                        _soundEnd = true;
                    },
                    null);

                while (!_soundEnd)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            foreach (var box in orderingBoxes)
            {
                if (box.gameObject.activeSelf)
                {
                    if (!box.bIsCorrectWord)
                    {
                        box.HoverBox();
                        AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);
                        yield return new WaitForSeconds(0.2f);
                    }
                }
            }

            var _idx = 0;
            // Walks the item container's children instead of orderingItems, so the highlights
            // follow the shuffled order shown on screen.
            for (var i = 0; i < tfContentsItem.childCount; i++)
            {
                var _item = tfContentsItem.GetChild(i).GetComponent<QuizOrderingItem>();

                if (_item.gameObject.activeSelf)
                {
                    _item.HoverItem();
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);
                    yield return new WaitForSeconds(0.2f);

                    _idx++;
                }
            }

            yield return new WaitForFixedUpdate();

            bIsLockInput = false;
        }

        /// <summary>
        /// Also resets the hover visuals on every visible item and box, because stopping the
        /// coroutines alone leaves them wherever they were.
        /// </summary>
        public void StopHovering()
        {
            StopAllCoroutines();

            foreach (var item in orderingItems)
            {
                if (item.gameObject.activeSelf)
                {
                    item.StopHoverItem();
                }
            }

            foreach (var box in orderingBoxes)
            {
                if (box.gameObject.activeSelf)
                {
                    box.StopHoverBox();
                }
            }
        }

        /// <summary>
        /// Highlights every visible item together under a single sound, unlike the staggered intro;
        /// used after a box is picked first.
        /// </summary>
        private IEnumerator CoHoverItems()
        {
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);

            for (var i = 0; i < tfContentsItem.childCount; i++)
            {
                var _item = tfContentsItem.GetChild(i).GetComponent<QuizOrderingItem>();

                if (_item.gameObject.activeSelf)
                {
                    _item.HoverItem();
                }
            }

            yield return new WaitForFixedUpdate();
        }

        /// <summary>
        /// Highlights the boxes that are still open, under a single sound, once an item is picked
        /// first.
        /// </summary>
        private IEnumerator CoHoverBoxes()
        {
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);

            foreach (var box in orderingBoxes)
            {
                if (box.gameObject.activeSelf)
                {
                    if (!box.bIsCorrectWord)
                    {
                        box.HoverBox();
                    }
                }
            }

            yield return new WaitForFixedUpdate();
        }

        private void CompleteQuestion()
        {
            StartCoroutine(CoCompleteQuestion());
        }

        /// <summary>
        /// First waits for the correct-answer effect to finish. Then it plays each visible box's
        /// audio in list order, which is the correct sentence order, waiting for each end callback
        /// plus 0.5 s. Only then does it mark the quiz cleared and submit.
        /// </summary>
        private IEnumerator CoCompleteQuestion()
        {
            // 각 예문음성 재생 끝날때까지 입력 락
            bIsLockInput = true;

            while (AppManager.Instance.activeEffectNoOneShot.isPlaying)
            {
                yield return null;
            }

            AppManager.Instance.StopSound();

            for (var i = 0; i < orderingBoxes.Count; i++)
            {
                var _orderingBox = orderingBoxes[i];

                if (_orderingBox.gameObject.activeSelf)
                {
                    var _soundEnd = false;
                    AppManager.Instance.PlaySound(_orderingBox.audioPath,
                        () =>
                        {
                            _soundEnd = true;
                        },
                        soundLength =>
                        {
                            _orderingBox.SoundBox(soundLength);
                        }
                    );

                    while (!_soundEnd)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    yield return new WaitForSeconds(0.5f);
                }
            }

            bIsClearQuestion = true;

            // onCorrectQuiz runs inside the response callback, so it can fire after input has
            // already been unlocked below.
            RequestBookQuizAnswer(() =>
            {
                if (onCorrectQuiz != null)
                {
                    onCorrectQuiz();
                }
            });

            bIsLockInput = false;
        }

        /// <summary>
        /// 일간학습 퀴즈 정답 제출
        /// </summary>
        private void RequestBookQuizAnswer(CallbackEmptyParam _callback)
        {
            // Builds the answer payload from the login access key, the selected book's quiz index,
            // itemIdx, wrongCnt and a fixed value string.
            var requestDao = new RequestDao();
            requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            requestDao.quiz = new RequestBookQuizDao();
            requestDao.quiz.quizIndex = AppManager.Instance.selectedBookItemDao.quiz.quizIndex;
            requestDao.quiz.questionIndex = itemIdx;
            requestDao.quiz.wrongCount = wrongCnt;
            requestDao.quiz.value = "Ordering Complete";

            _endTime = DateTime.Now;

            TimeSpan elapsed = (_endTime - _startTime);

            // The cast truncates toward zero, so 65.7 elapsed seconds are reported as 65.
            requestDao.quiz.studySec = (int)elapsed.TotalSeconds;

            RequestManager.Instance.doPost(Constants.urlBookStemQuizAnswer,
                requestDao,
                (res, responseDao) =>
                {
                    var result = responseDao.result;
                        
                    Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                    Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);

                    // The callback runs only on a success result. The error handler is empty, so a
                    // failed request leaves onCorrectQuiz uncalled.
                    if (ResultDao.IsSucess(result))
                    {
                        if (_callback != null)
                        {
                            _callback();
                        }
                    }
                },
                (req, res) =>
                {
                });
        }
    }
}
