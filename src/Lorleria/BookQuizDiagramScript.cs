/*
 * Runs the study screen for one selected book: a quiz phase, then a diagram phase, then a result
 * view. The diagram is either a label diagram or a match diagram. On enable it resets every panel,
 * shows an intro and requests the quiz from the server; a coroutine waits until the first question
 * is loaded before the quiz starts. One shared btnNext listener advances through the questions,
 * ends the quiz on the server, loads the diagram and finally requests the result. Diagram language
 * and audio settings come from the diagram response or from PlayerPrefs, and a popup that pauses
 * time edits them. Callbacks share state through fields such as questions, idxQuiz, curQuizData
 * and diagramDao, so each request must finish before the handlers that read those fields run.
 */
using BestHTTP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Lorleria.Http;
using Diagram;
using EnumTypes;
using TMPro;
using DG.Tweening;
using Lorleria.QuizDiagram;
using Diagram.Match;
using Lorleria.DiagramShow;
using Lorleria.Main;

namespace Lorleria
{
  /// <summary>
  /// Owns the whole quiz, diagram and result flow for the book held in
  /// AppManager.Instance.selectedBookItemDao. Which child panel is active (quiz, label diagram or
  /// match diagram) is the state that btnNext and the back button branch on.
  /// </summary>
  public class BookQuizDiagramScript : MonoBehaviour
  {
    /// <summary>
    /// Parent of the quiz and diagram panels. OnEnable sets its CanvasGroup alpha to 0, and it is
    /// raised to 1 once quiz or diagram data has arrived, so empty panels are not shown while
    /// requests run. It is deactivated when the result view opens.
    /// </summary>
    [SerializeField]
    private GameObject objQuizDiagramContainer;
    /// <summary>
    /// Header frame with the book title. It is hidden during intros and shown again when a quiz or
    /// diagram title is set.
    /// </summary>
    [SerializeField]
    private QuizDiagram.FrameBookInfo frameBookInfo;

    /// <summary>
    /// Every label in this array is set to "&lt;n&gt; Questions" after the quiz fetch, where n
    /// counts each item of a Vocabulary question separately.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI[] introQuestionsInfo;
    /// <summary>
    /// The four intro objects come in pairs. The Complete variant is chosen whenever the selected
    /// book's status is "4", the value the result step writes when a book is finished.
    /// </summary>
    [SerializeField]
    private GameObject objQuizIntro;
    [SerializeField]
    private GameObject objDiagramIntro;
    [SerializeField]
    private GameObject objQuizIntroComplete;
    [SerializeField]
    private GameObject objDiagramIntroComplete;
    /// <summary>
    /// One listener on this button handles advancing a quiz, finishing the quiz phase, finishing a
    /// diagram and finishing a match diagram. It decides which by checking which panel is active.
    /// </summary>
    [SerializeField]
    private Button btnNext;
    /// <summary>
    /// Hidden in Awake and handed to the quiz and the match diagram, which decide when it appears.
    /// </summary>
    [SerializeField]
    private Button btnNextSub;
    /// <summary>
    /// Steps idxDiagram back by one and reloads that diagram. A press at index 1 does nothing.
    /// </summary>
    [SerializeField]
    private Button btnPrev;

    /// <summary>
    /// Label-type diagram panel, used for every diagramType other than "4".
    /// </summary>
    [Header("[ Diagram ]")]
    public DiagramObject targetDiagram;
    /// <summary>
    /// Last diagram returned by a successful RequestBookDiagram. The callbacks that run after that
    /// request read its type, locale list and study index from here.
    /// </summary>
    [SerializeField]
    private DiagramDao diagramDao;
    /// <summary>
    /// Both indexes are overwritten in OnEnable from the selected book, so inspector values only
    /// matter before the screen is first enabled with loaded data.
    /// </summary>
    [SerializeField]
    private int idxBook = 1;
    [SerializeField]
    private int idxDiagram = 1;
    /// <summary>
    /// Local folder for the current diagram's downloaded resources. It is rebuilt on every
    /// label-diagram request from Constants.ResourcePath plus the book key.
    /// </summary>
    [SerializeField]
    private string m_sResourcePath;
    /// <summary>
    /// One word bank is shared by the quiz and the label diagram. Awake and OnEnable both assign it
    /// to each of them.
    /// </summary>
    [SerializeField]
    private WordBank wordBank;

    /// <summary>
    /// Settings popup opened from btnLocale. Its buttons are rewired on every open.
    /// </summary>
    [SerializeField]
    [Header("[ Settings ]")]
    private GameObject objPopupSetting;
    [SerializeField]
    private Button btnLocale;

    /// <summary>
    /// Current diagram language and audio modes. They are written from the server response, from
    /// PlayerPrefs or from the settings popup, then pushed to targetDiagram and shown on btnLocale.
    /// </summary>
    [SerializeField]
    private DiagramLanguageMode languageMode;
    [SerializeField]
    private DiagramAudioPlayMode audioPlayMode;

    /// <summary>
    /// Match-type diagram panel, used when diagramType is "4".
    /// </summary>
    [Header("[ Diagram Type4 ]")]
    public DiagramMatchObject targetDiagramMatch;

    /// <summary>
    /// Step bar shown only for VocabularyP questions. Each VocabularyP question in the list gets
    /// one step.
    /// </summary>
    [SerializeField]
    [Header("[ Quiz ]")]
    private LayoutVocaStep layoutVocaStep;
    [SerializeField]
    private TextMeshProUGUI textTitle;

    [SerializeField]
    private TextMeshProUGUI textQuizNo;

    /// <summary>
    /// Shows the total number of questions after the fetch, and the comprehension count while a
    /// Comprehension or TrueFalse question is shown in the VocabularyP layout.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI textQuizTotalCnt;

    [SerializeField]
    private GameObject objQuizNo;

    public QuizObject targetQuiz;

    /// <summary>
    /// Ordered question list, cleared and refilled by every successful RequestBookQuiz. idxQuiz
    /// indexes into it.
    /// </summary>
    [SerializeField]
    private List<QuizQuestionDao> questions;
    /// <summary>
    /// Position of the current question in questions. It is set from the server's lastQuestionNum
    /// minus one, then clamped, and btnNext increments it.
    /// </summary>
    [SerializeField]
    private int idxQuiz = 0;

    /// <summary>
    /// Item count of a Vocabulary question. When several Vocabulary questions exist, the last one
    /// in the list sets it. Quiz numbers of later questions are offset by it, so with 5 vocabulary
    /// items the question with seq 2 becomes number 6.
    /// </summary>
    private int _totalCntVoca = 0;

    /// <summary>
    /// Stays null from the start of RequestBookQuiz until LoadQuiz runs. CoWaitQuizData polls for
    /// it, and SetQuizTitleInto dereferences it, so that method must only run after a question is
    /// loaded.
    /// </summary>
    private QuizQuestionDao curQuizData;

    [Header("[ Result ]")]
    [SerializeField]
    private GameObject objResult;

    [SerializeField]
    private GameObject objPopupCompleteSeries;
    [SerializeField]
    private TextMeshProUGUI textBadgeCnt;
    [SerializeField]
    private ImageLoader badgeSeries;

    [SerializeField]
    private GameObject objPopupLikeBook;
    [SerializeField]
    private ImageLoader bookCover;

    [SerializeField]
    private GameObject objLikeIcon;
    [SerializeField]
    private GameObject objLikeIconActive;

    /// <summary>
    /// Text and icon colour for unselected buttons in the settings popup. selectedColor is used for
    /// the chosen one.
    /// </summary>
    private Color dimmedColor = Extention.hexToColor("#636363");

    private Color selectedColor = Color.white;

    /// <summary>
    /// PlayerPrefs keys that store the language and audio modes as integers. They are read when the
    /// diagram response carries no setting of its own.
    /// </summary>
    private string saveKeywordLanguage = "idxSeletedLanguage";

    private string saveKeywordAudio = "idxSeletedAudio";


    /// <summary>
    /// Runs before OnEnable and Start, so the quiz already holds btnNextSub and the shared word
    /// bank before any question loads.
    /// </summary>
    private void Awake()
    {
      btnNextSub.gameObject.SetActive(false);
      targetQuiz.btnNextSubDiagram = btnNextSub;

      targetQuiz.wordBank = wordBank;
      targetDiagram.wordBank = wordBank;
    }

    private void Start()
    {

      // Spinner on at the start. Each branch below turns it off itself or leaves that to a later
      // request's callback.
      btnNext.onClick.AddListener(() =>
      {
        AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
        AppManager.Instance.EnableSpinnerUI(true);

      // Diagram <- Quiz
      if(targetQuiz.gameObject.activeSelf)
      {
        // Incremented before the bounds check. With 5 questions, pressing Next on index 4 makes
        // idxQuiz 5, which falls through to the end-of-quiz branch.
        idxQuiz++;
        if (idxQuiz < questions.Count)
        {
          LoadQuiz(questions[idxQuiz]);
          SetQuizTitleInto();

          // onStartAction is optional on the quiz. When it is null the question simply stays as
          // LoadQuiz left it.
          if(targetQuiz.onStartAction != null)
          {
            targetQuiz.onStartAction();
          }

          AppManager.Instance.EnableSpinnerUI(false);
        }
        else
        {
          // Quiz phase is over. The next button and word bank are cleared before the server is
          // told the quiz ended.
          btnNext.gameObject.SetActive(false);
          wordBank.ResetWordItems();
          wordBank.gameObject.SetActive(false);

          // The callback runs only if the quiz-end request succeeds. A book already at status "4"
          // goes straight to the result, while any other status moves on to the diagram phase.
          RequestBookQuizEnd(() => {
          if (AppManager.Instance.selectedBookItemDao.status.Equals("4"))
          {
            RequestBookResult();
          }
          else
          {
            AppManager.Instance.EnableSpinnerUI(false);
            textTitle.text = AppManager.Instance.selectedBookItemDao.title;
            objDiagramIntro.SetActive(true);
            objQuizNo.SetActive(false);

            frameBookInfo.gameObject.SetActive(false);
            AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
            // The 1.5 second delay lets the diagram intro and its sound play before the request
            // starts. The intro is hidden only inside the request callback.
            DOVirtual.DelayedCall(1.5f, () =>
          {
            RequestBookDiagram(idxDiagram, () =>
            {
              // The locale list is copied onto the diagram before it starts, so localized words
              // are available from the first frame.
              targetDiagram.localeList = diagramDao.localeList;
              objDiagramIntro.SetActive(false);
              SetDiagramTitleInfo();

              if (diagramDao.diagramType.Equals("4")) // diagram match
                {
                if (targetDiagramMatch.onStartAction != null)
                  {
                    targetDiagramMatch.onStartAction();
                  }
                }
                else
                {
                  // A label diagram with no onStartAction still gets its hover animation through
                  // CoHoverAllItems, started on this behaviour.
                  if (targetDiagram.onStartAction != null)
                {
                  targetDiagram.onStartAction();
                    }
                    else
                    {
                    StartCoroutine(targetDiagram.CoHoverAllItems());
                    }

                    Debug.Log($"onStartDiagramAction ");
                  }
                });
              });
            }
          });



        }
      }
      else if(targetDiagram.gameObject.activeSelf)
      {
        // Finishing a label diagram clears the shared word bank before the result request, because
        // the word bank is not used on the result view.
        wordBank.ResetWordItems();
        wordBank.gameObject.SetActive(false);

        RequestBookResult();
      }
      else if (targetDiagramMatch.gameObject.activeSelf)
      {
        RequestBookResult();
      }
      else
      {
        // No study panel is active, as on the intro or an empty screen, so Next behaves like the
        // app's back button.
        AppManager.Instance.EventBackButton();
        AppManager.Instance.EnableSpinnerUI(false);
      }
      });

      btnPrev.onClick.AddListener(() =>
      {
        AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
        // Index 1 is the lower bound. The return comes before the spinner is enabled, so an
        // ignored press leaves no spinner showing.
        if(idxDiagram == 1) return;

        AppManager.Instance.EnableSpinnerUI(true);
        idxDiagram--;
      RequestBookDiagram(idxDiagram, () =>
      {
        targetDiagram.localeList = diagramDao.localeList;
        // Starts the match or the label diagram according to the freshly loaded type. The locale
        // list is copied first, as in the Next path.
        if (diagramDao.diagramType.Equals("4")) targetDiagramMatch.onStartAction(); else targetDiagram.onStartAction();
      });
      });
    }

    /// <summary>
    /// Runs on every activation and first returns all panels, buttons and intros to a hidden state.
    /// A second visit therefore starts from the same layout as the first.
    /// </summary>
    private void OnEnable()
    {
      btnLocale.gameObject.SetActive(false);

      targetQuiz.wordBank = wordBank;
      targetDiagram.wordBank = wordBank;

      objPopupCompleteSeries.SetActive(false);

      btnNext.gameObject.SetActive(false);
      btnNextSub.gameObject.SetActive(false);
      layoutVocaStep.gameObject.SetActive(false);
      objQuizNo.SetActive(false);
      objQuizDiagramContainer.SetActive(true);
      // The container stays active but fully transparent until a quiz or diagram response sets
      // alpha back to 1.
      objQuizDiagramContainer.GetComponent<CanvasGroup>().alpha = 0;

      objQuizIntro.SetActive(false);
      objDiagramIntro.SetActive(false);
      objQuizIntroComplete.SetActive(false);
      objDiagramIntroComplete.SetActive(false);
      objResult.SetActive(false);


      // Before app loading completes, only the reset above happens. No screen state is changed and
      // no request is sent.
      if (!AppManager.Instance.bIsLoadingComplete)
      {
        return;
      }

      AppManager.Instance.StopBGM();
      AppManager.Instance.SetCurrentScreen(eScreenType.BookQuizDiagram);
      AppManager.Instance.EnableMenuUI(false);


      // Book and diagram indexes come from the selected book at every enable, replacing any
      // earlier value.
      idxBook = AppManager.Instance.selectedBookItemDao.idx;
      idxDiagram = AppManager.Instance.selectedBookItemDao.diagram.idx;

      frameBookInfo.textBookTitle.text = AppManager.Instance.selectedBookItemDao.title;

      frameBookInfo.gameObject.SetActive(false);

      // Three entry modes. bIsPlayQuiz and the fallback both start the quiz, while bIsPlayDiagram
      // skips directly to the diagram phase.
      if (AppManager.Instance.bIsPlayQuiz)
      {
        GameObject _intro = AppManager.Instance.selectedBookItemDao.status.Equals("4") ? objQuizIntroComplete : objQuizIntro;
                objQuizNo.gameObject.SetActive(false);
                textTitle.text = AppManager.Instance.selectedBookItemDao.title;
        _intro.SetActive(true);

        frameBookInfo.gameObject.SetActive(false);
        AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
        // After the 3 second intro, CoWaitQuizData holds the start until the quiz request has
        // loaded its first question. The intro therefore lasts at least 3 seconds and longer on a
        // slow response.
        DOVirtual.DelayedCall(3.0f, () =>
        {
          StartCoroutine(CoWaitQuizData(() =>
          {
            _intro.SetActive(false);
            SetQuizTitleInto();

            if(targetQuiz.onStartAction != null)
            {
              targetQuiz.onStartAction();
            }
          }));
        });

        // The request is sent right away, so it runs during the intro. It clears curQuizData
        // synchronously, so the wait started 3 seconds later cannot see a question from an earlier
        // visit.
        RequestBookQuiz(idxBook);
      }
      else if (AppManager.Instance.bIsPlayDiagram)
      {
        GameObject _intro = AppManager.Instance.selectedBookItemDao.status.Equals("4") ? objDiagramIntroComplete : objDiagramIntro;
                textTitle.text = AppManager.Instance.selectedBookItemDao.title;
        _intro.SetActive(true);

        frameBookInfo.gameObject.SetActive(false);
        AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
        DOVirtual.DelayedCall(1.5f, () =>
        {
          // Diagram-only entry. The same start sequence runs as after the quiz phase, once
          // RequestBookDiagram calls back.
          RequestBookDiagram(idxDiagram, () =>
          {
            Debug.Log($"RequestBookDiagram Complete");
            targetDiagram.localeList = diagramDao.localeList;
            _intro.SetActive(false);
            SetDiagramTitleInfo();

            if(diagramDao.diagramType.Equals("4")) // diagram match
            {
              if(targetDiagramMatch.onStartAction != null)
              {
                targetDiagramMatch.onStartAction();
              }
            }
            else
            {
              if (targetDiagram.onStartAction != null)
              {
                targetDiagram.onStartAction();
              }
              else
              {
                StartCoroutine(targetDiagram.CoHoverAllItems());
              }

              Debug.Log($"onStartDiagramAction ");
            }

          });
        });
      }
      else
      {
        GameObject _intro = AppManager.Instance.selectedBookItemDao.status.Equals("4") ? objQuizIntroComplete : objQuizIntro;
        objQuizNo.gameObject.SetActive(false);
        textTitle.text = AppManager.Instance.selectedBookItemDao.title;

        _intro.SetActive(true);
        frameBookInfo.gameObject.SetActive(false);
        AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
        DOVirtual.DelayedCall(3.0f, () =>
        {
          StartCoroutine(CoWaitQuizData(() =>
          {
            _intro.SetActive(false);
            SetQuizTitleInto();

            if(targetQuiz.onStartAction != null)
            {
              targetQuiz.onStartAction();
            }
          }));
        });

        RequestBookQuiz(idxBook);
      }
    }

    private void OnDisable()
    {
      // Stops the coroutines started on this behaviour, including a pending CoWaitQuizData and a
      // running hover or match coroutine, then silences sounds and effects.
      StopAllCoroutines();

      AppManager.Instance.StopSound();
      AppManager.Instance.StopEffectNoOneShot();
    }

    // Back btn
    public void ClickBackBtn()
    {
      // On the result view, back leaves the study screen and clears the screen history.
      if(objResult.activeSelf)
      {
        AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
        AppManager.Instance.GoToPreScreen();
        AppManager.Instance.ResetHistoryScreen();
      }
      else if(targetQuiz.gameObject.activeSelf || targetDiagram.gameObject.activeSelf)
      {
        // During a quiz or label diagram, back asks for confirmation. Only the second button
        // leaves, and the first just closes the popup.
        PopupManager.Instance.ShowPopup(this, ePopupType.MsgPopupTwoBtn, LocalizeData.GetString("popup_book_stop"), (sender, result) =>
        {
          switch (result)
          {
            case ePopupTypeResult.ButtonOneClick:
              break;
            case ePopupTypeResult.ButtonTwoClick:
              AppManager.Instance.GoToPreScreen();
              AppManager.Instance.ResetHistoryScreen();
              break;
          }
        });
      }
      else
      {
        // Any other state, such as an intro or the match diagram, is handed to the app's generic
        // back handling.
        AppManager.Instance.EventBackButton();
        AppManager.Instance.ResetHistoryScreen();
      }
    }

    // Diagram Setting Part
    private void SetLocaleMode(bool bIsLocale, DiagramDao diagramDao)
    {
      // Locale on: for each locale entry, only the first text box and the first word-bank item
      // whose word equals the entry's word are switched. Boxes not yet answered correctly keep
      // showing "?".
      if(bIsLocale)
      {
        foreach (DiagramQuestionDao localeData in diagramDao.localeList)
        {
          foreach (Diagram.DiagramTextBox textBox in targetDiagram.diagramClientData.textBoxes)
          {
            if (textBox.correctWord.Equals(localeData.word))
            {
              textBox.SetOverrideWordData(localeData.wordLocale, true);
              textBox.textWord.text = textBox.bIsCorrectWord == true ? textBox.localeWord : "?";
              break;
            }
          }
          foreach(var _wordBank in targetDiagram.wordBank.words)
          {
            if(_wordBank.strWord.Equals(localeData.word))
            {
              _wordBank.EnableLocaleData(true, localeData);
              break;
            }
          }
        }
      }
      else
      {
        // Locale off: every text box drops locale mode and shows its correct word again, or "?" if
        // unanswered, and every word-bank item drops its locale data.
        foreach (Diagram.DiagramTextBox textBox in targetDiagram.diagramClientData.textBoxes)
        {
          textBox.bIsLocaleMode = false;
          textBox.textWord.text = textBox.bIsCorrectWord == true ? textBox.correctWord : "?";
        }

        foreach(var _wordBank in targetDiagram.wordBank.words)
        {
          _wordBank.EnableLocaleData(false);
        }
      }
    }

    public void SetDiagramTitleInfo()
    {
      // Fixed title used for both diagram types. The book info frame is shown again after the
      // intro hid it.
      textTitle.text = "Diagram";
      frameBookInfo.gameObject.SetActive(true);

    }

    /// <summary>
    /// Shows the label diagram panel (transparent until its own start code fades it in) and fills
    /// its direction text, audio path, questions and optional sentence frame from diagramDao. It
    /// then asks targetDiagram to load resources by id and sizes the scroll area in that callback.
    /// _OnComplete runs only after the load callback.
    /// </summary>
    private void LoadDiagram(string _diagramId, Action _OnComplete)
    {
      objQuizDiagramContainer.GetComponent<CanvasGroup>().alpha = 1;

      Debug.Log($"LoadDiagram {_diagramId}");

      objQuizNo.gameObject.SetActive(false);
      layoutVocaStep.gameObject.SetActive(false);
      targetDiagram.gameObject.SetActive(true);
      targetQuiz.gameObject.SetActive(false);
      targetDiagramMatch.gameObject.SetActive(false);
      targetDiagram.GetComponent<CanvasGroup>().alpha = 0;

      targetDiagram.frameSentence.SetActive(false);
      targetDiagram.frameSentence.GetComponent<CanvasGroup>().alpha = 0;
      // Tracks whether a sentence frame was built. The height rules in the load callback differ
      // for sentence-type diagrams.
      bool _bIsSentenceType = false;

      if (diagramDao != null)
      {
        Debug.Log($"LoadDiagram {diagramDao.bookName}");

        // Empty or null direction text and audio become empty strings, so no value from a previous
        // diagram survives.
        if (!string.IsNullOrEmpty(diagramDao.direction))
        {
          targetDiagram.textDirection.text = diagramDao.direction;
        }
        else
        {
          targetDiagram.textDirection.text = "";
        }

        if (!string.IsNullOrEmpty(diagramDao.directionAudio))
        {
          targetDiagram.directionAudioPath = diagramDao.directionAudio;
        }
        else
        {
          targetDiagram.directionAudioPath = "";
        }

        // Every question starts unconnected, and its word is trimmed so later string comparisons
        // see it without surrounding whitespace.
        foreach (DiagramQuestionDao questionDao in diagramDao.questionList)
        {
          questionDao.bIsConnectedBox = false;
          questionDao.word = questionDao.word.Trim();
        }

        targetDiagram.questionList = diagramDao.questionList;

        // Only types "2" and "3" with a non-empty sentence list get the sentence frame. For types
        // "2" or "3" with an empty list, the frame stays hidden as set above.
        if(diagramDao.diagramType.Equals("2") || diagramDao.diagramType.Equals("3"))
        {
          if(diagramDao.sentenceList.Count != 0)
          {
            _bIsSentenceType = true;
            targetDiagram.frameSentence.SetActive(true);
            targetDiagram.LoadSentenceBox(diagramDao.sentenceList, targetDiagram.questionList);
          }
        }
        else
        {
          targetDiagram.frameSentence.SetActive(false);
        }
      }

      targetDiagram.LoadDiagram(_diagramId, () =>
      {

        Debug.Log($"targetDiagram.LoadDiagram _OnComplete {_diagramId}");
        // Layout height is the panel height minus 86. For a 1000 high panel that gives 914, and a
        // 1200 high diagram then gets minHeight 914.
        float _diagramHeight = targetDiagram.tfDiagramContainer.GetComponent<RectTransform>().rect.height;
        float _mainHeight = targetDiagram.GetComponent<RectTransform>().rect.height - 86f;
        Transform _objScrollParent = targetDiagram.tfDiagramContainer.parent;

        if (_diagramHeight > _mainHeight)
        {
          _objScrollParent.GetComponent<LayoutElement>().minHeight = _mainHeight;
        }
        else
        {
          // When the diagram fits, a sentence-type diagram keeps its own height so the sentence
          // frame can sit under it, while other types fill the full 914.
          _objScrollParent.GetComponent<LayoutElement>().minHeight = (_bIsSentenceType == true ? _diagramHeight : _mainHeight);
        }

        if(_bIsSentenceType)
        {
          targetDiagram.frameSentence.GetComponent<LayoutElement>().minHeight = _mainHeight;
        }

        var oldVec = _objScrollParent.GetComponent<RectTransform>().sizeDelta;
        _objScrollParent.GetComponent<RectTransform>().sizeDelta = new Vector2(oldVec.x, _mainHeight);

        // Only shrinking is applied. A 1200 high diagram gives 914 / 1200, about 0.76, while a 600
        // high one gives about 1.52 and keeps its current scale.
        var scaler = _mainHeight / _diagramHeight;
        if (scaler < 1)
        {
          targetDiagram.tfDiagramContainer.localScale = Vector3.one * scaler;
        }

        // Links the word bank to the diagram's boxes after layout, then reports completion. The
        // settings button appears only once the diagram is ready.
        targetDiagram.ConnectedWordBank();

        if (_OnComplete != null)
        {
          _OnComplete();
        }

        btnLocale.gameObject.SetActive(true);
      });

      // A new counter and a new onCorrectQuiz are created on each load. Counts therefore never
      // carry over from a previous diagram, since the older handler is replaced.
      int _correctCnt = 0;
      targetDiagram.onCorrectQuiz = () =>
      {
        _correctCnt += 1;
        Debug.Log($"targetQuiz {_correctCnt}");

        // Calls beyond the question count are clamped and ignored. With 4 questions, the 4th call
        // shows Next and a 5th call returns without replaying the animation.
        if (_correctCnt > targetDiagram.questionList.Count)
        {
          _correctCnt = targetDiagram.questionList.Count;
          return;
        }

        if (_correctCnt == targetDiagram.questionList.Count)
        {
          btnNext.gameObject.SetActive(true);
          AppManager.Instance.PlayEffect("sound_studycommon_sfx_next", 0.5f);
          // Pop-in effect: a fast scale up to 1.5 followed by an OutBack settle back to 1.
          btnNext.transform.DOScale(Vector3.one * 1.5f, 0.1f).SetEase(Ease.OutCubic).OnComplete(() =>
          {
            btnNext.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).OnComplete(() => { });
          });
        }
      };

    }

    /// <summary>
    /// Waits one frame, then builds the sentence boxes and loads the diagram with the same sizing
    /// rules as LoadDiagram, with the sentence case fixed on.
    /// </summary>
    private IEnumerator CoLoadSentenceGrp(string _diagramId, Action _OnComplete)
    {
      yield return null;

      bool _bIsSentenceType = true;
      targetDiagram.LoadSentenceBox(diagramDao.sentenceList, targetDiagram.questionList);

      targetDiagram.LoadDiagram(_diagramId, () =>
      {

        Debug.Log($"targetDiagram.LoadDiagram _OnComplete {_diagramId}");
        float _diagramHeight = targetDiagram.tfDiagramContainer.GetComponent<RectTransform>().rect.height;
        float _mainHeight = targetDiagram.GetComponent<RectTransform>().rect.height - 86f;
        Transform _objScrollParent = targetDiagram.tfDiagramContainer.parent;

        if (_diagramHeight > _mainHeight)
        {
          _objScrollParent.GetComponent<LayoutElement>().minHeight = _mainHeight;
        }
        else
        {
          _objScrollParent.GetComponent<LayoutElement>().minHeight = (_bIsSentenceType == true ? _diagramHeight : _mainHeight);
        }

        if(_bIsSentenceType)
        {
          targetDiagram.frameSentence.GetComponent<LayoutElement>().minHeight = _mainHeight;
        }

        var oldVec = _objScrollParent.GetComponent<RectTransform>().sizeDelta;
        _objScrollParent.GetComponent<RectTransform>().sizeDelta = new Vector2(oldVec.x, _mainHeight);

        var scaler = _mainHeight / _diagramHeight;
        if (scaler < 1)
        {
          targetDiagram.tfDiagramContainer.localScale = Vector3.one * scaler;
        }

        targetDiagram.ConnectedWordBank();

        if (_OnComplete != null)
        {
          _OnComplete();
        }

        btnLocale.gameObject.SetActive(true);
      });
    }


    // Diagram API Part
    private void RequestBookDiagram(int _idxDiagram, Action _OnComplete)
    {
            RequestDao _requestDao = new RequestDao();
      _requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
      _requestDao.diagramIndex = _idxDiagram;
      _requestDao.locale = "KR";

      RequestManager.Instance.doPost(Constants.urlBookStemDiagram, _requestDao, (res, responseDao) =>
      {
        ResultDao _resultDao = responseDao.result;
        Debug.Log($"<color=green>result resultMsg </color> : " + _resultDao.message);
        Debug.Log($"<color=green>result resultCode</color> : " + _resultDao.resultCode);

        if (ResultDao.IsSucess(_resultDao))
        {
          diagramDao = responseDao.diagram;
          AppManager.Instance.selectedBookItemDao.diagram = responseDao.diagram;

          // Settings are applied before either panel loads, so the diagram already has its
          // language and audio modes when it is built.
          StartDiagramSettingPart(diagramDao.locale, diagramDao.play);

          if (diagramDao.diagramType.Equals("4")) // diagram match
          {
            foreach (var data in diagramDao.linkList)
            {
              // Match items without a locale text get "[ Empty ] " plus the base word, so every
              // item has something to show in a localized mode.
              if (string.IsNullOrEmpty(data.primary.wordLocale)) data.primary.wordLocale = "[ Empty ] " + data.primary.word;
              if (string.IsNullOrEmpty(data.secondary.wordLocale)) data.secondary.wordLocale = "[ Empty ] " + data.secondary.word;
            }

            CheckStudyIndex_MatchDiagram(_idxDiagram, () =>
            {
              LoadDiagramMatch(diagramDao, _OnComplete);
            });
            return;
          }




          // Label-diagram resources are keyed by the app's current book key, which gives both the
          // local folder and the PlayerPrefs key "diagram_<key>".
          string _diagramId = AppManager.Instance.keyBookData;
          m_sResourcePath = Constants.ResourcePath + "diagram/" + _diagramId + "/";


          // The stored version is written only when absent. On a first run it is empty, so it is
          // stored here, but the comparison below still uses the empty value and asks for a
          // download.
          var preVersion = PlayerPrefs.GetString("diagram_" + _diagramId, "");
          if (string.IsNullOrEmpty(preVersion))
          {
            PlayerPrefs.SetString("diagram_" + _diagramId, diagramDao.resource.version);
          }

          // A matching version still triggers a download if the resource folder is missing, for
          // example after local data is cleared.
          var bNeedDownload = !diagramDao.resource.version.Equals(preVersion);
          if (bNeedDownload == false && Directory.Exists(m_sResourcePath) == false)
          {
            bNeedDownload = true;
            Debug.Log($"Directory.Exists false bNeedDownload" + bNeedDownload);
          }

          Debug.Log($" m_sResourcePath" + m_sResourcePath);
          Debug.Log($" bNeedDownload" + bNeedDownload);
          if (bNeedDownload)
          {
            // The download popup takes over the screen. Its onComplete is replaced on every
            // request, so only the latest request continues after the download.
            AppManager.Instance.EnableSpinnerUI(false);
            AppManager.Instance.downloadUrlBookData = diagramDao.resource.path;
            AppManager.Instance.versionBookData = diagramDao.resource.version;
            AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
            AppManager.Instance.bIsDownloadDiagramResource = true;

            AppManager.Instance.ShowDownloadingPopup(true);

            AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>
            {
              AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
              AppManager.Instance.ShowDownloadingPopup(false);

              // Screen state is set back to this screen after the download popup, before the
              // diagram continues loading.
              AppManager.Instance.SetCurrentScreen(eScreenType.BookQuizDiagram);

              CheckStudyIndex(_idxDiagram, _diagramId, _OnComplete);
            };
            return;
          }

          CheckStudyIndex(_idxDiagram, _diagramId, () =>
          {
            Debug.Log($"RequestBookDiagram _OnComplete {_diagramId}");
            if(_OnComplete != null) _OnComplete();
          });

        }
        else
        {
          // On a non-success result the spinner is cleared and the caller still runs. Callers then
          // read whatever diagramDao held before.
          AppManager.Instance.EnableSpinnerUI(false);
          if (_OnComplete != null) _OnComplete();
        }

      }, (req, res) =>
      {
        if (_OnComplete != null) _OnComplete();
      });
    }

    /// <summary>
    /// A studyIndex of 0 means the diagram has not been started, so the start endpoint is called
    /// first and the diagram loads only if that succeeds. In that case a failed start never calls
    /// _OnComplete. Any other value loads straight away.
    /// </summary>
    private void CheckStudyIndex(int _idxDiagram, string _diagramId, Action _OnComplete)
    {
      var _sstudyIndex = diagramDao.studyIndex;
      if (diagramDao.studyIndex == 0)
      {
        RequestDao _requestDao = new RequestDao();
        _requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
        _requestDao.diagramIndex = _idxDiagram;

        RequestManager.Instance.doPost(Constants.urlBookStemDiagramStart, _requestDao, (_res, _responseDao) =>
        {
          ResultDao _resultDao = _responseDao.result;
          Debug.Log($"<color=green>result resultMsg </color> : " + _resultDao.message);
          Debug.Log($"<color=green>result resultCode</color> : " + _resultDao.resultCode);

          if (ResultDao.IsSucess(_resultDao))
          {
            // The new study index is stored on the selected book only. diagramDao keeps 0 until
            // the next diagram request.
            AppManager.Instance.selectedBookItemDao.diagram.studyIndex = _responseDao.diagram.studyIndex;

            LoadDiagram(_diagramId, () =>
            {
              Debug.Log($"CheckStudyIndex _OnComplete {_diagramId}");
              if (_OnComplete != null) _OnComplete();
            });

          }
        }, null);
      }
      else
      {
        LoadDiagram(_diagramId, _OnComplete);
      }
    }

    // Setting Part
    private void StartDiagramSettingPart(string locale = null, string play = null)
    {
      // 0 : en
      // 1 : ko
      // 2 : enko
      if(string.IsNullOrEmpty(locale))
      {
        // Without a server value, the saved mode is used, defaulting to En.
        languageMode = (DiagramLanguageMode)PlayerPrefs.GetInt(this.saveKeywordLanguage, (int)DiagramLanguageMode.En);
      }
      else
      {
        // Server codes map to modes, and any unrecognized string becomes En. The result is saved
        // so later sessions start from it.
        languageMode =
          locale.Equals("ko_KR") ? DiagramLanguageMode.Kr :
          locale.Equals("en_US") ? DiagramLanguageMode.En :
          locale.Equals("en_kr") ? DiagramLanguageMode.EnKr :
          DiagramLanguageMode.En;

        PlayerPrefs.SetInt(this.saveKeywordLanguage, (int)languageMode);
      }

      if(string.IsNullOrEmpty(play))
      {
        // Y maps to Auto and N to Manual. A missing value uses the saved mode, and an unknown one
        // becomes Auto.
        audioPlayMode = (DiagramAudioPlayMode)PlayerPrefs.GetInt(this.saveKeywordAudio, (int)DiagramAudioPlayMode.Auto);
      }
      else
      {
        // Y : Auto / N : Manual
        audioPlayMode =
          play.Equals("Y") ? DiagramAudioPlayMode.Auto :
          play.Equals("N") ? DiagramAudioPlayMode.Manual :
          DiagramAudioPlayMode.Auto;

        PlayerPrefs.SetInt(this.saveKeywordAudio, (int)audioPlayMode);
      }


      SetLocaleBtn();
      targetDiagram.SetLocaleMode(this.languageMode, this.audioPlayMode);
      btnLocale.transform.GetChild(0).gameObject.SetActive(true);
      // Called on every diagram request, so the old listener is removed first to keep a single
      // popup handler on btnLocale.
      btnLocale.onClick.RemoveAllListeners();
      btnLocale.onClick.AddListener(() =>
      {
        AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
        objPopupSetting.SetActive(true);
        AppManager.Instance.PauseSound();
        // Time.timeScale 0 freezes time-based animation while the popup is open. Close, Cancel and
        // OK each set it back to 1 and resume sound.
        Time.timeScale = 0;

        // Set Language
        PopupDiagramSetting diagramSetting = objPopupSetting.GetComponent<PopupDiagramSetting>();
        diagramSetting.txtTitle.text = "Diagram Language";

        // The choice lives in this local copy until OK. Button index i is taken as the enum's
        // integer value, and the language buttons are wired inside RequestLanguage's callback.
        int _idxSeletedLanguage = (int)this.languageMode;
        diagramSetting.RequestLanguage(() =>
        {

          for (int i = 0; i < diagramSetting.languageBtns.Count; i++)
          {
            // Copies the loop index so each button's closure keeps its own value instead of the
            // shared loop variable.
            int idxLanguage = i;
            bool _bIsSelected = _idxSeletedLanguage == idxLanguage;

            Button languageBtn = diagramSetting.languageBtns[i].GetComponent<Button>();

            languageBtn.transform.GetChild(0).gameObject.SetActive(_bIsSelected);
            languageBtn.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color =
              _bIsSelected == true ? this.selectedColor : this.dimmedColor;



            languageBtn.onClick.RemoveAllListeners();
            languageBtn.onClick.AddListener(() =>
            {
              AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

              _idxSeletedLanguage = idxLanguage;
              // Child 0 of each button is its selected marker and child 1 its label. Exactly the
              // tapped button is highlighted.
              foreach (GameObject _items in diagramSetting.languageBtns)
              {
                bool _bIsCurrent = _items == languageBtn.gameObject;
                _items.transform.GetChild(0).gameObject.SetActive(_bIsCurrent);
                _items.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color =
                  _bIsCurrent == true ? this.selectedColor : this.dimmedColor;
              }
            });

          }
        });



        // Same scheme for audio buttons, where child 1 holds both an icon and a label that are
        // coloured together.
        int _idxSeletedAudio = (int)this.audioPlayMode;
        for (int i = 0; i < diagramSetting.audioTypeBtns.Count; i++)
        {
          int idxAudio= i;
          bool _bIsSelected = _idxSeletedAudio == idxAudio;
          Button audioBtn = diagramSetting.audioTypeBtns[i].GetComponent<Button>();

          audioBtn.transform.GetChild(0).gameObject.SetActive(_bIsSelected);
          audioBtn.transform.GetChild(1).GetChild(0).GetComponent<Image>().color =
            _bIsSelected == true ? this.selectedColor : this.dimmedColor;
          audioBtn.transform.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().color =
              _bIsSelected == true ? this.selectedColor : this.dimmedColor;

          audioBtn.onClick.RemoveAllListeners();
          audioBtn.onClick.AddListener(() =>
          {
            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

            _idxSeletedAudio = idxAudio;
            foreach(GameObject _items in diagramSetting.audioTypeBtns)
            {
              bool _bIsCurrent = _items == audioBtn.gameObject;
              _items.transform.GetChild(0).gameObject.SetActive(_bIsCurrent);
              _items.transform.GetChild(1).GetChild(0).GetComponent<Image>().color =
                _bIsCurrent == true ? this.selectedColor : this.dimmedColor;
              _items.transform.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().color =
                _bIsCurrent == true ? this.selectedColor : this.dimmedColor;
            }
          });
        }


        // Close and Cancel only hide the popup and restore time. The local selections are dropped,
        // and the fields keep their previous values.
        diagramSetting.btnClose.onClick.RemoveAllListeners();
        diagramSetting.btnClose.onClick.AddListener(() =>
        {
          AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
          objPopupSetting.SetActive(false);
        Time.timeScale = 1;
        AppManager.Instance.ResumeSound();
        });

        diagramSetting.btnCancel.onClick.RemoveAllListeners();
        diagramSetting.btnCancel.onClick.AddListener(() =>
        {
          AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
          objPopupSetting.SetActive(false);
        Time.timeScale = 1;
        AppManager.Instance.ResumeSound();
        });

        diagramSetting.btnOK.onClick.RemoveAllListeners();
        diagramSetting.btnOK.onClick.AddListener(() =>
        {
          AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
          objPopupSetting.SetActive(false);

          DiagramAudioPlayMode _audioMode = this.audioPlayMode;
          DiagramLanguageMode _languageMode = this.languageMode;

          DiagramAudioPlayMode _newAudioMode = (DiagramAudioPlayMode)_idxSeletedAudio;
          DiagramLanguageMode _newLanguageMode = (DiagramLanguageMode)_idxSeletedLanguage;

          // No change means no request and no reapplication. The popup just closes and time
          // resumes.
          if (_audioMode == _newAudioMode && _languageMode == _newLanguageMode)
          {
            Time.timeScale = 1;
            AppManager.Instance.ResumeSound();
            return;
          }

          if(_languageMode != _newLanguageMode)
          {
            // Reverse of the mapping in this method, with EnKr sent as "en_kr". Only changed
            // settings are posted to the server.
            var _locale =
              _newLanguageMode == DiagramLanguageMode.Kr ? "ko_KR" :
              _newLanguageMode == DiagramLanguageMode.En ? "en_US" :
              "en_kr";
            RequestDiagramSettingLocale(_locale);
          }

          if (_audioMode != _newAudioMode)
          {
            // Mode value 0 is posted as "Y" and any other value as "N".
            RequestDiagramSettingAudioPlay((int)_newAudioMode == 0 ? "Y" : "N");
          }



          // Local state, saved preferences, the button label and the diagram are updated together,
          // without waiting for the server replies.
          this.audioPlayMode = (DiagramAudioPlayMode)_idxSeletedAudio;
          this.languageMode = (DiagramLanguageMode)_idxSeletedLanguage;

          PlayerPrefs.SetInt(this.saveKeywordLanguage, (int)this.languageMode);
          PlayerPrefs.SetInt(this.saveKeywordAudio, (int)this.audioPlayMode);
          SetLocaleBtn();
          targetDiagram.SetLocaleMode(this.languageMode, this.audioPlayMode);

          Time.timeScale = 1;
          AppManager.Instance.ResumeSound();

          if(diagramDao.diagramType.Equals("4")) // diagram match
          {
            // A match diagram is restarted only after it is complete. It is then re-armed, and
            // each item click disables all items until SelectMatchSetItem's coroutine finishes and
            // re-enables them.
            if(!targetDiagramMatch.bIsCompleteMatch) return;

            targetDiagramMatch.ReStartDiagramMatch(() =>
            {
            foreach (var setItem in targetDiagramMatch.matchSet.setItems)
            {
                setItem.btnItem.onClick.RemoveAllListeners();
                setItem.btnItem.onClick.AddListener(() =>
                {
                  foreach (MatchItemSet selItems in targetDiagramMatch.matchSet.setItems)
                  {
                    selItems.btnItem.interactable = false;
                  }

                  StartCoroutine(targetDiagramMatch.SelectMatchSetItem(setItem, () =>
                  {
                  foreach (MatchItemSet selItems in targetDiagramMatch.matchSet.setItems)
                {
                  selItems.btnItem.interactable = true;
                }
                  }));

                });
              }
            });
          }
          else
          {
            // A label diagram is redrawn only when it is showing and already cleared. The locale
            // is reapplied, box sounds stop, and the completion is replayed with false as its
            // first argument.
            if(!targetDiagram.gameObject.activeSelf) return;
            if(!targetDiagram.bIsClearQuestion) return;

            targetDiagram.ApplyLocaleMode();
            targetDiagram.StopSoundBoxes();

            targetDiagram.CompleteQuestion(false, () =>
            {
              Debug.Log($"CompleteQuestion  bIsCompletedDiagramSoundPlay {targetDiagram.bIsCompletedDiagramSoundPlay}");
                    });
          }
        });

      });
    }

    private void SetLocaleBtn()
    {
      // Child 1 is the Auto icon and child 2 the Manual icon, with exactly one active. Child 3
      // shows the language as EN, KR or EN/KR.
      btnLocale.transform.GetChild(1).gameObject.SetActive(audioPlayMode == DiagramAudioPlayMode.Auto);
      btnLocale.transform.GetChild(2).gameObject.SetActive(audioPlayMode == DiagramAudioPlayMode.Manual);

      btnLocale.transform.GetChild(3).GetComponent<TextMeshProUGUI>().text =
        languageMode == DiagramLanguageMode.En ? "EN" :
        languageMode == DiagramLanguageMode.Kr ? "KR" : "EN/KR";
    }

    /// <summary>
    /// Sends the new locale to the server. The reply is only logged, and the local setting was
    /// already applied before this call.
    /// </summary>
    private void RequestDiagramSettingLocale(string _locale)
    {
      RequestDao _requestDao = new RequestDao();
      _requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
      _requestDao.locale = _locale;

      RequestManager.Instance.doPost(Constants.urlBookStemDiagramLocale, _requestDao, (res, responseDao) =>
      {
        ResultDao _resultDao = responseDao.result;
        Debug.Log($"<color=green>result resultMsg </color> : " + _resultDao.message);
        Debug.Log($"<color=green>result resultCode</color> : " + _resultDao.resultCode);

        if (ResultDao.IsSucess(_resultDao))
        {
          
        }
      }, (req, res) =>
      {
        
      });
    }

    /// <summary>
    /// Sends the new audio setting as "Y" or "N". As with the locale, the result is only logged.
    /// </summary>
    private void RequestDiagramSettingAudioPlay(string _play)
    {
      RequestDao _requestDao = new RequestDao();
      _requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
      _requestDao.play = _play;


      RequestManager.Instance.doPost(Constants.urlBookStemDiagramAudioPlay, _requestDao, (res, responseDao) =>
      {
        ResultDao _resultDao = responseDao.result;
        Debug.Log($"<color=green>result resultMsg </color> : " + _resultDao.message);
        Debug.Log($"<color=green>result resultCode</color> : " + _resultDao.resultCode);

        if (ResultDao.IsSucess(_resultDao))
        {
         
        }
      }, (req, res) =>
      {
      });
    }


    // Diagram Type4
    private void CheckStudyIndex_MatchDiagram(int _idxDiagram, Action _OnComplete)
    {
      var _sstudyIndex = diagramDao.studyIndex;
      if (diagramDao.studyIndex == 0)
      {
        RequestDao _requestDao = new RequestDao();
        _requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
        _requestDao.diagramIndex = _idxDiagram;

        RequestManager.Instance.doPost(Constants.urlBookStemDiagramStart, _requestDao, (_res, _responseDao) =>
        {
          ResultDao _resultDao = _responseDao.result;
          Debug.Log($"<color=green>result resultMsg </color> : " + _resultDao.message);
          Debug.Log($"<color=green>result resultCode</color> : " + _resultDao.resultCode);

          if (ResultDao.IsSucess(_resultDao))
          {
            AppManager.Instance.selectedBookItemDao.diagram.studyIndex = _responseDao.diagram.studyIndex;

            if(_OnComplete != null)
            {
              _OnComplete();
            }
          }
        }, null);
      }
      else
      {
        if(_OnComplete != null)
        {
          _OnComplete();
        }
      }
    }

    /// <summary>
    /// Switches to the match panel (transparent until its own start code fades it in) and hides the
    /// word bank, which the match diagram does not use. It sets the start and completion handlers
    /// and loads the match data synchronously, so _OnComplete runs before this method returns.
    /// </summary>
    private void LoadDiagramMatch(DiagramDao _diagramDao, Action _OnComplete)
    {
      btnLocale.gameObject.SetActive(true);
      wordBank.gameObject.SetActive(false);

      objQuizDiagramContainer.GetComponent<CanvasGroup>().alpha = 1;

      targetDiagramMatch.btnNextSubDiagram = btnNextSub;

      objQuizNo.gameObject.SetActive(false);
      targetQuiz.gameObject.SetActive(false);
      targetDiagram.gameObject.SetActive(false);
      targetDiagramMatch.gameObject.SetActive(true);
      targetDiagramMatch.GetComponent<CanvasGroup>().alpha = 0;
      

      // The match quiz is started as a coroutine on this behaviour, so OnDisable's
      // StopAllCoroutines also stops it.
      targetDiagramMatch.onStartAction = () =>
      {
        StartCoroutine(targetDiagramMatch.CoLoadQuiz());
      };

      // Diagram
      targetDiagramMatch.LoadDiagramMatch(_diagramDao);


      // When clear all questions
      targetDiagramMatch.onCorrectQuiz = () =>
      {
        btnNext.gameObject.SetActive(true);
        AppManager.Instance.PlayEffect("sound_studycommon_sfx_next", 0.5f);
        btnNext.transform.DOScale(Vector3.one * 1.5f, 0.1f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
          btnNext.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).OnComplete(() => { });
        });
      };



      if (_OnComplete != null) _OnComplete();
    }

    /// <summary>
    /// Sets the title, number label and step bar for curQuizData, which must be non-null. The first
    /// pass over questions counts VocabularyP and comprehension questions and finds the current
    /// VocabularyP position. The second part picks one of two layouts depending on whether any
    /// VocabularyP question exists.
    /// </summary>
    public void SetQuizTitleInto()
    {
      Debug.Log("SetQuizTitleInto");

      bool _bIsNoVocaPQuiz = true;
      bool _bIsNoComprehensionQuiz = false;

      int totalCntVocaP = 0;
      int totalCntVoca = 0;
      int totalCntComprehension = 0;
      int cnt = 0;
      


      // cnt is the position in the whole list. totalCntVoca ends as the position of the last
      // VocabularyP question whose type and category equal the current question's.
      foreach (var quizData in questions)
      {
        if (quizData.type.Trim().Equals("VocabularyP"))
        {
          _bIsNoVocaPQuiz = false;
          if (curQuizData.type.Equals(quizData.type) && curQuizData.category.Equals(quizData.category))
          {
            totalCntVoca = cnt;
          }

          totalCntVocaP += 1;
        }
        else if (quizData.type.Trim().Equals("Vocabulary"))
        { // Multi Vocabulary
          // Set whenever any question has type Vocabulary, the multi-item kind. It decides which
          // numbering formula is used below.
          _bIsNoComprehensionQuiz = true;
        }
        else if(quizData.type.Trim().Equals("Comprehension Check") ||
        quizData.type.Trim().Equals("TrueFalse"))
        {
          totalCntComprehension += 1;
        }

        cnt += 1;
      }

      Debug.Log($"_bIsNoVocaPQuiz {_bIsNoVocaPQuiz}  totalCntVocaP {totalCntVocaP} totalCntComprehension {totalCntComprehension}");
      // Vocabulary Step
      if (_bIsNoVocaPQuiz == true)
      {
        layoutVocaStep.gameObject.SetActive(false);

        frameBookInfo.gameObject.SetActive(true);
        objQuizNo.gameObject.SetActive(true);
        // Default number is idxQuiz + 1. Later cases overwrite it.
        textQuizNo.text = (idxQuiz + 1).ToString();
        textTitle.text = curQuizData.type;


        if(curQuizData.type == "Vocabulary")
        {
          // A Vocabulary question shows a range, for example "1-5" when it holds 5 items.
          textQuizNo.text = $"1-{_totalCntVoca}";
        }
        else
        {
          if(!_bIsNoComprehensionQuiz) // if Vocabulary type is not exist
          {
            // With no Vocabulary question the field offset applies directly. At idxQuiz 2 and
            // _totalCntVoca 0 the number is 3.
            curQuizData.quizNo = (idxQuiz- _totalCntVoca + 1);
          }
          else
          {
            // With a Vocabulary question present, numbering follows seq. With 5 vocabulary items,
            // seq 2 gives 5 + 2 - 1 = 6.
            curQuizData.quizNo = _totalCntVoca + curQuizData.seq - 1;
          }
          


          textQuizNo.text = curQuizData.quizNo.ToString();

          targetQuiz.quizComprehensionCheck.textQuestionNum.text = $"{ curQuizData.quizNo}.";
        }
      }
      else // Vocabulary
      {
        frameBookInfo.gameObject.SetActive(true);

        // VocabularyP is titled Vocabulary and TrueFalse shares the Comprehension Check title.
        // Other types show their own name.
        textTitle.text = curQuizData.type.Equals("VocabularyP") == true ? 
          "Vocabulary" : 
          curQuizData.type.Equals("TrueFalse") == true ? "Comprehension Check" : curQuizData.type;

        if (curQuizData.type.Equals("VocabularyP"))
        {
          objQuizNo.gameObject.SetActive(false);
          layoutVocaStep.gameObject.SetActive(true);
          foreach (VocaStepInfo stepItem in layoutVocaStep.VocaStepInfos)
          {
            stepItem.gameObject.SetActive(false);
          }

          int idxStep = 0;
          foreach(var _items in questions)
          {
            if(_items.type.Trim().Equals("VocabularyP"))
            {
              layoutVocaStep.VocaStepInfos[idxStep].gameObject.SetActive(true);
              // Category B, C and D give VocaType 0, E gives 1, F gives 2 and others 3. Progress
              // is 1 for the step equal to totalCntVoca, 2 for earlier steps and 0 for later ones,
              // so at position 1 the steps read 2, 1, 0.
              layoutVocaStep.VocaStepInfos[idxStep].SetVocaStepImage((VocaType)(_items.category.Equals("B") ? 0 :
              _items.category.Equals("C") ? 0 :
              _items.category.Equals("D") ? 0 :
              _items.category.Equals("E") ? 1 :
              _items.category.Equals("F") ? 2 : 3), (VocaProgress)(idxStep == totalCntVoca ? 1 :
               idxStep < totalCntVoca ? 2 : 0));

              // The last step has no arrow. With 3 VocabularyP questions, steps 0 and 1 show
              // arrows and step 2 does not.
              if(idxStep >= totalCntVocaP - 1)
              {
                layoutVocaStep.VocaStepInfos[idxStep].objArrow.SetActive(false);
              }
              else
              {
                layoutVocaStep.VocaStepInfos[idxStep].objArrow.SetActive(true);
              }

              idxStep += 1;
            }

          }// voca step
        }
        else if(curQuizData.type.Trim().Equals("Comprehension Check") || curQuizData.type.Trim().Equals("TrueFalse"))
        {
          layoutVocaStep.gameObject.SetActive(false);

          objQuizNo.gameObject.SetActive(true);
          // Numbering restarts after the VocabularyP block. With 3 VocabularyP questions, idxQuiz
          // 3 shows 1, with the comprehension count as the total.
          curQuizData.quizNo = idxQuiz - totalCntVocaP + 1;
          textQuizNo.text = curQuizData.quizNo.ToString();
          textQuizTotalCnt.text = totalCntComprehension.ToString();

          targetQuiz.quizComprehensionCheck.textQuestionNum.text = $"{curQuizData.quizNo}.";

          Debug.Log($"Comprehension {textQuizNo.text} totalCntComprehension {totalCntComprehension}");
        }
      }
    }

    /// <summary>
    /// Polls once per frame until a question is loaded. There is no timeout: if none ever loads, it
    /// waits until stopped, for example by OnDisable.
    /// </summary>
    private IEnumerator CoWaitQuizData(Action _onReady)
    {
      while (curQuizData == null) yield return null;
      _onReady();
    }

    /// <summary>
    /// Makes the given question current and shows the quiz panel (transparent until its own start
    /// code fades it in). It hides the diagram panels and hands the data to targetQuiz, then sets a
    /// completion handler with its own per-question counter. Next stays hidden until that handler
    /// shows it.
    /// </summary>
    private void LoadQuiz(QuizQuestionDao _quizData)
    {
      curQuizData = _quizData;
      btnLocale.gameObject.SetActive(false);

      btnNext.gameObject.SetActive(false);

      Debug.Log($"LoadQuiz {curQuizData.type}"); 
      if(curQuizData.type != "Vocabulary")
      {
        // Non-Vocabulary questions get a number offset by the vocabulary item count.
        // SetQuizTitleInto may overwrite this when it runs.
        int _quizNo = _totalCntVoca + curQuizData.seq - 1;
        curQuizData.quizNo = _quizNo;
      }


      targetDiagram.gameObject.SetActive(false);
      targetDiagram.GetComponent<CanvasGroup>().alpha = 0;
      targetDiagramMatch.gameObject.SetActive(false);
      targetDiagramMatch.GetComponent<CanvasGroup>().alpha = 0;

      targetQuiz.gameObject.SetActive(true);
      targetQuiz.GetComponent<CanvasGroup>().alpha = 0;
      targetQuiz.LoadQuiz(curQuizData);



      // Counter captured by this question's handler only. Loading the next question replaces both
      // the handler and the counter.
      int _correctCnt = 0;
      targetQuiz.onCorrectQuiz = () =>
      {
        if(curQuizData.type.Equals("Vocabulary"))
        {
          // For Vocabulary the quiz decides completion itself, and the counter is only incremented
          // afterwards.
          if(targetQuiz.CheckCompleteVocaType())
          {
            btnNext.gameObject.SetActive(true);
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_next", 0.5f);
            btnNext.transform.DOScale(Vector3.one * 1.5f, 0.1f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
              btnNext.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).OnComplete(() => { });
            });
          }

          _correctCnt += 1;
          Debug.Log($"targetQuiz {_correctCnt}");
          return;
        }

        if(curQuizData.type.Equals("VocabularyP"))
        {
          _correctCnt += 1;
          Debug.Log($"targetQuiz {_correctCnt}");

          // For VocabularyP the counter is incremented first and passed in. Next is hidden again
          // whenever the check reports the step incomplete.
          if(targetQuiz.CheckCompleteVocaType(curQuizData, _correctCnt))
          {
             btnNext.gameObject.SetActive(true);
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_next", 0.5f);
            btnNext.transform.DOScale(Vector3.one * 1.5f, 0.1f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
              btnNext.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).OnComplete(() => { });
            });
          }
          else
          {
            this.btnNext.gameObject.SetActive(false);
          }

          return;
        }

        // Comprehension, TrueFalse and Ordering questions, matched by substring, show Next on the
        // first correct answer. Any other type never shows it from here.
        if (curQuizData.type.Contains("Comprehension Check") || curQuizData.type.Contains("TrueFalse"))
        {
          btnNext.gameObject.SetActive(true);
          AppManager.Instance.PlayEffect("sound_studycommon_sfx_next", 0.5f);
          btnNext.transform.DOScale(Vector3.one * 1.5f, 0.1f).SetEase(Ease.OutCubic).OnComplete(() =>
          {
            btnNext.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).OnComplete(() => { });
          });
          return;
        }

        if (curQuizData.type.Contains("Ordering"))
        {
          btnNext.gameObject.SetActive(true);
          AppManager.Instance.PlayEffect("sound_studycommon_sfx_next", 0.5f);
          btnNext.transform.DOScale(Vector3.one * 1.5f, 0.1f).SetEase(Ease.OutCubic).OnComplete(() =>
          {
            btnNext.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).OnComplete(() => { });
          });
          return;
        }
      };


    }

    // Quiz API part
    private void RequestBookQuiz(int _idxBook)
    {
      // Cleared synchronously, before the request is sent, so CoWaitQuizData cannot see a question
      // from an earlier load.
      curQuizData = null;
      RequestDao requestDao = new RequestDao();
      requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
      requestDao.bookIndex = _idxBook;

      RequestManager.Instance.doPost(Constants.urlBookStemQuiz, requestDao, (res, responseDao) =>
      {
        // The container becomes visible and the spinner clears on any response, before the result
        // code is checked.
        objQuizDiagramContainer.GetComponent<CanvasGroup>().alpha = 1;

        AppManager.Instance.EnableSpinnerUI(false);
        Debug.Log("<color=green> responseDao </color> : " + responseDao.Serialize());

        RequestManager.Instance.responseDao = responseDao;

        ResultDao resultDao = responseDao.result;
        Debug.Log($"<color=green>result resultMsg </color> : " + resultDao.message);
        Debug.Log($"<color=green>result resultCode</color> : " + resultDao.resultCode);

        if (ResultDao.IsSucess(resultDao))
        {
          AppManager.Instance.selectedBookItemDao.quiz = responseDao.quiz;

          // The list is rebuilt from the response, so a repeated request never appends to old
          // questions.
          questions.Clear();
          for (int i = 0; i < responseDao.quiz.questionList.Count; i++)
          {
            Debug.Log($"responseDao index {i} seq {responseDao.quiz.questionList[i].seq}");
            questions.Add(responseDao.quiz.questionList[i]);
            Debug.Log($"questions index {i} seq {questions[i].seq}");
          }


          // Each Vocabulary question counts its items and every other question counts 1. A
          // Vocabulary question with 5 items plus 4 others gives 9.
          int questionTotalCnt = 0;
          foreach (var _items in questions)
          {
            Debug.Log($"questions index seq {_items.seq}");
            if (_items.type.Equals("Vocabulary"))
            {
              _totalCntVoca = _items.itemList.Count;
              questionTotalCnt += _totalCntVoca;
            }
            else
            {
              questionTotalCnt += 1;
            }
          }
          
          textQuizTotalCnt.text = questionTotalCnt.ToString();

          foreach(var _items in introQuestionsInfo)
          {
            _items.text = questionTotalCnt.ToString() + " Questions";
          }

          int _studyIndex = responseDao.quiz.quizIndex;
          // A quizIndex of 0 means not started. The start endpoint is posted with the same
          // request, and only on success does it resume at lastQuestionNum minus one, floored at
          // 0.
          if (responseDao.quiz.quizIndex == 0)
          {
            RequestManager.Instance.doPost(Constants.urlBookStemQuizStart, requestDao, (_res, _responseDao) =>
            {
              ResultDao _resultDao = _responseDao.result;
              Debug.Log($"<color=green>result resultMsg </color> : " + _resultDao.message);
              Debug.Log($"<color=green>result resultCode</color> : " + _resultDao.resultCode);

              if (ResultDao.IsSucess(_resultDao))
              {
                AppManager.Instance.selectedBookItemDao.quiz.lastQuestionNum = _responseDao.quiz.lastQuestionNum;
                AppManager.Instance.selectedBookItemDao.quiz.quizIndex = _responseDao.quiz.quizIndex;
                idxQuiz = _responseDao.quiz.lastQuestionNum - 1;

                if (idxQuiz < 0) idxQuiz = 0;

                LoadQuiz(questions[idxQuiz]);
              }
            }, null);
          }
          else
          {
            // For a started quiz the resume position is clamped to the list. lastQuestionNum 0
            // gives index 0, and 12 with 10 questions gives index 9.
            idxQuiz = responseDao.quiz.lastQuestionNum - 1;

            if (idxQuiz < 0)
            {
              idxQuiz = 0;
            }
            else if (idxQuiz >= questions.Count)
            {
              idxQuiz = questions.Count - 1;
            }

            LoadQuiz(questions[idxQuiz]);
          }

        }
        else
        {
          AppManager.Instance.EnableSpinnerUI(false);
        }

      }, (req, res) =>
      {
      });

    }

    /// <summary>
    /// Ends the quiz identified by the quizIndex stored on the selected book. The callback runs
    /// only when the server reports success.
    /// </summary>
    private void RequestBookQuizEnd(CallbackEmptyParam _callback)
    {
      RequestDao requestDao = new RequestDao();
      requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
      requestDao.quiz = new RequestBookQuizDao();
      requestDao.quiz.quizIndex = AppManager.Instance.selectedBookItemDao.quiz.quizIndex;


      RequestManager.Instance.doPost(Constants.urlBookStemQuizEnd, requestDao, (res, responseDao) =>
      {
        ResultDao resultDao = responseDao.result;
        Debug.Log($"<color=green>result resultMsg </color> : " + resultDao.message);
        Debug.Log($"<color=green>result resultCode</color> : " + resultDao.resultCode);

        if (ResultDao.IsSucess(resultDao))
        {
          if (_callback != null) _callback();
        }
      }, (req, res) =>
      {
      });
    }

    /// <summary>
    /// Requests the book's result. On success it hides the study panels and shows either the
    /// series-complete popup or, on a first completion, the like popup. It then marks the book
    /// status "4", fills the result frame and rewires its like, read, quiz, diagram and book-detail
    /// buttons. Nothing changes on the screen if the result is not a success.
    /// </summary>
    private void RequestBookResult()
    {
      RequestDao requestDao = new RequestDao();
      requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
      requestDao.book = new RequestBookDao(AppManager.Instance.selectedBookItemDao.idx);

      RequestManager.Instance.doPost(Constants.urlBookResult, requestDao, (res, responseDao) =>
      {
        ResultDao resultDao = responseDao.result;
        Debug.Log($"<color=green>result resultMsg </color> : " + resultDao.message);
        Debug.Log($"<color=green>result resultCode</color> : " + resultDao.resultCode);
        if (ResultDao.IsSucess(resultDao))
        {
          AppManager.Instance.EnableSpinnerUI(false);

          objQuizDiagramContainer.SetActive(false);
          btnLocale.gameObject.SetActive(false);

          objQuizNo.gameObject.SetActive(false);
          textTitle.text = "Result";

          // A non-zero congratulations value selects the series path. Its popup is shown only when
          // a badge image name is present.
          if(responseDao.serieshistory.congratulations != 0) // Series Complete
          {
            AppManager.Instance.PlayEffectNoOneShot("sound_study_sfx_study_complete", 0.5f);
            textBadgeCnt.text = "x" + responseDao.serieshistory.read.ToString();

            objPopupCompleteSeries.SetActive(!string.IsNullOrEmpty(responseDao.serieshistory.badge));
            objPopupCompleteSeries.GetComponent<UIPopupContainer>().Labels[0].text = responseDao.serieshistory.sameSeries;
            objPopupCompleteSeries.GetComponent<UIPopupContainer>().Labels[1].text = $"Series of {responseDao.serieshistory.read} Books";

            var _btnCompleteSeriesClose = objPopupCompleteSeries.GetComponent<UIPopupContainer>().Buttons[1];
            _btnCompleteSeriesClose.onClick.RemoveAllListeners();
            _btnCompleteSeriesClose.onClick.AddListener(() =>
            {
              AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
              objPopupCompleteSeries.SetActive(false);
            });

            var _btnCompleteSeriesOK = objPopupCompleteSeries.GetComponent<UIPopupContainer>().Buttons[0];
            _btnCompleteSeriesOK.onClick.RemoveAllListeners();
            _btnCompleteSeriesOK.onClick.AddListener(() =>
            {
              AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
              objPopupCompleteSeries.SetActive(false);

              string _curBookISBN = AppManager.Instance.selectedBookItemDao.isbn;

              // Finds the book in the app's list by ISBN. A course name of POGO, in any case,
              // opens collection tab 0, and any other opens tab 1.
              int idxBook = AppManager.Instance.bookList.FindIndex(book =>
              {
                return book.isbn.Equals(_curBookISBN);
              });

              string courseName = AppManager.Instance.bookList[idxBook].courseName;

              AppManager.Instance.GetUIView(eScreenType.BookCollection).transform.GetChild(0).GetComponent<CollectionScript>().selectedTabIdx =
                courseName.ToUpper().Equals("POGO") ? 0 : 1;
              AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickMyCollection();
            });

            badgeSeries.GetCoverImg(responseDao.serieshistory.badge, 1, null);
          }
          else
          {
            AppManager.Instance.PlayEffectNoOneShot("sound_study_sfx_result", 0.5f);
            // Like Book - part 1
            objPopupLikeBook.SetActive(responseDao.myhistory.firstComplete != 0);
            // The like popup is shown only on a first completion, with the icon matching the
            // current like state.
            if (responseDao.myhistory.firstComplete != 0)
            {
              BookItemDao _daoBookDataPopup = AppManager.Instance.selectedBookItemDao;

              objLikeIcon.SetActive(_daoBookDataPopup.like == 0);
              objLikeIconActive.SetActive(_daoBookDataPopup.like != 0);

              var _btnLikeBook = objPopupLikeBook.GetComponent<UIPopupContainer>().Buttons[0];
              _btnLikeBook.onClick.RemoveAllListeners();
              _btnLikeBook.onClick.AddListener(() =>
              {
                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

                // Toggles like locally for instant feedback. The server reply then overwrites like
                // and likeCount with its values and updates the result frame too.
                _daoBookDataPopup.like = _daoBookDataPopup.like == 1 ? 0 : 1;
                objLikeIcon.SetActive(_daoBookDataPopup.like == 0);
                objLikeIconActive.SetActive(_daoBookDataPopup.like != 0);

                // Animation
                if (_daoBookDataPopup.like != 0)
                {
                  objLikeIconActive.transform.GetChild(0).localScale = Vector3.one;
                  objLikeIconActive.transform.GetChild(0).DOScale(Vector3.one * 1.5f, 0.25f).SetEase(Ease.OutBack).OnComplete(() =>
                  {
                    objLikeIconActive.transform.GetChild(0).localScale = Vector3.one;
                  });
                }

                // Result
                objResult.GetComponent<FrameResult>().RequestBookLike(_daoBookDataPopup.idx, _daoBookDataPopup.like, (resBook) =>
                {
                  objResult.GetComponent<FrameResult>().imgLike.color = resBook.like == 1 ? Extention.hexToColor("#EA1D24") : Extention.hexToColor("#EBEBEB");
                  objResult.GetComponent<FrameResult>().textLikeCnt.text = resBook.likeCount.ToString();

                  _daoBookDataPopup.like = resBook.like;
                  _daoBookDataPopup.likeCount = resBook.likeCount;

                });

              });


              var _btnCloseBook = objPopupLikeBook.GetComponent<UIPopupContainer>().Buttons[1];
              _btnCloseBook.onClick.RemoveAllListeners();
              _btnCloseBook.onClick.AddListener(() =>
              {
                AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
                objPopupLikeBook.SetActive(false);
              });

              bookCover.GetCoverImg(AppManager.Instance.selectedBookItemDao.cover, 1, null);

            }
          }


          
          // Complete Status       
          AppManager.Instance.selectedBookItemDao.status = "4";

          btnNext.gameObject.SetActive(false);


          objResult.SetActive(true);
          objResult.GetComponent<FrameResult>().SetData(responseDao.myhistory, responseDao.serieshistory);


          // Separate copy holding the result view's like state. Toggling here does not change
          // selectedBookItemDao.
          BookItemDao _daoBookData = new BookItemDao();
          _daoBookData.idx = AppManager.Instance.selectedBookItemDao.idx;
          _daoBookData.isbn = AppManager.Instance.selectedBookItemDao.isbn;
          _daoBookData.likeCount = responseDao.book.likeCount;
          _daoBookData.like = responseDao.book.like;


          objResult.GetComponent<FrameResult>().textLikeCnt.text = _daoBookData.likeCount.ToString();
          objResult.GetComponent<FrameResult>().imgLike.color = _daoBookData.like == 1 ? Extention.hexToColor("#EA1D24") : Extention.hexToColor("#EBEBEB");


          // Like and Read Button
          objResult.GetComponent<FrameResult>().objLikeBtn.GetComponent<Button>().interactable = true;
          objResult.GetComponent<FrameResult>().objLikeBtn.GetComponent<Button>().onClick.RemoveAllListeners();
          objResult.GetComponent<FrameResult>().objLikeBtn.GetComponent<Button>().onClick.AddListener(() =>
          {
            // The button is disabled until the like request answers, so taps cannot send
            // overlapping toggles.
            objResult.GetComponent<FrameResult>().objLikeBtn.GetComponent<Button>().interactable = false;

            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

            _daoBookData.like = _daoBookData.like == 1 ? 0 : 1;

            objResult.GetComponent<FrameResult>().RequestBookLike(_daoBookData.idx, _daoBookData.like, (resBook) =>
            {
              objResult.GetComponent<FrameResult>().objLikeBtn.GetComponent<Button>().interactable = true;
              objResult.GetComponent<FrameResult>().imgLike.color = resBook.like == 1 ? Extention.hexToColor("#EA1D24") : Extention.hexToColor("#EBEBEB");
              objResult.GetComponent<FrameResult>().textLikeCnt.text = resBook.likeCount.ToString();

              _daoBookData.like = resBook.like;
              _daoBookData.likeCount = resBook.likeCount;
            });
          });

          objResult.GetComponent<FrameResult>().objReadBtn.GetComponent<Button>().onClick.RemoveAllListeners();
          objResult.GetComponent<FrameResult>().objReadBtn.GetComponent<Button>().onClick.AddListener(() =>
          {
            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
            // Status is set to "4" again before opening the e-book viewer.
            AppManager.Instance.selectedBookItemDao.status = "4";

            AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
          });


          // Replays the quiz with the same intro, 3 second delay and CoWaitQuizData sequence as
          // OnEnable, requesting the book in the idxBook field.
          objResult.GetComponent<FrameResult>().objQuizBtn.GetComponent<Button>().onClick.RemoveAllListeners();
          objResult.GetComponent<FrameResult>().objQuizBtn.GetComponent<Button>().onClick.AddListener(() =>
          {
            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

            objResult.SetActive(false);
            objQuizDiagramContainer.SetActive(true);

            objQuizNo.gameObject.SetActive(false);
            frameBookInfo.gameObject.SetActive(false);
            GameObject _intro = AppManager.Instance.selectedBookItemDao.status.Equals("4") ? objQuizIntroComplete : objQuizIntro;

            textTitle.text = AppManager.Instance.selectedBookItemDao.title;

            _intro.SetActive(true);

            frameBookInfo.gameObject.SetActive(false);
            AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
            DOVirtual.DelayedCall(3.0f, () =>
            {
              StartCoroutine(CoWaitQuizData(() =>
              {
                _intro.SetActive(false);
                SetQuizTitleInto();

                if(targetQuiz.onStartAction != null)
                {
                  targetQuiz.onStartAction();
                }
              }));
            });

            RequestBookQuiz(idxBook);

          });

          // Replays the diagram with the same 1.5 second intro and start sequence as the
          // diagram-only entry in OnEnable, using the current idxDiagram.
          objResult.GetComponent<FrameResult>().objDiagramBtn.GetComponent<Button>().onClick.RemoveAllListeners();
          objResult.GetComponent<FrameResult>().objDiagramBtn.GetComponent<Button>().onClick.AddListener(() =>
          {
            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
            objResult.SetActive(false);
            objQuizDiagramContainer.SetActive(true);

            frameBookInfo.gameObject.SetActive(false);
            GameObject _intro = AppManager.Instance.selectedBookItemDao.status.Equals("4") ? objDiagramIntroComplete : objDiagramIntro;

            objQuizNo.SetActive(false);
            textTitle.text = AppManager.Instance.selectedBookItemDao.title;

            _intro.SetActive(true);

            frameBookInfo.gameObject.SetActive(false);
            AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
            DOVirtual.DelayedCall(1.5f, () =>
            {
            RequestBookDiagram(idxDiagram, () =>
            {
                targetDiagram.localeList = diagramDao.localeList;
                _intro.SetActive(false);
                SetDiagramTitleInfo();


                if (diagramDao.diagramType.Equals("4")) // diagram match
                {
                  if (targetDiagramMatch.onStartAction != null)
                  {
                    targetDiagramMatch.onStartAction();
                  }
                  Debug.Log($"onStartDiagramAction ");
              }
                else
                {
              if (targetDiagram.onStartAction != null)
                {
                  targetDiagram.onStartAction();
                    }
                    else
                    {
                    StartCoroutine(targetDiagram.CoHoverAllItems());
                    }

                    Debug.Log($"onStartDiagramAction ");
            }
              });
            });
            });

          objResult.GetComponent<FrameResult>().objBookDetailBtn.GetComponent<Button>().onClick.RemoveAllListeners();
          objResult.GetComponent<FrameResult>().objBookDetailBtn.GetComponent<Button>().onClick.AddListener(() =>
          {
            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
            AppManager.Instance.ShowBookDetailPopup(true, true, () =>
            {
              AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);

              // When the detail popup closes, its like flag and count are copied to the result
              // view, but only if it showed this same book.
              if (_daoBookData.isbn.Equals(AppManager.Instance.selectedBookItemDao.isbn)) // Like Setting
              {
                int likeFlag = AppManager.Instance.objPopupBookDetail.transform.GetChild(0).GetComponent<BookDetailScript>().likeFlag;

                string likeCnt = AppManager.Instance.objPopupBookDetail.transform.GetChild(0).GetComponent<BookDetailScript>().bookDetail.textLikeCnt.text;
                objResult.GetComponent<FrameResult>().imgLike.color = likeFlag == 1 ? Extention.hexToColor("#EA1D24") : Extention.hexToColor("#EBEBEB");
                objResult.GetComponent<FrameResult>().textLikeCnt.text = likeCnt;
              }

              AppManager.Instance.ShowBookDetailPopup(false);
              // Closing the detail popup shifts the stored previous screens back by one and marks
              // this screen as current again, undoing the history entry the popup added.
              AppManager.Instance.preScreen = AppManager.Instance.preScreen02;
              AppManager.Instance.preScreen02 = AppManager.Instance.preScreen03;
              AppManager.Instance.curScreen = eScreenType.BookQuizDiagram;
            });
          });





        }

      }, (req, res) =>
      {

      });

    }
  }
}
