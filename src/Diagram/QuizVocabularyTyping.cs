/*
 * Runs a spelling quiz in which the learner rebuilds a target word, or a space-separated phrase,
 * by picking shuffled tiles from a word bank into a row of slots. LoadQuiz(QuizQuestionDao) keeps
 * only the unanswered questions. CoLoadQuiz or CoLoadNextQuizList then lays out the slots and
 * tiles for the current question, and a reveal coroutine shows the tiles before unlocking input.
 * Each tile click goes through the handler installed by ConnectedWordBank, which fills the next
 * empty slot and judges the row once it is full. A correct row shows the answer box, plays its
 * audio and posts the result. A wrong row resets the slots, and the second wrong attempt reveals
 * the answer with a retry button. bIsLockInput, wordBank.bIsLockInput and curLetterIdx are shared
 * across all of these paths and must be kept in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using Lorleria;
using DG.Tweening;
using Lorleria.Http;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Diagram
{
    public class QuizVocabularyTyping : MonoBehaviour
    {
        /// <summary>
        /// Shows the question's direction text, or an empty string when the direction is null or
        /// empty.
        /// </summary>
        [SerializeField] TextMeshProUGUI textDirection;
        /// <summary>
        /// Pool of slot views indexed by position in the answer; the loaders index it directly, so
        /// it must hold at least as many entries as the longest answer has characters or words.
        /// </summary>
        public List<QuizVocabularyTypingItem> items = new List<QuizVocabularyTypingItem>();
        public WordBank wordBank;
        [SerializeField] private Button btnDeleteLetter;
        [SerializeField] private Button btnRetryQuiz;
        [SerializeField] private ImageLoader imageWord;
        [SerializeField] private TextMeshProUGUI textMeaning;
        [HideInInspector] public Button btnNextSubDiagram;
        public GameObject objLayoutLetter;
        public GameObject objLayoutCorrect;
        public DiagramTextBox correctTextBox;
        /// <summary>
        /// One entry per slot, either a single character or a whole word in phrase mode; its Count
        /// is compared with curLetterIdx to detect a full row.
        /// </summary>
        [SerializeField] private List<string> correctWordList = new List<string>();
        /// <summary>
        /// Questions not yet answered, filled by LoadQuiz(QuizQuestionDao) and read at
        /// curQuizDataitemIdx.
        /// </summary>
        [SerializeField] private List<QuizItemListDao> quizDataQuestionList = new List<QuizItemListDao>();
        [SerializeField] Transform tfContainer;
        [SerializeField] private CanvasGroup _canvasGroup;
        /// <summary>
        /// Played to the end by CoHoverAllItems before the tiles appear; an empty path skips that
        /// wait.
        /// </summary>
        private string _directionAudioPath = "";
        /// <summary>
        /// Raised after the correct answer's audio ends, right after the answer request is sent,
        /// without waiting for the server reply.
        /// </summary>
        public Action onCorrectQuiz;
        
        
        /// <summary>
        /// Question idx sent as questionIndex; distinct from each slot's own itemIdx.
        /// </summary>
        public int itemIdx = 0;
        /// <summary>
        /// Counts wrong full submissions for the current question; at 2 the answer is revealed, and
        /// the value is also reported to the server.
        /// </summary>
        public int wrongCnt = 0;
        public int totalItemCnt = 0;
        /// <summary>
        /// Set when a question loads; the gap to _endTime becomes studySec in the answer request.
        /// </summary>
        DateTime _startTime;
        DateTime _endTime;

        void Awake()
        {
            // Removes the slot just before curLetterIdx, the most recently filled one; with
            // nothing filled this passes -1, which ClickReturnLetterItem ignores.
            btnDeleteLetter.onClick.AddListener(() => { ClickReturnLetterItem(curLetterIdx - 1); });
        }

        /// <summary>
        /// Hides every slot and drops the cover image so a re-enabled view starts blank.
        /// </summary>
        void OnDisable()
        {
            foreach (var _item in items)
            {
                _item.gameObject.SetActive(false);
            }
            imageWord.DestroyCoverImg();
        }
        /// <summary>
        /// While true, tile clicks and deletions are ignored; loaders and result coroutines hold it
        /// until their work is done.
        /// </summary>
        [SerializeField] private bool bIsLockInput = false;

        /// <summary>
        /// Answer string after CheckCorrectWord, used to build slots and size the answer box.
        /// </summary>
        [SerializeField] private string correctWord;
        
        /// <summary>
        /// Position in quizDataQuestionList of the question on screen.
        /// </summary>
        public int curQuizDataitemIdx;

        /// <summary>
        /// Usable slot-row width, the container width minus 111, used for letter-slot sizing.
        /// </summary>
        private float maxWidth;

        /// <summary>
        /// Index of the next slot to fill; special slots are stepped over so it normally lands on a
        /// fillable slot.
        /// </summary>
        [SerializeField] private int curLetterIdx;

        /// <summary>
        /// Set while a correct or wrong result is being processed so a second evaluation cannot
        /// start on top of it.
        /// </summary>
        private bool bIsReturnWord;
        
        /// <summary>
        /// 단어 버튼 연결하기
        /// </summary>
        public void ConnectedWordBank()
        {
            Debug.Log($"QuizVocabularyTyping ConnetedWordBank");
            // The bank sets selectedWordItem and then calls this. Each call walks the slots from
            // index 0, recounting correct slots and rebuilding curLetterIdx, and drops the
            // selected tile into the first empty fillable slot.
            wordBank.onClickWordItem = () =>
            {
                if (bIsLockInput)
                {
                    // 입력 락이 설정되었을 경우 리턴.
                    return;
                }
                
                bIsLockInput = true;
                // The index and count are rebuilt on every click, so the walk must pass through
                // filled slots to reach the first empty one.
                curLetterIdx = 0;
                
                var cntCorrectLetter = 0;
              
                if (wordBank.selectedWordItem != null)
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_in");
                    wordBank.bIsLockInput = true;
                    // StopHovering stops every coroutine on this component, not only the tile
                    // hover effects.
                    StopHovering();
                    foreach (var _word in wordBank.words)
                    {
                        if (wordBank.selectedWordItem != _word)
                        {
                            _word.UnSelectedItem();
                        }
                    }
                    wordBank.selectedWordItem.SelectedItem(true);
                    foreach (var diagramTypingItem in items)
                    {
                        // Active slots run contiguously from index 0, so the first inactive one
                        // marks the end of the answer.
                        if (diagramTypingItem.gameObject.activeSelf == false)
                        {
                            break;
                        }
                        //예외 문자일 경우
                        if (diagramTypingItem.bIsSpecialLetter)
                        {
                            // Special slots never receive a tile and always count as correct.
                            cntCorrectLetter++;
                            curLetterIdx++;
                            continue;
                        }
                        if(diagramTypingItem.linkWordBankItem == null)
                        {
                            diagramTypingItem.linkWordBankItem = wordBank.selectedWordItem;
                            diagramTypingItem.SetLetter(diagramTypingItem.linkWordBankItem.strWord);
                            // A slot is correct when the text it now shows equals its expected
                            // letter.
                            diagramTypingItem.bIsCorrectLetter = diagramTypingItem.textLetter.text.Equals(diagramTypingItem.letter);
                            
                            if (diagramTypingItem.bIsCorrectLetter)
                            {
                                cntCorrectLetter++;
                            }

                            // Hiding the tile and clearing the selection keeps one tile from
                            // filling two slots.
                            wordBank.selectedWordItem.SetActiveItem(false);
                            wordBank.selectedWordItem = null;
                            curLetterIdx++;
                            
                            // If the next slot is special, the index steps past it so the
                            // highlight lands on a fillable slot. For slots a, special, b, filling
                            // slot 0 moves the index to 1 and then to 2, and the count gains 1 for
                            // the special slot.
                            if (items[curLetterIdx].bIsSpecialLetter)
                            {
                                cntCorrectLetter++;
                                curLetterIdx++;
                            }
                            // Slots after the placed one are not counted, so cntCorrectLetter
                            // reaches the slot count only when this placement completes the row.
                            break;
                        }
                        else if (diagramTypingItem.linkWordBankItem != null)
                        {
                            if (diagramTypingItem.bIsSpecialLetter)
                            {
                                cntCorrectLetter++;
                            }

                            if (diagramTypingItem.bIsCorrectLetter)
                            {
                                cntCorrectLetter++;
                            }
                            curLetterIdx++;
                            continue;
                        }
                    }
                }

                bIsLockInput = false;
                wordBank.bIsLockInput = false;
                Debug.Log($"onClickWordItem cntCorrectLetter  {cntCorrectLetter} curLetterIdx {curLetterIdx}");
                // The row is full when curLetterIdx reaches the slot count. For a 4-letter word
                // with 3 correct slots, the counts are 4 and 3, so WrongWord runs.
                if (correctWordList.Count == curLetterIdx)
                {
                    btnDeleteLetter.gameObject.SetActive(false);
                    if (correctWordList.Count == cntCorrectLetter)
                    {
                        btnRetryQuiz.gameObject.SetActive(false);
                        CorrectWord();
                    }
                    else
                    {
                        WrongWord();
                    }
                }
                else
                {
                    // Otherwise the next empty slot is highlighted for the following tile.
                    items[curLetterIdx].SetCurrentLetter();
                }
            };
        }

        /// <summary>
        /// 글자 지우기
        /// </summary>
        /// <param name="_idxBtn"></param>
        public void ClickReturnLetterItem(int _idxBtn)
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_close");
            
            // -1 arrives from the delete button when no slot is filled.
            if (_idxBtn < 0)
            {
                return;
            }

            // When the target is a special slot, the step goes back to the filled slot before it.
            if (items[_idxBtn].bIsSpecialLetter)
            {
                _idxBtn--;
            }
            
            Debug.Log($"ClickLetterItem  {_idxBtn} bIsLockInput {bIsLockInput}");
            // The lock is checked only after the index has been adjusted and logged.
            if (bIsLockInput)
            {
                return;
            }

            bIsLockInput = true;
            wordBank.bIsLockInput = true;
            StopHovering();
            
            Debug.Log($"ClickLetterItem  {_idxBtn}");

            var curButton = items[_idxBtn];

            // Only a slot linked to a tile can be cleared; the matching tile is found in the bank
            // and shown again.
            if (curButton.linkWordBankItem != null)
            {
                foreach (var bankItem in wordBank.words)
                {
                    if (bankItem == curButton.linkWordBankItem)
                    {
                        bankItem.SetActiveItem(true);
                        curButton.SetCurrentLetter();
                        curButton.bIsCorrectLetter = false;
                        curButton.linkWordBankItem = null;
                        // The slot currently highlighted as next goes back to default, and the
                        // index moves back one, or two if that lands on a special slot. With slots
                        // 0–2 filled and index 3, deleting slot 2 clears and highlights slot 2,
                        // resets slot 3, and sets the index to 2.
                        items[curLetterIdx].SetDefaultLetter();
                        curLetterIdx--;
                        if (items[curLetterIdx].bIsSpecialLetter)
                        {
                            curLetterIdx--;
                        }
                        break;
                    }
                }
            }

            // Any tile still active is unselected so no stale selection survives the deletion.
            foreach (var bankItem in wordBank.words)
            {
                if (bankItem.bIsActive == true)
                {
                    bankItem.UnSelectedItem();
                }
            }
            
            bIsLockInput = false;
            wordBank.bIsLockInput = false;
        }

        private void CorrectWord()
        {
            AppManager.Instance.StopEffectNoOneShot();
            Debug.Log($"ReturnWordData bIsReturnWord {bIsReturnWord} bIsLockInput {bIsLockInput}");
            // Stops a second correct result from starting while one is already being shown.
            if (bIsReturnWord == true)
            {
                return;
            }

            bIsReturnWord = true;
            // The string-named Stop/Start pair ends any running CoCorrectWord before a fresh one
            // starts.
            StopCoroutine("CoCorrectWord");
            StartCoroutine("CoCorrectWord");
        }

        private IEnumerator CoCorrectWord()
        {
            // Replaces the slot row with the answer box and removes the delete button.
            foreach (var item in items)
            {
                item.gameObject.SetActive(false);
            }
            btnDeleteLetter.gameObject.SetActive(false);
            correctTextBox.textWord.enableAutoSizing = false;
            correctTextBox.textWord.fontSize = 50f;
            correctTextBox.textSoundWord.fontSize = 50f;
            var minSize = 392f;
            // The box width is 30 per character plus 40, with a floor of 392. A 10-character word
            // gives 340, which rises to 392; a 15-character word gives 490.
            var width = ((correctWord.Length * 30) + 40);
            correctTextBox.GetComponent<LayoutElement>().minWidth = width > minSize ? width : minSize;
            // Waits one frame between setting the width and showing the answer layout.
            yield return null;
            objLayoutCorrect.SetActive(true);
            // Tapping the box replays the word. The button is disabled until playback ends, and
            // the reported length drives SoundBox.
            correctTextBox.GetComponent<Button>().onClick.RemoveAllListeners();
            correctTextBox.GetComponent<Button>().onClick.AddListener(() =>
            {
                correctTextBox.GetComponent<Button>().interactable = false;
                AppManager.Instance.StopEffectNoOneShot();
                AppManager.Instance.StopSound();
                AppManager.Instance.PlaySound(correctTextBox.audioPath, () =>
                {
                    correctTextBox.GetComponent<Button>().interactable = true;
                },
                    (soundLength) =>
                    {
                        correctTextBox.SoundBox(soundLength);
                    });    
            });
            correctTextBox.ForceCorrectWordData(false);
            // Input locks are released here, before the automatic playback below has finished.
            bIsLockInput = false;
            bIsReturnWord = false;
            wordBank.bIsLockInput = bIsLockInput;
            Debug.Log($"Exit ReturnWordData {bIsReturnWord}");
            correctTextBox.GetComponent<Button>().interactable = false;
            AppManager.Instance.StopEffectNoOneShot();
            AppManager.Instance.StopSound();
            // Plays the answer once automatically. When it ends, the answer is posted, and
            // onCorrectQuiz runs right after the request is sent.
            AppManager.Instance.PlaySound(correctTextBox.audioPath, () =>
            {
                correctTextBox.GetComponent<Button>().interactable = true;
                RequestBookQuizAnswer(() =>
                {
                    // The next button appears only when more questions remain. With 3 questions
                    // and index 2, 2 < 2 is false, so none is shown.
                    if (curQuizDataitemIdx < quizDataQuestionList.Count - 1)
                    {
                        btnNextSubDiagram.gameObject.SetActive(true);
                        AppManager.Instance.PlayEffect("sound_studycommon_sfx_next");
                        // Pops the next button up to 1.5× and back to normal size.
                        btnNextSubDiagram.transform.DOScale(Vector3.one * 1.5f, 0.1f).SetEase(Ease.OutBack).OnComplete(() =>
                        {
                            btnNextSubDiagram.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.InSine).OnComplete(() =>
                            {
                                
                            });
                        });
                        btnNextSubDiagram.GetComponent<Button>().onClick.RemoveAllListeners();
                        btnNextSubDiagram.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            AppManager.Instance.PlayEffect("sound_common_button_default_in");
                            // Advances to the next question and rebuilds the screen in a
                            // coroutine.
                            curQuizDataitemIdx++;
                            StartCoroutine("CoLoadNextQuizList");
                            btnNextSubDiagram.gameObject.SetActive(false);
                        });
                    }
                });
                if (onCorrectQuiz != null)
                { 
                    onCorrectQuiz.Invoke();
                }    
            },
                (soundLength) =>
                {
                    correctTextBox.SoundBox(soundLength);
                }); 
        }


        private void WrongWord()
        {
            // The wrong-answer sound plays even when the guard below returns early.
            AppManager.Instance.PlayEffectNoOneShot("sound_studycommon_sfx_wrong");
            Debug.Log($"ReturnWordData bIsReturnWord {bIsReturnWord} bIsLockInput {bIsLockInput}");
            if (bIsReturnWord == true)
            {
                return;
            }

            bIsReturnWord = true;
            // wrongCnt rises only when a new evaluation actually starts.
            wrongCnt++;
            StopCoroutine("CoWrongWord");
            StartCoroutine("CoWrongWord");

        }

        private IEnumerator CoWrongWord()
        {
            // Marks every visible slot as wrong and keeps that state on screen for one second.
            foreach (var _item in items)
            {
                if (_item.gameObject.activeSelf)
                {
                    _item.SetWrongLetter();
                }
            }
            
            yield return new WaitForSeconds(1f);
            // On the second wrong attempt, bIsReturnWord is cleared first so CorrectWord is not
            // blocked, and the answer is revealed. wrongCnt is not reset, so a later wrong try on
            // the same question reveals the answer again.
            if (wrongCnt >= 2)
            {
                bIsReturnWord = false;
                CorrectWord();
                btnRetryQuiz.gameObject.SetActive(true);
                btnRetryQuiz.onClick.RemoveAllListeners();
                // Retry rebuilds the slots from correctWordList, restores every visible tile and
                // highlights slot 0.
                btnRetryQuiz.onClick.AddListener(() =>
                {
                    objLayoutCorrect.SetActive(false);
                    for (int i = 0; i < correctWordList.Count; i++)
                    {
                        var wordItem = correctWordList[i].ToString();
                        var item = items[i];
                        item.itemIdx = i;
                        item.SetData(wordItem, i);
                        item.gameObject.SetActive(true);
                    }
                    foreach (var bankItem in wordBank.words)
                    {
                        if (bankItem.gameObject.activeSelf)
                        {
                            bankItem.SetActiveItem(true);
                            bankItem.rectTf.GetComponent<CanvasGroup>().alpha = 1f;
                            bankItem.HoverItem();
                            Debug.Log($" wordBank strWord {bankItem.strWord}  bIsLoadingComplete {bankItem.bIsLoadingComplete} ");
                        }
                    }
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");
                    curLetterIdx = 0;
                    items[curLetterIdx].SetCurrentLetter();
                    btnDeleteLetter.gameObject.SetActive(true);
                });
            }
            else
            {
                // On a first wrong attempt, fillable slots are cleared one per frame while special
                // slots keep their state. curLetterIdx is left as is because the click handler
                // recomputes it from slot 0.
                foreach (var item in items)
                {
                    //예외문자 여부 확인하고 예외문자는 넘어가주기
                    if (item.bIsSpecialLetter == true)
                    {
                        continue;
                    }
                    if (item.gameObject.activeSelf)
                    {
                        item.SetDefaultLetter();
                        item.bIsCorrectLetter = false;
                        item.linkWordBankItem = null;
                        yield return null;
                    }
                }

                // Every visible tile is shown and re-animated so it can be picked again.
                foreach(var bankItem in wordBank.words)
                {
                    if (bankItem.gameObject.activeSelf)
                    {
                        bankItem.SetActiveItem(true);
                        bankItem.rectTf.GetComponent<CanvasGroup>().alpha = 1f;
                        bankItem.HoverItem();
                        Debug.Log($" wordBank strWord {bankItem.strWord}  bIsLoadingComplete {bankItem.bIsLoadingComplete} ");
                    }
                }
                AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");
                btnDeleteLetter.gameObject.SetActive(true);
            }
            // Both branches end by releasing the locks and the result guard.
            bIsLockInput = false;
            bIsReturnWord = false;
            wordBank.bIsLockInput = bIsLockInput;
            Debug.Log($"Exit ReturnWordData {bIsReturnWord}");
        }
        
        
        
        public void LoadQuiz(QuizQuestionDao _quizData)
        {
            // The 111 deducted from the container width leaves the space the letter-size formula
            // divides between slots.
            maxWidth = tfContainer.GetComponent<RectTransform>().rect.width - 111f;
            // Input stays locked until a reveal coroutine releases it.
            bIsLockInput = true;
            _startTime = DateTime.Now;
            curLetterIdx = 0;
            wrongCnt = 0;
            // The view stays invisible until CoLoadQuiz sets its alpha.
            _canvasGroup.alpha = 0f;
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
            quizDataQuestionList.Clear();
            // Keeps items whose idx matches no entry in answerList, so already answered items are
            // skipped. 5 items with 2 answers leave 3 questions.
            for (int i = 0; i < _quizData.itemList.Count; i++)
            {
                var curItem = _quizData.itemList[i];
                bool b_Sucess = false;
                foreach (var sucessQuiz in _quizData.answerList)
                {
                    if (sucessQuiz.idx == curItem.idx)
                    {
                        b_Sucess = true;
                        break;
                    }
                }

                if (!b_Sucess)
                {
                    quizDataQuestionList.Add(curItem);
                }
                
            }

            
            // totalItemCnt is the number of questions left to answer, not the full item count.
            totalItemCnt = quizDataQuestionList.Count;
            curQuizDataitemIdx = 0;
        }

        public void LoadQuiz(QuizServerData _quizData)
        {
            maxWidth = tfContainer.GetComponent<RectTransform>().rect.width - 111f;
            // This loader builds one slot and one tile per character of the first quiz object's
            // word, leaves slot sizes as they were, and ends with CoHoverAllItems.
            bIsLockInput = false;
            wrongCnt = 0;
            _canvasGroup.alpha = 0f;
            wordBank.selectedWordItem = null;
            if (!string.IsNullOrEmpty(_quizData.direction))
            {
                textDirection.text = _quizData.direction;
            }
            else
            {
                textDirection.text = "";
            }
            foreach (QuizVocabularyTypingItem _item in items)
            {
                _item.gameObject.SetActive(false);
            }
            List<DiagramQuestionDao> rndWordList = new List<DiagramQuestionDao>();
            correctWord = _quizData.quizObjects[0].word;
            correctWordList.Clear();
            correctTextBox.textWord.enableAutoSizing = false;
            correctTextBox.textWord.fontSize = 50f;
            correctTextBox.textSoundWord.fontSize = 50f;
            correctTextBox.SetData(correctWord);
            correctTextBox.textWord.text = correctWord;
            correctTextBox.textSoundWord.text = correctWord;
            objLayoutLetter.SetActive(true);
            objLayoutCorrect.SetActive(false);
            // Every character gets a tile here, because this loop does not check the special flag.
            for (int i = 0; i < correctWord.Length; i++)
            {
                var corLetter = correctWord[i].ToString();
                correctWordList.Add(corLetter);
                var item = items[i];
                item.itemIdx = i;
                item.SetData(corLetter, i);
                item.gameObject.SetActive(true);

                var diagramWordDao = new DiagramQuestionDao();
                diagramWordDao.textId = item.id;
                diagramWordDao.word = item.letter;
                rndWordList.Add(diagramWordDao);

            }
            // Shuffling keeps tile order from matching the answer.
            rndWordList.Shuffle<DiagramQuestionDao>();
            wordBank.gameObject.SetActive(true);

            wordBank.SetWordData(rndWordList);
            StartCoroutine(CoHoverAllItems());
        }
        
        private string CheckCorrectWord(string _correctWord)
        {
            // Each "o’" (o followed by a right single quotation mark) becomes "ó"; other words
            // pass through unchanged.
            if (_correctWord.Contains("o’"))
            {
                _correctWord = _correctWord.Replace("o’", "ó");
            }

            return _correctWord;
        }

        public IEnumerator CoLoadQuiz()
        {
            // Clears slot flags left over from the previous word before SetData sets them again.
            foreach (QuizVocabularyTypingItem _item in items)
            {
                _item.bIsSpecialLetter = false;
                _item.bIsSelectedLetter = false;
                _item.gameObject.SetActive(false);
            }

            _canvasGroup.alpha = 1f;
            // The remaining questions are shuffled here, once; CoLoadNextQuizList does not
            // reshuffle, so the order is fixed from this point.
            quizDataQuestionList.Shuffle();
            yield return new WaitForEndOfFrame();
            imageWord.GetCoverImg(quizDataQuestionList[curQuizDataitemIdx].image, 1f);
            textMeaning.text = quizDataQuestionList[curQuizDataitemIdx].meaning;
            correctWord = CheckCorrectWord(quizDataQuestionList[curQuizDataitemIdx].word);
            correctWordList.Clear();
            correctTextBox.textWord.enableAutoSizing = false;
            correctTextBox.textWord.fontSize = 50f;
            correctTextBox.textSoundWord.fontSize = 50f;
            correctTextBox.SetData(correctWord);
            correctTextBox.textWord.text = correctWord;
            correctTextBox.textSoundWord.text = correctWord;
            correctTextBox.audioPath = quizDataQuestionList[curQuizDataitemIdx].audio;
            objLayoutLetter.SetActive(true);
            objLayoutCorrect.SetActive(false);

            // A word containing a space switches to phrase mode: one 180-wide slot and one tile
            // per space-separated word.
            if (correctWord.Contains(" "))
            {
                var correctWords = correctWord.Split(' ');
                List<DiagramQuestionDao> rndWordList = new List<DiagramQuestionDao>();
                
                for (int i = 0; i < correctWords.Length; i++)
                {
                    var corLetter = correctWords[i].ToString();
                    correctWordList.Add(corLetter);
                    var item = items[i];
                    item.itemIdx = i;
                    item.SetData(corLetter, i);
                    item.SetWidthSize(180f);
                    item.gameObject.SetActive(true);
                    // Slots that SetData marked as special get no tile.
                    if (item.bIsSpecialLetter == false)
                    {
                        var diagramWordDao = new DiagramQuestionDao();
                        diagramWordDao.textId = item.id;
                        diagramWordDao.word = item.letter;
                        rndWordList.Add(diagramWordDao);    
                    }
                }

                rndWordList.Shuffle<DiagramQuestionDao>();
                yield return new WaitForEndOfFrame();
                wordBank.gameObject.SetActive(true);

                wordBank.SetWordData(rndWordList);
            }
            else
            {
                List<DiagramQuestionDao> rndWordList = new List<DiagramQuestionDao>();
                // Letter mode splits the width across n slots with 20 between each pair, capped at
                // 100. With maxWidth 800, 5 letters give (800−80)/5 = 144, capped to 100; 10
                // letters give (800−180)/10 = 62.
                float itemSize = (maxWidth - (20f * (correctWord.Length - 1))) / correctWord.Length;
                if (itemSize >= 100)
                {
                    itemSize = 100;
                }
                Debug.Log($" maxWidth {maxWidth}  itemSize {itemSize} ");
                for (int i = 0; i < correctWord.Length; i++)
                {
                    var corLetter = correctWord[i].ToString();
                    correctWordList.Add(corLetter);
                    var item = items[i];
                    item.itemIdx = i;
                    item.SetData(corLetter, i);
                    item.SetSize(itemSize);
                    item.gameObject.SetActive(true);
                    if (item.bIsSpecialLetter == false)
                    {
                        var diagramWordDao = new DiagramQuestionDao();
                        diagramWordDao.textId = item.id;
                        diagramWordDao.word = item.letter;
                        rndWordList.Add(diagramWordDao);    
                    }
                }
                rndWordList.Shuffle<DiagramQuestionDao>();
                yield return new WaitForEndOfFrame();
                wordBank.gameObject.SetActive(true);

                wordBank.SetWordData(rndWordList);
            }
            
            // The tiles are revealed, and input unlocked, by CoHoverAllItems.
            StartCoroutine(CoHoverAllItems());
        } 
        
        public IEnumerator CoLoadNextQuizList()
        {
            // Resets the timer, the counters and the lock for the new question, then builds its
            // slots and tiles the same way CoLoadQuiz does.
            _startTime = DateTime.Now;
            curLetterIdx = 0;
            wrongCnt = 0;
            bIsLockInput = true;
            foreach (QuizVocabularyTypingItem _item in items)
            {
                _item.bIsSpecialLetter = false;
                _item.bIsSelectedLetter = false;
                _item.gameObject.SetActive(false);
            }
            yield return new WaitForEndOfFrame();
            imageWord.GetCoverImg(quizDataQuestionList[curQuizDataitemIdx].image, 1f);
            textMeaning.text = quizDataQuestionList[curQuizDataitemIdx].meaning;
            correctWord = CheckCorrectWord(quizDataQuestionList[curQuizDataitemIdx].word);
            correctWordList.Clear();
            correctTextBox.textWord.enableAutoSizing = false;
            correctTextBox.textWord.fontSize = 50f;
            correctTextBox.textSoundWord.fontSize = 50f;
            correctTextBox.SetData(correctWord);
            correctTextBox.textWord.text = correctWord;
            correctTextBox.textSoundWord.text = correctWord;
            correctTextBox.audioPath = quizDataQuestionList[curQuizDataitemIdx].audio;
            objLayoutLetter.SetActive(true);
            objLayoutCorrect.SetActive(false);
            if (correctWord.Contains(" "))
            {
                var correctWords = correctWord.Split(' ');
                List<DiagramQuestionDao> rndWordList = new List<DiagramQuestionDao>();
                
                for (int i = 0; i < correctWords.Length; i++)
                {
                    var corLetter = correctWords[i].ToString();
                    correctWordList.Add(corLetter);
                    var item = items[i];
                    item.itemIdx = i;
                    item.SetData(corLetter, i);
                    item.SetWidthSize(180f);
                    item.gameObject.SetActive(true);
                    if (item.bIsSpecialLetter == false)
                    {
                        var diagramWordDao = new DiagramQuestionDao();
                        diagramWordDao.textId = item.id;
                        diagramWordDao.word = item.letter;
                        rndWordList.Add(diagramWordDao);    
                    }
                }

                rndWordList.Shuffle<DiagramQuestionDao>();
                yield return new WaitForEndOfFrame();
                wordBank.gameObject.SetActive(true);

                wordBank.SetWordData(rndWordList);
            }
            else
            {
                List<DiagramQuestionDao> rndWordList = new List<DiagramQuestionDao>();
                float itemSize = (maxWidth - (20f * (correctWord.Length - 1))) / correctWord.Length;
                if (itemSize >= 100)
                {
                    itemSize = 100;
                }
                Debug.Log($" maxWidth {maxWidth}  itemSize {itemSize} ");
                for (int i = 0; i < correctWord.Length; i++)
                {
                    var corLetter = correctWord[i].ToString();
                    correctWordList.Add(corLetter);
                    var item = items[i];
                    item.itemIdx = i;
                    item.SetData(corLetter, i);
                    item.SetSize(itemSize);
                    item.gameObject.SetActive(true);
                    if (item.bIsSpecialLetter == false)
                    {
                        var diagramWordDao = new DiagramQuestionDao();
                        diagramWordDao.textId = item.id;
                        diagramWordDao.word = item.letter;
                        rndWordList.Add(diagramWordDao);    
                    }
                }
                rndWordList.Shuffle<DiagramQuestionDao>();
                yield return new WaitForEndOfFrame();
                wordBank.gameObject.SetActive(true);

                wordBank.SetWordData(rndWordList);
            }

            // New tiles start hidden, and any fade still running on them is killed so it cannot
            // override alpha 0.
            foreach (var bankItem in wordBank.words)
            {
                if (bankItem.gameObject.activeSelf)
                {
                    DOTween.Kill(bankItem.rectTf.GetComponent<CanvasGroup>());
                    bankItem.rectTf.GetComponent<CanvasGroup>().alpha = 0f;
                }
            }

            // Waits until the bank releases its own lock before revealing tiles.
            while (wordBank.bIsLockInput == true)
            {
                yield return new WaitForEndOfFrame();
            }
            // Tiles appear one at a time, 0.2 s apart; each waits for its content to finish
            // loading. No direction audio plays on this path.
            foreach (var bankItem in wordBank.words)
            {
                if (bankItem.gameObject.activeSelf)
                {
                    yield return new WaitForSeconds(0.2f);
                    while (bankItem.bIsLoadingComplete == false)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    bankItem.rectTf.GetComponent<CanvasGroup>().alpha = 1f;
                    bankItem.HoverItem();
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");
                    Debug.Log($" wordBank strWord {bankItem.strWord}  bIsLoadingComplete {bankItem.bIsLoadingComplete} ");
                }
            }
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");
            // Highlights slot 0 as the first to fill.
            items[curLetterIdx].SetCurrentLetter();
            btnDeleteLetter.gameObject.SetActive(true);

            yield return new WaitForFixedUpdate();
            // Input opens only after a fixed-update step, once the reveal has finished.
            bIsLockInput = false;
        } 
        
        public IEnumerator CoHoverAllItems()
        {
            // Hides the bank, waits for every visible tile to finish loading and sets each to
            // alpha 0, then fades the bank itself back in over 0.2 s.
            bIsLockInput = true;
            wordBank.canvasGroup.alpha = 0f;
            foreach (var bankItem in wordBank.words)
            {
                if (bankItem.gameObject.activeSelf)
                {
                    while (bankItem.bIsLoadingComplete == false)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    // Killing tweens on the tile's CanvasGroup stops an earlier fade from
                    // overwriting the alpha set next.
                    DOTween.Kill(bankItem.rectTf.GetComponent<CanvasGroup>());
                    bankItem.rectTf.GetComponent<CanvasGroup>().alpha = 0f;
                }
            }
            wordBank.canvasGroup.DOFade(1f, 0.2f);
            _canvasGroup.alpha = 1f;
            yield return new WaitForSeconds(0.2f);
            // When a direction clip exists, the reveal waits until it has played to the end.
            if (!string.IsNullOrEmpty(_directionAudioPath))
            {
                var _soundEnd = false;
                AppManager.Instance.PlaySound(_directionAudioPath, () =>
                {
                    _soundEnd = true;
                });
                while (!_soundEnd)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            while (wordBank.bIsLockInput == true)
            {
                yield return new WaitForEndOfFrame();
            }
            // Shows and animates each tile with 0.2 s between tiles, then highlights the current
            // slot and unlocks input.
            foreach (var bankItem in wordBank.words)
            {
                if (bankItem.gameObject.activeSelf)
                {
                    bankItem.rectTf.GetComponent<CanvasGroup>().alpha = 1f;
                    bankItem.HoverItem();
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");
                    yield return new WaitForSeconds(0.2f);
                }
            }
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");
            items[curLetterIdx].SetCurrentLetter();
            btnDeleteLetter.gameObject.SetActive(true);
            yield return new WaitForFixedUpdate();
            bIsLockInput = false;
        }

        public void StopHovering()
        {
            // Stops every coroutine on this component, including loaders and result coroutines,
            // and ends the hover animation on each visible tile.
            StopAllCoroutines();
            foreach (var bankItem in wordBank.words)
            {
                if (bankItem.gameObject.activeSelf)
                {
                    bankItem.StopHoverItem();
                }
            }
        }

        public void HoverTextBoxes()
        {
            // Only plays the list-select effect.
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select");
        }

        private void RequestBookQuizAnswer(CallbackEmptyParam _callback)
        {
            // Builds the answer request from the login access key, the selected book's quiz index,
            // this question's idx, the current item idx, wrongCnt, the raw item word (before
            // CheckCorrectWord) and the elapsed seconds.
            RequestDao requestDao = new RequestDao();
            requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            requestDao.quiz = new RequestBookQuizDao();
            requestDao.quiz.quizIndex = AppManager.Instance.selectedBookItemDao.quiz.quizIndex;
            requestDao.quiz.questionIndex = itemIdx;
            requestDao.quiz.itemIndex = quizDataQuestionList[curQuizDataitemIdx].idx;
            requestDao.quiz.wrongCount = wrongCnt;
            requestDao.quiz.value = quizDataQuestionList[curQuizDataitemIdx].word;
            _endTime = DateTime.Now;
            TimeSpan _studyTime = _endTime - _startTime;
            // Elapsed time is truncated, so 12.8 s is sent as 12.
            requestDao.quiz.studySec = (int)_studyTime.TotalSeconds;
            RequestManager.Instance
                .doPost(
                    Constants.urlBookStemQuizAnswer,
                    requestDao,
                    (HTTPResponse res, ResponseDao responseDao) =>
                    {
                        ResultDao _result = responseDao.result;
                        Debug.Log("<color=green>result resultMsg </color> : " + _result.message);
                        Debug.Log("<color=green>result resultCode</color> : " + _result.resultCode);
                        // The callback that shows the next button runs only when the result
                        // reports success; the error handler does nothing.
                        if (ResultDao.IsSucess(_result) == true)
                        {
                            _callback?.Invoke();
                        }
                    },
                    (HTTPRequest req, HTTPResponse res) => { });
        }
    }
}
