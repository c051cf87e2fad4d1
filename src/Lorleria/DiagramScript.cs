/*
 * Drives a Unity screen that fetches the user's saved diagrams from the server, shows one at a
 * time and moves through them by next/prev buttons, a picker popup or an auto-advance countdown.
 * RequestMyDiagram runs on every enable: it stores the list, stamps each entry with its position,
 * lets the popup frame build its current list, wires the navigation and title buttons, then
 * applies language and audio settings. ShowDiagram clears the previous content and either loads a
 * matching diagram (type "4") directly or checks a per-book version in PlayerPrefs and downloads
 * resources first. When auto-play is on, both load paths end by starting CoWaitNextDiagram, which
 * waits for narration or matching, fills a ten-second progress bar and then shows the next entry.
 * The settings popup edits language and audio mode, saves them locally, posts changes to the
 * server and replays the current diagram's completion step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using Lorleria.Http;
using Lorleria.Common;
using BestHTTP;
using UnityEngine.Networking;
using System.IO;
using System.Text;
using Diagram.Match;

namespace Lorleria
{
    /// <summary>
    /// Most fields below are assigned in the inspector. Awake, OnEnable and OnDisable dereference
    /// btnAutoPlay and targetDiagram directly, so those references must be set before the object is
    /// first enabled.
    /// </summary>
    public class DiagramScript : MonoBehaviour
    {
        #region Var - Diagram Show Setting

        /// <summary>
        /// The full server list, replaced on each successful request. Each entry's idxDiagram is
        /// overwritten with its position here, so entries in the popup's curDiagramList can be
        /// mapped back into this list (see GetCurDiagramDao).
        /// </summary>
        public List<DiagramDao> originDiagramList;

        /// <summary>
        /// Renderer for every type except "4". ShowDiagram empties its sentence and diagram
        /// containers before each load, and its bIsCompletedDiagramSoundPlay flag gates
        /// auto-advance in Auto audio mode.
        /// </summary>
        public Diagram.DiagramObject targetDiagram;
        /// <summary>
        /// Used only for diagramType "4". LoadDiagram and LoadDiagramMatch switch this object and
        /// targetDiagram so that only one of them is active.
        /// </summary>
        public DiagramMatchObject targetDiagramMatch;

        [SerializeField]
        private string m_sResourcePath;

        [SerializeField]
        private DiagramDao diagramDao;

        [SerializeField]
        private TextMeshProUGUI textTitle;
        [SerializeField]
        private TextMeshProUGUI textCurrentNum;
        [SerializeField]
        private TextMeshProUGUI textTotalNum;

        /// <summary>
        /// Listeners for both buttons are replaced on every successful RequestMyDiagram. Their
        /// interactable state is recomputed from idxSelected each time a diagram is shown or a
        /// button is clicked.
        /// </summary>
        [SerializeField]
        private Button btnNext;
        [SerializeField]
        private Button btnPrev;

        /// <summary>
        /// Child 0 holds the Image whose fillAmount tracks the auto-advance countdown. The bar is
        /// hidden wherever the countdown is cancelled.
        /// </summary>
        [SerializeField]
        private GameObject objProgressBar;
        /// <summary>
        /// Set true only in the matching load and restart callbacks, and reset to false by
        /// ShowDiagram, LoadDiagram, LoadDiagramMatch and the settings restart. CoWaitNextDiagram
        /// polls it for type "4", and the auto-play toggle checks it.
        /// </summary>
        bool _bIsCompletedDiagramMatch;

        [Header("[ Select Title ]")]
        [SerializeField]
        private Lorleria.Common.ComboBox comboBoxTitle;
        [SerializeField]
        private ScrollRect scrollRectComboBox;
        [SerializeField]
        private Lorleria.DiagramShow.PopupDiagramShowList popupDiagramShowList;

        bool bIsBookLoading;

        #endregion

        #region Var - Settings

        [SerializeField]
        [Header("[ Settings ]")]
        private GameObject objPopupSetting;

        [SerializeField]
        private Button btnAutoPlay;
        [SerializeField]
        private Button btnLocale;

        /// <summary>
        /// Loaded from PlayerPrefs "MyDiagramAutoPlay" in Awake, where 1 means on. Pressing next or
        /// prev clears it and saves 0.
        /// </summary>
        bool _bIsAutoPlay;
        bool _bIsLocale;

        /// <summary>
        /// These colors mark the unselected and selected option buttons in the settings popup.
        /// </summary>
        private Color dimmedColor = Extention.hexToColor("#636363");
        private Color selectedColor = Color.white;

        /// <summary>
        /// Stored as its int value. SetLocaleBtn shows value 0 as "EN". The settings popup compares
        /// this value with each language button's list index, so the button order must follow the
        /// enum values.
        /// </summary>
        [SerializeField]
        EnumTypes.DiagramLanguageMode languageMode;
        /// <summary>
        /// Auto makes CoWaitNextDiagram wait for narration or matching to finish before the
        /// countdown. Manual starts the countdown right away.
        /// </summary>
        [SerializeField]
        EnumTypes.DiagramAudioPlayMode audioPlayMode;

        /// <summary>
        /// PlayerPrefs keys holding the enum ints. They are read only when the server response
        /// carries no locale or play value, and rewritten whenever a mode is applied.
        /// </summary>
        string saveKeywordLanguage = "idxSeletedLanguageDiagramShow";
        string saveKeywordAudio = "idxSeletedAudioDiagramShow";
        #endregion
        #region Unity LifeCycle

        /// <summary>
        /// Awake runs once per object, so the auto-play listener is attached only once even though
        /// OnEnable reruns the whole request. Child 0 of the toggle shows the on state and child 1
        /// the off state.
        /// </summary>
        void Awake()
        {
            _bIsAutoPlay = PlayerPrefs.GetInt("MyDiagramAutoPlay", 0) == 0 ? false : true;
            btnAutoPlay.transform.GetChild(0).gameObject.SetActive(_bIsAutoPlay);
            btnAutoPlay.transform.GetChild(1).gameObject.SetActive(!_bIsAutoPlay);
            btnAutoPlay.onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in");
                _bIsAutoPlay = !_bIsAutoPlay;
                btnAutoPlay.transform.GetChild(0).gameObject.SetActive(_bIsAutoPlay);
                btnAutoPlay.transform.GetChild(1).gameObject.SetActive(!_bIsAutoPlay);
                PlayerPrefs.SetInt("MyDiagramAutoPlay", _bIsAutoPlay ? 1 : 0);

                // When auto-play is switched on after the current diagram's narration or matching
                // has already completed, the countdown starts here, because the load callbacks
                // that normally start it have already run. Switching it off hides the bar and
                // cancels any pending advance.
                if (_bIsAutoPlay && targetDiagram.bIsCompletedDiagramSoundPlay)
                {
                    // StopCoroutine with a string stops only coroutines that were started with the
                    // same string. That is why every start in this class uses the string form
                    // instead of passing the IEnumerator.
                    StopCoroutine("CoWaitNextDiagram");
                    StartCoroutine("CoWaitNextDiagram");
                }
                else if( _bIsAutoPlay && _bIsCompletedDiagramMatch)
                {
                    StopCoroutine("CoWaitNextDiagram");
                    StartCoroutine("CoWaitNextDiagram");
                }
                else
                {
                    objProgressBar.gameObject.SetActive(false);
                    StopCoroutine("CoWaitNextDiagram");
                }

            });
        }

        /// <summary>
        /// Re-syncs the toggle icons and refetches the whole list each time the screen is shown, so
        /// the navigation and picker listeners are rewired from fresh data.
        /// </summary>
        public void OnEnable()
        {
            btnAutoPlay.transform.GetChild(0).gameObject.SetActive(_bIsAutoPlay);
            btnAutoPlay.transform.GetChild(1).gameObject.SetActive(!_bIsAutoPlay);
            RequestMyDiagram();
        }

        //꺼지면
        public void OnDisable()
        {      
            // Stops the renderer's narration sound boxes so audio from the last diagram does not
            // continue while the screen is hidden.
            targetDiagram.StopSoundBoxes();
        }
        #endregion  

        public void RequestMyDiagram()
        {

            // The request carries the access key from the stored login response and the current
            // course index.
            RequestDao requestDao = new RequestDao();
            requestDao.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;
            requestDao.courseIndex = Singleton<RequestManager>.Instance.courseIdx;
            requestDao.locale = "KR"; // 현재 KR 고정

            // The spinner turned on here is turned off by the error callback, by a failed result
            // or an empty list, or else by the load paths inside ShowDiagram.
            AppManager.Instance.EnableSpinnerUI(true);
            Debug.Log("<color=green>RequestDiagram requestDao</color> : " + requestDao.ToString());

            Singleton<RequestManager>.Instance.doPost(Constants.urlMyDiagram, requestDao, (response, responseDao) =>
            {
                Singleton<RequestManager>.Instance.responseDao = responseDao;

                ResultDao result = responseDao.result;

                Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);
                if (ResultDao.IsSucess(result))
                {
                    Debug.Log("<color=green>result IsSucess </color> : " + result.message);


                    // Stamping positions lets a filtered list point back here. For example, three
                    // entries get idxDiagram 0, 1 and 2; if curDiagramList holds entries [2, 0],
                    // then GetCurDiagramDao(0) returns originDiagramList[2].
                    originDiagramList = responseDao.myDiagram.diagramList;

                    for (int i = 0; i < originDiagramList.Count; i++)
                    {
                        originDiagramList[i].idxDiagram = i;
                    }

                    // This call fills curDiagramList and idxSelected, and both are read right
                    // after it, so it must come before the count check and the first ShowDiagram.
                    popupDiagramShowList.frameDiagramList.CheckCurrentDiagramList(originDiagramList);


                    int totalCount = popupDiagramShowList.frameDiagramList.curDiagramList.Count;
                    // With an empty list, the method returns after hiding the spinner. The
                    // previous title, counts and button listeners stay as they were, and the
                    // settings part is not applied.
                    if (totalCount == 0)
                    {
                        AppManager.Instance.EnableSpinnerUI(false);
                        return;
                    }
                    // This entry is used here only for the title. ShowDiagram writes the same
                    // title again for the same index.
                    var currentDiagramDao = GetCurDiagramDao(popupDiagramShowList.frameDiagramList.idxSelected);
                    ShowDiagram(popupDiagramShowList.frameDiagramList.idxSelected);

                    textTotalNum.text = totalCount.ToString();

                    textTitle.text = "[" + currentDiagramDao.topicName + "] " + currentDiagramDao.bookName;


                    // The listeners are cleared first because this callback runs on every enable;
                    // without it the handlers would stack and one click would advance several
                    // times.
                    btnNext.onClick.RemoveAllListeners();
                    btnNext.onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in");
                        // The count is read at click time because the picker popup can rebuild
                        // curDiagramList after these handlers are wired.
                        int diagramCount = popupDiagramShowList.frameDiagramList.curDiagramList.Count;
                        int idxNext = popupDiagramShowList.frameDiagramList.idxSelected + 1;
                        // At the last index the click leaves the selection unchanged, but it still
                        // refreshes the buttons and cancels auto-play below.
                        if (idxNext < diagramCount)
                        {
                            popupDiagramShowList.frameDiagramList.idxSelected = idxNext;
                            ShowDiagram(popupDiagramShowList.frameDiagramList.idxSelected);
                        }
 
                        btnNext.interactable = popupDiagramShowList.frameDiagramList.idxSelected == diagramCount - 1 ? false : true;
                        btnPrev.interactable = popupDiagramShowList.frameDiagramList.idxSelected == 0 ? false : true;

                        // Any manual navigation turns auto-play off and saves 0, so the stored
                        // value that Awake reads is off as well. The pending countdown is
                        // cancelled and its bar hidden.
                        if(_bIsAutoPlay)
                        {
                            _bIsAutoPlay = false;
                            btnAutoPlay.transform.GetChild(0).gameObject.SetActive(_bIsAutoPlay);
                            btnAutoPlay.transform.GetChild(1).gameObject.SetActive(!_bIsAutoPlay);
                            PlayerPrefs.SetInt("MyDiagramAutoPlay", _bIsAutoPlay ? 1 : 0);
                            objProgressBar.gameObject.SetActive(false);
                            StopCoroutine("CoWaitNextDiagram");
                        }
                    });

                    btnPrev.onClick.RemoveAllListeners();
                    btnPrev.onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in");
                        int diagramCount = popupDiagramShowList.frameDiagramList.curDiagramList.Count;
                        // Mirrors the next handler. At index 0 the selection stays unchanged, the
                        // buttons are refreshed and auto-play is cancelled.
                        int idxPrev = popupDiagramShowList.frameDiagramList.idxSelected - 1;
                        if (idxPrev >= 0)
                        {
                            popupDiagramShowList.frameDiagramList.idxSelected = idxPrev;
                            ShowDiagram(popupDiagramShowList.frameDiagramList.idxSelected);
                        }
                        btnNext.interactable = popupDiagramShowList.frameDiagramList.idxSelected == diagramCount - 1 ? false : true;
                        btnPrev.interactable = popupDiagramShowList.frameDiagramList.idxSelected == 0 ? false : true;

                        if (_bIsAutoPlay)
                        {
                            _bIsAutoPlay = false;
                            btnAutoPlay.transform.GetChild(0).gameObject.SetActive(_bIsAutoPlay);
                            btnAutoPlay.transform.GetChild(1).gameObject.SetActive(!_bIsAutoPlay);
                            PlayerPrefs.SetInt("MyDiagramAutoPlay", _bIsAutoPlay ? 1 : 0);
                            objProgressBar.gameObject.SetActive(false);
                            StopCoroutine("CoWaitNextDiagram");
                        }
                    });

                    //combobox select list
                    ComboBoxTitle();

                    // Settings are applied after the first ShowDiagram has started. Server values
                    // for locale and play override the stored preferences when they are present.
                    StartDiagramSettingPart(locale: responseDao.myDiagram.locale, play: responseDao.myDiagram.play);
                }
                else
                {
                    // On a failed result only the spinner is cleared; the current list, title and
                    // listeners are kept.
                    AppManager.Instance.EnableSpinnerUI(false);
                }

            }, (request, response) =>
            {
                //CallbackErrorResponse
                AppManager.Instance.EnableSpinnerUI(false);
            });
        }

        /// <summary>
        /// The argument is an index into curDiagramList, not into originDiagramList.
        /// </summary>
        private void ShowDiagram(int _idxCurDiagramList)
        {
            // For example, with five entries index 4 disables next and index 0 disables prev; with
            // a single entry both are disabled.
            btnNext.interactable = _idxCurDiagramList == popupDiagramShowList.frameDiagramList.curDiagramList.Count - 1 ? false : true;
            btnPrev.interactable = _idxCurDiagramList == 0 ? false : true;

            // Before clearing, this resets the match flag, hides the bar, cancels a pending
            // auto-advance and stops any coroutine still running on the renderer from the previous
            // diagram.
            _bIsCompletedDiagramMatch = false;
            objProgressBar.gameObject.SetActive(false);
            StopCoroutine("CoWaitNextDiagram");
            targetDiagram.StopAllCoroutines();
            if (targetDiagram.tfSentenceContainer.childCount != 0)
            {
                // Destroy takes effect at the end of the frame, so the old children stay in the
                // container, and in childCount, for the rest of this call.
                for (int i = targetDiagram.tfSentenceContainer.childCount - 1; i >= 0; i--)
                {
                    Destroy(targetDiagram.tfSentenceContainer.GetChild(i).gameObject);
                }
            }

            if (targetDiagram.tfDiagramContainer.childCount != 0)
            {
                for (int i = targetDiagram.tfDiagramContainer.childCount - 1; i >= 0; i--)
                {
                    Destroy(targetDiagram.tfDiagramContainer.GetChild(i).gameObject);
                }
            }
            
            Debug.Log("ShowDiagram _idxDiagram" + _idxCurDiagramList.ToString());
            diagramDao = GetCurDiagramDao(_idxCurDiagramList);
            textCurrentNum.text = (_idxCurDiagramList + 1).ToString();
            
            textTitle.text = "[" + diagramDao.topicName + "] " + diagramDao.bookName;

            var bookData = diagramDao.isbn;
            // keyBookData is set to the isbn before the type branch, so both the matching path and
            // the download path share it.
            AppManager.Instance.keyBookData = bookData;
            // Type "4" entries are link pairs shown by the matcher and need no resource download.
            // Empty localized words are filled with a marker, e.g. word "cat" becomes "[ Empty ]
            // cat".
            if (diagramDao.diagramType.Equals("4"))
            {
                foreach (var link in diagramDao.linkList)
                {
                    if (string.IsNullOrEmpty(link.primary.wordLocale))
                        link.primary.wordLocale = "[ Empty ] " + link.primary.word;

                    if (string.IsNullOrEmpty(link.secondary.wordLocale))
                        link.secondary.wordLocale = "[ Empty ] " + link.secondary.word;
                }
                // The spinner is cleared before the matcher loads, since the matching path does
                // not touch the spinner again.
                AppManager.Instance.EnableSpinnerUI(false);
                LoadDiagramMatch(diagramDao);
                return;
            }

            //resource 다운로드
            m_sResourcePath = Constants.ResourcePath + "diagram/" + bookData + "/";

            // The version is stored per book; isbn "123" uses the key "diagram_123".
            string sKeyMyDiagramVersion = "diagram_" + bookData;
            string sCurMyDiagramVersion = PlayerPrefs.GetString(sKeyMyDiagramVersion, "");
            // The first time a book is seen, its server version is saved at once. The comparison
            // below then finds the versions equal, and the download decision falls to the folder
            // check.
            if (string.IsNullOrEmpty(sCurMyDiagramVersion))
            {
                PlayerPrefs.SetString(sKeyMyDiagramVersion, diagramDao.resource.version);
            }

            // Any mismatch between the stored version and the server version means a download,
            // whether the stored value is older or newer.
            bool bNeedDownload = !diagramDao.resource.version.Equals(sCurMyDiagramVersion);

            if (bNeedDownload == false)
            {
                //버전은 같지만
                //실제 파일이 없을수도 있다. (또는 초기 디이겨그램 선택 시 최초 다운로드 경우)
                if (!System.IO.Directory.Exists(m_sResourcePath))
                {
                    // Equal versions with no local folder still force a download.
                    bNeedDownload = true;
                    Debug.Log("Directory.Exists false bNeedDownload" + bNeedDownload.ToString());
                }
            }

            Debug.Log(" m_sResourcePath" + m_sResourcePath);
            Debug.Log(" bNeedDownload" + bNeedDownload.ToString());

            // These AppManager fields are handed to the download popup: the URL, the version, the
            // base folder without the isbn, and a flag marking the download as diagram resources.
            if (bNeedDownload)
            {
                AppManager.Instance.EnableSpinnerUI(false);
                AppManager.Instance.keyBookData = diagramDao.isbn;
                AppManager.Instance.downloadUrlBookData = diagramDao.resource.path;
                AppManager.Instance.versionBookData = diagramDao.resource.version;
                AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                AppManager.Instance.bIsDownloadDiagramResource = true;

                AppManager.Instance.EnableSpinnerUI(true);
               
                AppManager.Instance.ShowDownloadingPopupSlient( true);
                // The DownloadScript sits on child 0 of the downloading popup. Its overlay is
                // hidden and the silent download is started.
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().objOverlay.SetActive(false);
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().StartSlientDownload();
                // The completion handler is reassigned on every download. It hides the popup,
                // switches the screen to BookCourse and then loads the diagram the same way as the
                // no-download branch.
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>
                {
                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in");
                    AppManager.Instance.ShowDownloadingPopup(false);
                    AppManager.Instance.SetCurrentScreen(eScreenType.BookCourse);

                    AppManager.Instance.EnableSpinnerUI(true);
                    // After layout, the renderer gets its locale list, the spinner is cleared and
                    // CompleteQuestion(false, ...) runs. Its callback starts the countdown only
                    // when auto-play is on.
                    LoadDiagram(diagramDao, () =>
                    {
                        //학습 완료 시 버튼 누를 경우를 대비해!
                        targetDiagram.localeList = diagramDao.localeList;
                        AppManager.Instance.EnableSpinnerUI(false);
                        targetDiagram.CompleteQuestion(false, () =>
                        {
                            Debug.Log($"CompleteQuestion _bIsAutoPlay {_bIsAutoPlay} bIsCompletedDiagramSoundPlay {targetDiagram.bIsCompletedDiagramSoundPlay}");
                            if (_bIsAutoPlay)
                            {
                                StopCoroutine("CoWaitNextDiagram");
                                StartCoroutine("CoWaitNextDiagram");
                            }
                        });
                    });
                };
            }
            else
            {
                // The resources are current and present, so the diagram loads straight from the
                // local folder.
                AppManager.Instance.EnableSpinnerUI(true);
                
                LoadDiagram(diagramDao, () => 
                { 
                    //학습 완료 시 버튼 누를 경우를 대비해!
                    targetDiagram.localeList = diagramDao.localeList;
                    AppManager.Instance.EnableSpinnerUI(false);
                    targetDiagram.CompleteQuestion(false, () => {
                        Debug.Log($"CompleteQuestion _bIsAutoPlay {_bIsAutoPlay} bIsCompletedDiagramSoundPlay {targetDiagram.bIsCompletedDiagramSoundPlay}");
                        if (_bIsAutoPlay)
                        {
                            StopCoroutine("CoWaitNextDiagram");
                            StartCoroutine("CoWaitNextDiagram");
                        }
                    });
                });
            }
            
        }
      
        /// <summary>
        /// Puts the renderer into show mode, clears its cleared-question flag, hides the matcher
        /// and sets both the renderer and the sentence frame to alpha 0 before loading.
        /// </summary>
        private void LoadDiagram( DiagramDao diagramDao, Action _OnComplete = null)
        {
            targetDiagram.bIsDiagramShowMode = true;
            targetDiagram.bIsClearQuestion = false;
            _bIsCompletedDiagramMatch = false;
            var bookData = diagramDao.isbn;
            Debug.Log("LoadDiagram " + bookData);


            targetDiagram.gameObject.SetActive(true);
            targetDiagramMatch.gameObject.SetActive(false);
            targetDiagram.GetComponent<CanvasGroup>().alpha = 0f;

            targetDiagram.frameSentence.SetActive(false);
            targetDiagram.frameSentence.GetComponent<CanvasGroup>().alpha = 0f;

            bool _bIsSentenceType = false;
            targetDiagram.questionList = diagramDao.questionList;
            // Only types "2" and "3" with a non-empty sentenceList use the sentence frame. Those
            // types with zero sentences get the diagram-only layout.
            if( diagramDao.diagramType.Equals("2") || diagramDao.diagramType.Equals("3"))
            {
                if(diagramDao.sentenceList.Count != 0)
                {
                    _bIsSentenceType = true;
                    targetDiagram.frameSentence.SetActive(true);
                    targetDiagram.bIsCorrectMode = true;
                    targetDiagram.LoadSentenceBox(diagramDao.sentenceList, targetDiagram.questionList);
                }
            }
            else
            {
                targetDiagram.frameSentence.SetActive(false);
            }

            // bIsCorrectMode is set true for every non-matching type, including those without
            // sentences.
            targetDiagram.bIsCorrectMode = true;
            targetDiagram.LoadDiagram(bookData, () =>
            {
                // The frame height is the renderer height minus 86. For example, with a renderer
                // of 1000 the frame is 914: a 1200-tall diagram gives minHeight 914 and a scale of
                // about 0.76, while a 600-tall one gives minHeight 600 for sentence types or 914
                // otherwise.
                float diagramHeight = targetDiagram.tfDiagramContainer.GetComponent<RectTransform>().rect.height;
                float frameHeight = targetDiagram.GetComponent<RectTransform>().rect.height - 86f;
                var parent = targetDiagram.tfDiagramContainer.parent;
                if (diagramHeight > frameHeight)
                {
                    parent.GetComponent<LayoutElement>().minHeight = frameHeight;
                    
                }
                else
                {
                    parent.GetComponent<LayoutElement>().minHeight = _bIsSentenceType? diagramHeight: frameHeight;
                }

                if (_bIsSentenceType)
                {
                    targetDiagram.frameSentence.GetComponent<LayoutElement>().minHeight = frameHeight;
                }
                var deltaSize = parent.GetComponent<RectTransform>().sizeDelta;
                // The parent's height is forced to the frame height in every case; its width is
                // kept.
                parent.GetComponent<RectTransform>().sizeDelta = new Vector2(deltaSize.x, frameHeight);

                float ratio = frameHeight / diagramHeight;
                // Only shrinking is applied. When the ratio is 1 or more, this code leaves
                // localScale unchanged.
                if (ratio < 1f)
                {
                    targetDiagram.tfDiagramContainer.localScale = Vector3.one * ratio;
                }
                
                // The caller's callback runs only after the layout above has been set.
                _OnComplete?.Invoke();
            });
            
        }
       
        IEnumerator CoLoadSentenceGrp(string _diagramId, Action _OnComplete)
        {
            yield return null;
            targetDiagram.LoadSentenceBox(diagramDao.sentenceList, targetDiagram.questionList);
        }

        /// <summary>
        /// Shows the matcher instead of the renderer, sets it to alpha 0 and resets its cards
        /// before loading the given entry.
        /// </summary>
        private void LoadDiagramMatch(DiagramDao _diagramDao, Action _OnComplete = null)
        {
            targetDiagram.bIsDiagramShowMode = true;
            targetDiagram.bIsClearQuestion = false;
            _bIsCompletedDiagramMatch = false;
            targetDiagram.gameObject.SetActive(false);
            targetDiagramMatch.gameObject.SetActive(true);
            targetDiagramMatch.GetComponent<CanvasGroup>().alpha = 0f;
            targetDiagramMatch.ResetDiagramMatchCard();

            // The completion callback marks matching as done and rewires every item button.
            targetDiagramMatch.LoadDiagramMatchComplete(_diagramDao, () =>
            {
                _bIsCompletedDiagramMatch = true;
                foreach (var item in targetDiagramMatch.matchSet.setItems)
                {
                    item.btnItem.onClick.RemoveAllListeners();
                    item.btnItem.onClick.AddListener(() =>
                    {
                        // All items are disabled while one selection coroutine runs and re-enabled
                        // in its callback, so two selections cannot overlap.
                        foreach (var subItem in targetDiagramMatch.matchSet.setItems)
                        {
                            subItem.btnItem.interactable = false;
                        }
                        StartCoroutine(targetDiagramMatch.SelectMatchSetItem(item, () =>
                        {
                            foreach (var subItem in targetDiagramMatch.matchSet.setItems)
                            {
                                subItem.btnItem.interactable = true;
                            }
                        }));
                    });
                }

                Debug.Log($"CompleteQuestion _bIsAutoPlay {_bIsAutoPlay} bIsCompletedDiagramSoundPlay {targetDiagram.bIsCompletedDiagramSoundPlay}");
                // With auto-play on, the countdown starts once matching has loaded; otherwise the
                // bar is hidden and any pending advance is cancelled.
                if (_bIsAutoPlay)
                {
                    StopCoroutine("CoWaitNextDiagram");
                    StartCoroutine("CoWaitNextDiagram");
                }
                else
                {
                    objProgressBar.gameObject.SetActive(false);
                    StopCoroutine("CoWaitNextDiagram");
                }
            });
            // The caller's callback runs right after the load is started, not after the completion
            // callback above.
            _OnComplete?.Invoke();
        }

        /// <summary>
        /// The first guard uses originDiagramList's count and the later guards use curDiagramList's
        /// count. With five origin entries and idxSelected 4, the coroutine ends at once.
        /// </summary>
        IEnumerator CoWaitNextDiagram()
        {
            if (popupDiagramShowList.frameDiagramList.idxSelected >= originDiagramList.Count -1)
            {
                yield break;
            }

            // In Auto mode this polls every 0.1 s for the completion flag that fits the type.
            // WaitForSeconds uses scaled time, so polling pauses while a popup has set timeScale
            // to 0.
            if (audioPlayMode == EnumTypes.DiagramAudioPlayMode.Auto)
            {
                if (diagramDao.diagramType.Equals("4"))
                {
                    while (!_bIsCompletedDiagramMatch)
                        yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    while (!targetDiagram.bIsCompletedDiagramSoundPlay)
                        yield return new WaitForSeconds(0.1f);

                }
            }

            Debug.Log(" CoWaitNextDiagram");
            // The next index is fixed before the countdown starts. Manual navigation during the
            // countdown stops this coroutine by name anyway.
            int _nextIdx = popupDiagramShowList.frameDiagramList.idxSelected + 1;

            if (_nextIdx >= popupDiagramShowList.frameDiagramList.curDiagramList.Count)
            {
                yield break;
            }

            objProgressBar.gameObject.SetActive(true);
            var imgBar  = objProgressBar.transform.GetChild(0).GetComponent<Image>();
            imgBar.fillAmount = 0f;
            // The countdown adds Time.deltaTime, which is 0 while timeScale is 0, so open popups
            // freeze the bar. At 2.5 s the fill is 0.25, and it is clamped to 1 at the end.
            float duration = 10f;
            float curTime = 0f;
            float amo = curTime / duration;
            while (curTime < duration)
            {
                curTime += Time.deltaTime;
                amo = curTime / duration;
                imgBar.fillAmount = amo > 1f ? 1f : amo;
                yield return new WaitForEndOfFrame();
            }

            Debug.Log($" CoWaitNextDiagram _nextIdx {_nextIdx} ");
            // The bound is checked again because the picker can rebuild curDiagramList during the
            // countdown. ShowDiagram stops this coroutine by name, and the chain continues only
            // through the new diagram's completion callback.
            if (_nextIdx < popupDiagramShowList.frameDiagramList.curDiagramList.Count)
            {
                popupDiagramShowList.frameDiagramList.idxSelected = _nextIdx;
                ShowDiagram(popupDiagramShowList.frameDiagramList.idxSelected);
            }

        }


        //combobox 선택했을 때 처리를 하는 곳 함수
        private void ComboBoxTitle()
        {
            // The item container is made active. Clicking the selected item opens the list popup,
            // pauses sound and sets timeScale to 0; each exit path below sets it back to 1.
            comboBoxTitle.itemContainer.SetActive(true);

            comboBoxTitle.objSelectedItem.GetComponent<Button>().onClick.RemoveAllListeners();
            comboBoxTitle.objSelectedItem.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PauseSound();
                Time.timeScale = 0f;
                AppManager.Instance.PlayEffect("sound_common_button_default_in");
                popupDiagramShowList.gameObject.SetActive(true);
                // Once the popup has its data, picking an index resumes time, stops (not resumes)
                // sound, refreshes the total count, stores the index and shows that diagram.
                popupDiagramShowList.SetData(originDiagramList, () => {
                    popupDiagramShowList.frameDiagramList.scrollRectDiagramShowList.OnSelectedIndex = (idx) =>
                    {
                        Time.timeScale = 1f;
                        AppManager.Instance.StopSound();
                        textTotalNum.text = popupDiagramShowList.frameDiagramList.curDiagramList.Count.ToString();

                        popupDiagramShowList.frameDiagramList.idxSelected = idx;
                        ShowDiagram(idx);
                        popupDiagramShowList.gameObject.SetActive(false);
                        
                    };
                });

                // Closing the popup without picking re-shows a diagram only when the selected
                // entry's isbn differs from the shown one; otherwise the current diagram stays and
                // its sound resumes.
                popupDiagramShowList.btnClose.onClick.RemoveAllListeners();
                popupDiagramShowList.btnClose.onClick.AddListener(() =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_close");
                    popupDiagramShowList.gameObject.SetActive(false);
                    textTotalNum.text = popupDiagramShowList.frameDiagramList.curDiagramList.Count.ToString();

                    // This local variable shadows the field; this.diagramDao is still the diagram
                    // on screen. Two entries with the same isbn count as the same diagram here.
                    var diagramDao = GetCurDiagramDao(popupDiagramShowList.frameDiagramList.idxSelected);
                    if (this.diagramDao.isbn != diagramDao.isbn)
                    {
                        ShowDiagram(popupDiagramShowList.frameDiagramList.idxSelected);
                    }
                    Time.timeScale = 1f;
                    AppManager.Instance.ResumeSound();

                });
            });
        }

        /// <summary>
        /// Maps an index in curDiagramList to its entry in originDiagramList through the stamped
        /// idxDiagram. An index outside curDiagramList makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private DiagramDao GetCurDiagramDao(int idx)
        {
            int idxDiagram = popupDiagramShowList.frameDiagramList.curDiagramList[idx].idxDiagram;
            var diagramDao = originDiagramList[idxDiagram];
            return diagramDao;
        }

        private void StartDiagramSettingPart(string locale = null, string play = null)
        {
            Debug.Log("StartDiagramSettingPart");
            // With no server locale, the stored value is used, defaulting to enum value 0.
            if (string.IsNullOrEmpty(locale))
            {
                languageMode = (EnumTypes.DiagramLanguageMode)PlayerPrefs.GetInt(saveKeywordLanguage, 0);
            }
            else
            {
                // "locale":"ko_KR", "locale":"en_US" "locale":"en_kr"
                languageMode = locale.Equals("ko_KR") ? EnumTypes.DiagramLanguageMode.Kr : locale.Equals("en_US") ? EnumTypes.DiagramLanguageMode.En : locale.Equals("en_kr") ? EnumTypes.DiagramLanguageMode.Both : EnumTypes.DiagramLanguageMode.En;
                // "ko_KR" maps to Kr, "en_US" to En and "en_kr" to Both; any other string, e.g.
                // "ja_JP", falls back to En. The result is saved.
                PlayerPrefs.SetInt(saveKeywordLanguage, (int)languageMode);
            }

            if (string.IsNullOrEmpty(play))
            {
                // With no server play value, the stored value is used, defaulting to enum value 0.
                audioPlayMode = (EnumTypes.DiagramAudioPlayMode)PlayerPrefs.GetInt(saveKeywordAudio, 0);
            }
            else
            {
                // "play":"Y", "play":"N"
                audioPlayMode = play.Equals("Y") ? EnumTypes.DiagramAudioPlayMode.Auto : play.Equals("N") ? EnumTypes.DiagramAudioPlayMode.Manual : EnumTypes.DiagramAudioPlayMode.Auto;
                // "Y" maps to Auto and "N" to Manual; any other value falls back to Auto. The
                // result is saved.
                PlayerPrefs.SetInt(saveKeywordAudio, (int)audioPlayMode);
            }

            SetLocaleBtn();

            // The resolved modes are pushed to the renderer before the settings button is wired.
            targetDiagram.SetLocaleMode(languageMode, audioPlayMode, false);

            btnLocale.transform.GetChild(0).gameObject.SetActive(true);
            // The listener is replaced on each successful request, so it always captures the
            // current fields.
            btnLocale.onClick.RemoveAllListeners();
            btnLocale.onClick.AddListener(() =>
            { 
                AppManager.Instance.PlayEffect("sound_common_button_default_in");
                objPopupSetting.SetActive(true);
                AppManager.Instance.PauseSound();
                Time.timeScale = 0f;

                var diagramSetting = objPopupSetting.GetComponent<DiagramShow.PopupDiagramSetting>();

                diagramSetting.txtTitle.text = "Diagram Show Language";

                // Button clicks change only these local copies; the fields change only in the OK
                // handler, so Cancel and Close discard the choices.
                int _idxSeletedLanguage = (int)languageMode; 

                // The language buttons are set up inside RequestLanguage's callback, while the
                // audio buttons below are set up right away. Each button's list index is compared
                // with the enum int.
                diagramSetting.RequestLanguage(()=> {
                    for (int i = 0; i < diagramSetting.languageBtns.Count; i++)
                    {
                        int idxLanguage = i;
                        bool _bIsSetALanguage = (_idxSeletedLanguage == idxLanguage);
                        var languageBtn = diagramSetting.languageBtns[i].GetComponent<Button>();

                        languageBtn.transform.GetChild(0).gameObject.SetActive(_bIsSetALanguage);
                        languageBtn.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = _bIsSetALanguage ? selectedColor : dimmedColor;

                        languageBtn.onClick.RemoveAllListeners();
                        languageBtn.onClick.AddListener(() =>
                        {
                            AppManager.Instance.PlayEffect("sound_common_button_default_in");
                            _idxSeletedLanguage = idxLanguage;

                            foreach (var _go in diagramSetting.languageBtns)
                            {
                                // The highlight is chosen by object identity, so exactly the
                                // clicked button gets its marker and the selected color.
                                bool _bIsSelected = _go == languageBtn.gameObject;

                                _go.transform.GetChild(0).gameObject.SetActive(_bIsSelected);
                                _go.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = _bIsSelected ? selectedColor : dimmedColor;
                            }
                        });
                    }
                });
                

                int _idxSeletedAudio = (int)audioPlayMode;
                for (int i = 0; i < diagramSetting.audioTypeBtns.Count; i++)
                {
                    int idxAudio = i;
                    bool _bIsSetAAudio = (_idxSeletedAudio == idxAudio);
                    var audioBtn = diagramSetting.audioTypeBtns[i].GetComponent<Button>();

                    audioBtn.transform.GetChild(0).gameObject.SetActive(_bIsSetAAudio);
                    // On each audio button, child 0 is the selection marker, and child 1's two
                    // children are an icon and a label that take the selected or dimmed color.
                    audioBtn.transform.GetChild(1).GetChild(0).GetComponent<Image>().color = _bIsSetAAudio ? selectedColor : dimmedColor;
                    audioBtn.transform.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().color = _bIsSetAAudio ? selectedColor : dimmedColor;

                    audioBtn.onClick.RemoveAllListeners();
                    audioBtn.onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in");
                        _idxSeletedAudio = idxAudio;

                        foreach (var _go in diagramSetting.audioTypeBtns)
                        {
                            bool _bIsSelected = _go == audioBtn.gameObject;

                            _go.transform.GetChild(0).gameObject.SetActive(_bIsSelected);
                            _go.transform.GetChild(1).GetChild(0).GetComponent<Image>().color = _bIsSelected ? selectedColor : dimmedColor;
                            _go.transform.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().color= _bIsSelected ? selectedColor : dimmedColor;
                        }
                    });

                }

                // Close and Cancel behave the same: they hide the popup, restore timeScale and
                // resume sound, and nothing is saved.
                diagramSetting.btnClose.onClick.RemoveAllListeners();
                diagramSetting.btnClose.onClick.AddListener(() =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_close");
                    objPopupSetting.SetActive(false);
                    Time.timeScale = 1f;
                    AppManager.Instance.ResumeSound();
                });

                diagramSetting.btnCancel.onClick.RemoveAllListeners();
                diagramSetting.btnCancel.onClick.AddListener(() =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_close");
                    objPopupSetting.SetActive(false);
                    Time.timeScale = 1f;
                    AppManager.Instance.ResumeSound();
                });

                diagramSetting.btnOK.onClick.RemoveAllListeners();
                diagramSetting.btnOK.onClick.AddListener(() =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_close");
                    objPopupSetting.SetActive(false);

                    // 기존 값과 저장 값이 다를 경우에만 Callback 호출
                    EnumTypes.DiagramAudioPlayMode beforeApm = audioPlayMode;
                    EnumTypes.DiagramLanguageMode  beforeLcm = languageMode;
                    EnumTypes.DiagramAudioPlayMode settingApm = (EnumTypes.DiagramAudioPlayMode)_idxSeletedAudio;
                    EnumTypes.DiagramLanguageMode  settingLcm = (EnumTypes.DiagramLanguageMode)_idxSeletedLanguage;
                    // When neither mode changed, the handler only restores time and sound.
                    if (beforeApm == settingApm && beforeLcm == settingLcm)
                    {
                        Time.timeScale = 1f;
                        AppManager.Instance.ResumeSound();
                        return;
                    }

                    // Only the changed parts are posted, so one OK can send two requests. Kr is
                    // sent as "ko_KR", En as "en_US" and anything else as "en_kr".
                    if (beforeLcm != settingLcm)
                    { 
                        // ※참고, locale 값은 ko_KR(한국어), en_US(영어), en_kr(영한혼합)으로 지정합니다.
                        string wrLocale = settingLcm == EnumTypes.DiagramLanguageMode.Kr ? "ko_KR" : settingLcm == EnumTypes.DiagramLanguageMode.En ? "en_US" : "en_kr";
                        RequestDiagramSettingLocale(wrLocale);
                    }
                    if (beforeApm != settingApm)
                    {
                        // "play":"Y" = 해설 자동 재생, "play":"N" = 해설 수동 재생
                        RequestDiagramSettingAudioPlay(settingApm == EnumTypes.DiagramAudioPlayMode.Auto ? "Y" : "N");
                    }

                    // The fields and preferences are updated without waiting for the server
                    // replies, whatever their results.
                    audioPlayMode = (EnumTypes.DiagramAudioPlayMode)_idxSeletedAudio;
                    languageMode = (EnumTypes.DiagramLanguageMode)_idxSeletedLanguage;

                    PlayerPrefs.SetInt(saveKeywordLanguage, (int)languageMode);
                    PlayerPrefs.SetInt(saveKeywordAudio, (int)audioPlayMode);

                    SetLocaleBtn();
                    targetDiagram.SetLocaleMode(languageMode, audioPlayMode, false);

                    Time.timeScale = 1f;
                    AppManager.Instance.ResumeSound();

                    // Diagram Type 4
                    if (diagramDao.diagramType.Equals("4"))
                    {
                        // A matching diagram is restarted with the new modes: the flag and bar are
                        // reset, and the item buttons are rewired just as in LoadDiagramMatch
                        // before returning.
                        _bIsCompletedDiagramMatch = false;
                        objProgressBar.gameObject.SetActive(false);
                        StopCoroutine("CoWaitNextDiagram");
                        Debug.Log("StopCoroutine CoWaitNextDiagram");
                        targetDiagramMatch.ReStartDiagramMatch(() =>
                        {
                            _bIsCompletedDiagramMatch = true;

                            foreach (var item in targetDiagramMatch.matchSet.setItems)
                            {
                                item.btnItem.onClick.RemoveAllListeners();
                                item.btnItem.onClick.AddListener(() =>
                                {
                                    foreach (var subItem in targetDiagramMatch.matchSet.setItems)
                                    {
                                        subItem.btnItem.interactable = false;
                                    }

                                    StartCoroutine(targetDiagramMatch.SelectMatchSetItem(item, () =>
                                    {
                                        foreach (var subItem in targetDiagramMatch.matchSet.setItems)
                                        {
                                            subItem.btnItem.interactable = true;
                                        }
                                    }));
                                });
                            }
                            Debug.Log($"CompleteQuestion _bIsAutoPlay {_bIsAutoPlay} bIsCompletedDiagramSoundPlay {targetDiagram.bIsCompletedDiagramSoundPlay}");
                            if (_bIsAutoPlay)
                            {
                                StopCoroutine("CoWaitNextDiagram");
                                StartCoroutine("CoWaitNextDiagram");
                            }
                            else
                            {
                                objProgressBar.gameObject.SetActive(false);
                                StopCoroutine("CoWaitNextDiagram");
                            }
                        });
                        return;
                    }

                    // When the renderer is inactive, nothing more is applied.
                    if (!targetDiagram.gameObject.activeSelf)
                    {
                        return;
                    }

                    // The locale change is applied to the renderer. If its question is not cleared
                    // yet, the handler stops here; otherwise the completion step is replayed.
                    targetDiagram.ApplyLocaleMode();

                    if (!targetDiagram.bIsClearQuestion)
                        return;

                    objProgressBar.gameObject.SetActive(false);
                    StopCoroutine("CoWaitNextDiagram");
                    Debug.Log("StopCoroutine CoWaitNextDiagram");
                    targetDiagram.StopSoundBoxes();
                    // The sound-done flag is reset before the replay so that a countdown started
                    // in Auto mode waits for the new narration instead of firing at once.
                    targetDiagram.bIsCompletedDiagramSoundPlay = false;
                    targetDiagram.CompleteQuestion(false, () =>
                    {
                        Debug.Log($"CompleteQuestion  bIsCompletedDiagramSoundPlay {targetDiagram.bIsCompletedDiagramSoundPlay}");
                        if (_bIsAutoPlay)
                        {
                            StopCoroutine("CoWaitNextDiagram");
                            StartCoroutine("CoWaitNextDiagram");
                        }
                        else
                        {
                            objProgressBar.gameObject.SetActive(false);
                            StopCoroutine("CoWaitNextDiagram");
                        }
                    });
                });
            });
        }

        private void SetLocaleBtn()
        {
            // Child 1 is shown in Auto mode and child 2 in Manual mode. Child 3's label shows "EN"
            // for enum value 0, "KR" for Kr and "EN/KR" otherwise.
            btnLocale.transform.GetChild(1).gameObject.SetActive(audioPlayMode == EnumTypes.DiagramAudioPlayMode.Auto);
            btnLocale.transform.GetChild(2).gameObject.SetActive(audioPlayMode == EnumTypes.DiagramAudioPlayMode.Manual);
            btnLocale.transform.GetChild(3).GetComponent<TextMeshProUGUI>().text = (int)languageMode == 0 ? "EN" : (languageMode == EnumTypes.DiagramLanguageMode.Kr ? "KR" : "EN/KR");
        }

        /// <summary>
        /// Posts the new locale with only the access key. The reply is logged, and neither a
        /// success nor a failure changes any state here.
        /// </summary>
        private void RequestDiagramSettingLocale(string _locale)
        {
            RequestDao requestDao = new RequestDao();
            requestDao.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;
            requestDao.locale = _locale;

            Singleton<RequestManager>
                .Instance.doPost(Constants.urlMyDiagramLocale, requestDao, (response, responseDao) =>
            {
                ResultDao result = responseDao.result;

                 Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                 Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);

                if (ResultDao.IsSucess(result))
                {
                 
                }
                else
                {

                }
            }, (request, response) =>
            {
            });

        }
        /// <summary>
        /// Posts the play flag "Y" or "N" with the access key. The reply is logged, and the local
        /// modes were already applied by the caller.
        /// </summary>
        private void RequestDiagramSettingAudioPlay(string _play)
        {
            RequestDao requestDao = new RequestDao();
            requestDao.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;
            requestDao.play = _play;

            Singleton<RequestManager>
                .Instance.doPost(Constants.urlMyDiagramAudioPlay, requestDao, (response, responseDao) =>
                {
                    ResultDao result = responseDao.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                    Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);

                    if (ResultDao.IsSucess(result))
                    { 
                    }
                    else
                    { 
                    }
                }, (request, response) =>
                {
                });
        }
    }
}
