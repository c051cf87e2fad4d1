/*
 * Shows one of seven quiz panels for a given question, or none if the question's type matches no
 * branch, and passes that panel's completion up to this object. Awake gathers the panels into a
 * list. Each LoadQuiz overload hides them all, picks a panel from the question's type string (and,
 * in the QuizQuestionDao overload, from its category when the type is "VocabularyP"), and hands it
 * the shared word bank and next button where that panel takes them. It then loads the data and
 * points the panel's onCorrectQuiz at this object's onCorrectQuiz. The QuizQuestionDao overload
 * also stores a start routine in onStartAction for the caller to run later. CheckCompleteVocaType
 * then reports whether the vocabulary question for a category is finished, from either the panel's
 * item state or a count the caller supplies.
 */
using Lorleria.Http;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram
{
    public class QuizObject : MonoBehaviour
    {
        /// <summary>
        /// Shared by the vocabulary, match and typing panels, and assigned to whichever of them is
        /// being loaded before its LoadQuiz runs. It is not in listQuizType, so the hide loops
        /// leave its visibility alone and each branch sets it explicitly.
        /// </summary>
        public WordBank wordBank;

        [SerializeField]
        private QuizVocabulary quizVocabulary;

        [SerializeField]
        private QuizVocabularyMatch quizVocabularyMatch;

        [SerializeField]
        private QuizVocabularySelect quizVocabularySelect;

        [SerializeField]
        private QuizVocabularyTyping quizVocabularyTyping;

        [SerializeField]
        private QuizVocabularySound quizVocabularySound;

        public QuizComprehension quizComprehensionCheck;

        [SerializeField]
        private QuizOrdering quizOrdering;

        /// <summary>
        /// Outer completion callback. Each panel gets a lambda that reads this field when the panel
        /// fires, not when LoadQuiz runs, so a handler assigned here after loading still receives
        /// the event; a null field is skipped by the null-conditional invoke.
        /// </summary>
        public Action onCorrectQuiz;
        
        /// <summary>
        /// Filled with the seven panel GameObjects in Awake; both LoadQuiz overloads walk it to
        /// hide every panel before showing the chosen one.
        /// </summary>
        private List<GameObject> listQuizType = new List<GameObject>();
        /// <summary>
        /// Set only by the QuizQuestionDao overload, to start the chosen panel's coroutine. This
        /// class never invokes it, so the caller decides when the quiz starts. A type or category
        /// that matches no branch leaves the previous value in place.
        /// </summary>
        public Action onStartAction;

        /// <summary>
        /// Hidden from the Inspector, so it has to be assigned in code before a "VocabularyP"
        /// question is loaded; those branches hand it to the panel and dereference it at once to
        /// hide it.
        /// </summary>
        [HideInInspector]
        public Button btnNextSubDiagram;
        /// <summary>
        /// Clears first so each panel is listed once even if Awake runs again. Every serialized
        /// panel reference must be set, because reading gameObject from an unassigned one throws
        /// here.
        /// </summary>
        private void Awake()
        {
            listQuizType.Clear();
            listQuizType.Add(quizVocabulary.gameObject);
            listQuizType.Add(quizVocabularyMatch.gameObject);
            listQuizType.Add(quizVocabularySelect.gameObject);
            listQuizType.Add(quizVocabularyTyping.gameObject);
            listQuizType.Add(quizVocabularySound.gameObject);
            listQuizType.Add(quizComprehensionCheck.gameObject);
            listQuizType.Add(quizOrdering.gameObject);
        }
        /// <summary>
        /// Matches quizType exactly and case-sensitively; the matching branch activates its panel,
        /// loads it and wires its completion callback. A type that matches no branch leaves all
        /// seven panels hidden and the word bank as it was, and loads nothing.
        /// </summary>
        public void LoadQuiz(QuizServerData _quizData)
        {
            // Hiding every panel first means switching from one question type to another never
            // leaves the previous panel visible.
            foreach (var item in listQuizType)
            {
                item.gameObject.SetActive(false);
            }

            Debug.Log("LoadQuiz " + _quizData.quizType);
            if (_quizData.quizType == "Vocabulary")
            {
                // The word bank is handed over before LoadQuiz and ConnectedWordBank, so both
                // calls see the shared instance.
                quizVocabulary.wordBank = wordBank;
                quizVocabulary.gameObject.SetActive(true);
                wordBank.gameObject.SetActive(true);
                quizComprehensionCheck.gameObject.SetActive(false);
                quizOrdering.gameObject.SetActive(false);
                quizVocabulary.LoadQuiz(_quizData);
                // Assigning with = replaces any handler left on the panel from an earlier
                // question, so handlers from repeated loads do not pile up.
                quizVocabulary.onCorrectQuiz = () =>
                {
                    Debug.Log("onCorrectQuiz  " + _quizData.quizType);
                    onCorrectQuiz?.Invoke();
                };
                quizVocabulary.ConnectedWordBank();
            }
            else if (_quizData.quizType == "Vocabulary Match")
            {
                quizVocabularyMatch.wordBank = wordBank;
                quizVocabularyMatch.gameObject.SetActive(true);
                wordBank.gameObject.SetActive(true);

                quizVocabularyMatch.LoadQuiz(_quizData);
                quizVocabularyMatch.onCorrectQuiz = () =>
                {
                    Debug.Log("onCorrectQuiz  " + _quizData.quizType);
                    onCorrectQuiz?.Invoke();
                };
                quizVocabularyMatch.ConnectedWordBank();
            }
            else if (_quizData.quizType == "Vocabulary Select Picture")
            {
                // The picture and word variants share one panel; bPictureType is set before
                // LoadQuiz so the load runs in the chosen mode. The word bank is hidden because
                // this panel is never given it.
                quizVocabularySelect.bPictureType = true;
                quizVocabularySelect.gameObject.SetActive(true);
                wordBank.gameObject.SetActive(false);
                quizVocabularySelect.LoadQuiz(_quizData);
                quizVocabularySelect.onCorrectQuiz = () =>
                {
                    Debug.Log("onCorrectQuiz  " + _quizData.quizType);
                    onCorrectQuiz?.Invoke();
                };
            }
            else if (_quizData.quizType == "Vocabulary Select Word")
            {
                quizVocabularySelect.bPictureType = false;
                quizVocabularySelect.gameObject.SetActive(true);
                wordBank.gameObject.SetActive(false);
                quizVocabularySelect.LoadQuiz(_quizData);
                quizVocabularySelect.onCorrectQuiz = () =>
                {
                    Debug.Log("onCorrectQuiz  " + _quizData.quizType);
                    onCorrectQuiz?.Invoke();
                };
            }
            else if (_quizData.quizType == "Vocabulary Typing")
            {
                quizVocabularyTyping.wordBank = wordBank;
                quizVocabularyTyping.gameObject.SetActive(true);
                wordBank.gameObject.SetActive(true);
                quizVocabularyTyping.LoadQuiz(_quizData);
                quizVocabularyTyping.onCorrectQuiz = () =>
                {
                    Debug.Log("onCorrectQuiz  " + _quizData.quizType);
                    onCorrectQuiz?.Invoke();
                };
                quizVocabularyTyping.ConnectedWordBank();
            }
            else if (_quizData.quizType == "Vocabulary Sound")
            {
                // The sound panel is not given the word bank, so the bank is hidden for this type.
                quizVocabularySound.gameObject.SetActive(true);
                wordBank.gameObject.SetActive(false);
                quizVocabularySound.LoadQuiz(_quizData);
                quizVocabularySound.onCorrectQuiz = () =>
                {
                    Debug.Log("onCorrectQuiz  " + _quizData.quizType);
                    onCorrectQuiz?.Invoke();
                };
            }
            else if (_quizData.quizType == "Comprehension Check" ||
                _quizData.quizType == "TrueFalse")
            {
                // Comprehension and true/false questions both go to the same panel.
                quizVocabulary.gameObject.SetActive(false);
                quizComprehensionCheck.gameObject.SetActive(true);
                quizOrdering.gameObject.SetActive(false);
                wordBank.gameObject.SetActive(false);
                quizComprehensionCheck.LoadQuiz(_quizData);
                quizComprehensionCheck.onCorrectQuiz = () =>
                {
                    Debug.Log("onCorrectQuiz  " + _quizData.quizType);
                    onCorrectQuiz?.Invoke();
                };
            }
            else if (_quizData.quizType == "Ordering")
            {
                quizVocabulary.gameObject.SetActive(false);
                quizComprehensionCheck.gameObject.SetActive(false);
                quizOrdering.gameObject.SetActive(true);
                wordBank.gameObject.SetActive(false);
                quizOrdering.LoadQuiz(_quizData);
                quizOrdering.onCorrectQuiz = () =>
                {
                    Debug.Log("onCorrectQuiz  " + _quizData.quizType);
                    onCorrectQuiz?.Invoke();
                };
            }
        }

        /// <summary>
        /// The type is trimmed and compared exactly for "Vocabulary" and "VocabularyP", while the
        /// comprehension and ordering checks use Contains, so " TrueFalse " or "Ordering 2" still
        /// match. Unlike the other overload, each branch here also sets onStartAction, and the
        /// CanvasGroup alpha is set to 1 at the end whatever the type.
        /// </summary>
        public void LoadQuiz(QuizQuestionDao _quizData)
        {
            foreach (var item in listQuizType)
            {
                item.gameObject.SetActive(false);
            }

            if (_quizData.type.Trim().Equals("Vocabulary"))
            {
                quizVocabulary.wordBank = wordBank;
                quizVocabulary.gameObject.SetActive(true);
                wordBank.gameObject.SetActive(true);

                // The coroutine is started on this QuizObject rather than on the panel, so it runs
                // under this component's lifetime; the lambda captures _quizData only for logging.
                onStartAction = () =>
                {
                    Debug.Log("onStartQuizAction  " + _quizData.type);
                    StartCoroutine(quizVocabulary.CoHoverAllItems());
                };

                quizVocabulary.LoadQuiz(_quizData);
                quizVocabulary.onCorrectQuiz = () =>
                {
                    Debug.Log("onCorrectQuiz  " + _quizData.type);
                    onCorrectQuiz?.Invoke();
                };
                quizVocabulary.ConnectedWordBank();
            }
            else if (_quizData.type.Trim().Equals("VocabularyP"))
            {
                Debug.Log("type " + _quizData.type + " category " + _quizData.category);
                // Category is matched exactly and case-sensitively, so "b" loads nothing here even
                // though CheckCompleteVocaType accepts it. Category must not be null, because
                // Equals is called on it. Letters other than B, C, D, E, F and S leave every panel
                // hidden.
                if (_quizData.category.Equals("B"))
                {
                    // The next button is handed to the panel and hidden at once, and any later
                    // re-showing is left to the panel that now holds it.
                    quizVocabularyMatch.btnNextSubDiagram = btnNextSubDiagram;
                    quizVocabularyMatch.btnNextSubDiagram.gameObject.SetActive(false);

                    quizVocabularyMatch.wordBank = wordBank;
                    quizVocabularyMatch.gameObject.SetActive(true);
                    wordBank.gameObject.SetActive(true);
                    onStartAction = () =>
                    {
                        Debug.Log("onStartQuizAction  " + _quizData.type);
                        StartCoroutine(quizVocabularyMatch.CoHoverAllItems());
                    };
                    quizVocabularyMatch.LoadQuiz(_quizData);
                    quizVocabularyMatch.onCorrectQuiz = () =>
                    {
                        Debug.Log("onCorrectQuiz  " + _quizData.category);
                        onCorrectQuiz?.Invoke();
                    };
                    quizVocabularyMatch.ConnectedWordBank();
                }
                else if (_quizData.category.Equals("C"))
                {
                    quizVocabularySelect.btnNextSubDiagram = btnNextSubDiagram;
                    quizVocabularySelect.btnNextSubDiagram.gameObject.SetActive(false);

                    // Category C loads the select panel in picture mode and D loads it in word
                    // mode; both start through CoLoadQuiz rather than a hover routine.
                    quizVocabularySelect.bPictureType = true;
                    quizVocabularySelect.gameObject.SetActive(true);
                    wordBank.gameObject.SetActive(false);
                    onStartAction = () =>
                    {
                        Debug.Log("onStartQuizAction  " + _quizData.type);
                        StartCoroutine(quizVocabularySelect.CoLoadQuiz());
                    };
                    quizVocabularySelect.LoadQuiz(_quizData);
                    quizVocabularySelect.onCorrectQuiz = () =>
                    {
                        Debug.Log("onCorrectQuiz  " + _quizData.category);
                        onCorrectQuiz?.Invoke();
                    };
                }
                else if (_quizData.category.Equals("D"))
                {
                    quizVocabularySelect.btnNextSubDiagram = btnNextSubDiagram;
                    quizVocabularySelect.btnNextSubDiagram.gameObject.SetActive(false);

                    quizVocabularySelect.bPictureType = false;
                    quizVocabularySelect.gameObject.SetActive(true);
                    wordBank.gameObject.SetActive(false);
                    onStartAction = () =>
                    {
                        Debug.Log("onStartQuizAction  " + _quizData.type);
                        StartCoroutine(quizVocabularySelect.CoLoadQuiz());
                    };
                    quizVocabularySelect.LoadQuiz(_quizData);
                    quizVocabularySelect.onCorrectQuiz = () =>
                    {
                        Debug.Log("onCorrectQuiz  " + _quizData.category);
                        onCorrectQuiz?.Invoke();
                    };
                }
                else if (_quizData.category.Equals("E"))
                {
                    // Categories E and S run the same typing setup, and CheckCompleteVocaType
                    // treats them alike as well.
                    quizVocabularyTyping.btnNextSubDiagram = btnNextSubDiagram;
                    quizVocabularyTyping.btnNextSubDiagram.gameObject.SetActive(false);

                    quizVocabularyTyping.wordBank = wordBank;
                    quizVocabularyTyping.gameObject.SetActive(true);
                    wordBank.gameObject.SetActive(true);
                    onStartAction = () =>
                    {
                        Debug.Log("onStartQuizAction  " + _quizData.type);
                        StartCoroutine(quizVocabularyTyping.CoLoadQuiz());
                    };
                    quizVocabularyTyping.LoadQuiz(_quizData);
                    quizVocabularyTyping.onCorrectQuiz = () =>
                    {
                        Debug.Log("onCorrectQuiz  " + _quizData.category);
                        onCorrectQuiz?.Invoke();
                    };
                    quizVocabularyTyping.ConnectedWordBank();
                }
                else if (_quizData.category.Equals("F"))
                {
                    // Category F uses the sound panel without the word bank.
                    quizVocabularySound.btnNextSubDiagram = btnNextSubDiagram;
                    quizVocabularySound.btnNextSubDiagram.gameObject.SetActive(false);

                    quizVocabularySound.gameObject.SetActive(true);
                    wordBank.gameObject.SetActive(false);
                    onStartAction = () =>
                    {
                        Debug.Log("onStartQuizAction  " + _quizData.type);
                        StartCoroutine(quizVocabularySound.CoLoadQuiz());
                    };
                    quizVocabularySound.LoadQuiz(_quizData);
                    quizVocabularySound.onCorrectQuiz = () =>
                    {
                        Debug.Log("onCorrectQuiz  " + _quizData.category);
                        onCorrectQuiz?.Invoke();
                    };
                }
                else if (_quizData.category.Equals("S"))
                {
                    quizVocabularyTyping.btnNextSubDiagram = btnNextSubDiagram;
                    quizVocabularyTyping.btnNextSubDiagram.gameObject.SetActive(false);

                    quizVocabularyTyping.wordBank = wordBank;
                    quizVocabularyTyping.gameObject.SetActive(true);
                    wordBank.gameObject.SetActive(true);
                    onStartAction = () =>
                    {
                        Debug.Log("onStartQuizAction  " + _quizData.type);
                        StartCoroutine(quizVocabularyTyping.CoLoadQuiz());
                    };
                    quizVocabularyTyping.LoadQuiz(_quizData);
                    quizVocabularyTyping.onCorrectQuiz = () =>
                    {
                        Debug.Log("onCorrectQuiz  " + _quizData.category);
                        onCorrectQuiz?.Invoke();
                    };
                    quizVocabularyTyping.ConnectedWordBank();
                }
            }
            else if (_quizData.type.Trim().Contains("Comprehension Check") ||
                _quizData.type.Trim().Contains("TrueFalse"))
            {
                quizVocabulary.gameObject.SetActive(false);
                quizComprehensionCheck.gameObject.SetActive(true);
                quizOrdering.gameObject.SetActive(false);
                wordBank.gameObject.SetActive(false);
                onStartAction = () =>
                {
                    Debug.Log("onStartQuizAction  " + _quizData.type);
                    StartCoroutine(quizComprehensionCheck.CoLoadQuiz());
                };
                quizComprehensionCheck.LoadQuiz(_quizData);
                quizComprehensionCheck.onCorrectQuiz = () =>
                {
                    Debug.Log("onCorrectQuiz  " + _quizData.type);
                    onCorrectQuiz?.Invoke();
                };
            }
            else if (_quizData.type.Contains("Ordering"))
            {
                // Contains is called on the untrimmed type here, which still finds the substring
                // whatever spaces surround it.
                quizVocabulary.gameObject.SetActive(false);
                quizComprehensionCheck.gameObject.SetActive(false);
                quizOrdering.gameObject.SetActive(true);
                wordBank.gameObject.SetActive(false);
                onStartAction = () =>
                {
                    Debug.Log("onStartQuizAction  " + _quizData.type);
                    StartCoroutine(quizOrdering.CoHoverAllItems());
                };
                quizOrdering.LoadQuiz(_quizData);
                quizOrdering.onCorrectQuiz = () =>
                {
                    Debug.Log("onCorrectQuiz  " + _quizData.type);
                    onCorrectQuiz?.Invoke();
                };
            }

            // Runs after every branch, including an unmatched type. The GameObject needs a
            // CanvasGroup, since GetComponent returns null without one and this assignment would
            // throw.
            this.GetComponent<CanvasGroup>().alpha = 1;
        }

        /// <summary>
        /// Upper-cases the category, so "b" and "B" behave the same here. With no data or an empty
        /// category it checks the plain vocabulary panel's items; for B through F and S it compares
        /// the caller's count against that category's panel total.
        /// </summary>
        public bool CheckCompleteVocaType(QuizQuestionDao _quizData = null, int _totalCnt = 0)
        {
            string _category = _quizData?.category;
            Debug.Log("_category " + _category);
            bool _bCheck = true;
            // A null or empty category counts as complete only if every item's text box holds the
            // correct word. With no items the loop does nothing and the result stays true.
            if (string.IsNullOrEmpty(_category))
            {
                foreach (var quizData in quizVocabulary.items)
                {
                    if (!quizData.textBox.bIsCorrectWord)
                        _bCheck = false;
                }
            }
            else if (_category.ToUpper().Equals("B"))
            {
                // Complete once the caller's count reaches the panel total: with totalItemCnt 5, a
                // count of 4 gives false and 5 or 6 gives true. The default count of 0 gives false
                // whenever the total is positive.
                if (_totalCnt < quizVocabularyMatch.totalItemCnt)
                    _bCheck = false;
            }
            else if (_category.ToUpper().Equals("C"))
            {
                // C and D are both measured against the select panel, as in LoadQuiz, where both
                // categories load it.
                if (_totalCnt < quizVocabularySelect.totalItemCnt)
                    _bCheck = false;
            }
            else if (_category.ToUpper().Equals("D"))
            {
                if (_totalCnt < quizVocabularySelect.totalItemCnt)
                    _bCheck = false;
            }
            else if (_category.ToUpper().Equals("E") || _category.ToUpper().Equals("S"))
            {
                // E and S both use the typing panel's total.
                if (_totalCnt < quizVocabularyTyping.totalItemCnt)
                    _bCheck = false;
            }
            else if (_category.ToUpper().Equals("F"))
            {
                if (_totalCnt < quizVocabularySound.totalItemCnt)
                    _bCheck = false;
            }
            
            // Any other category, such as "A", falls through every branch and returns true.
            return _bCheck;
        }
    }
}
