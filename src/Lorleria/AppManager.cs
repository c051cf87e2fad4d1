/*
 * Builds the whole app shell in code on Awake. Each screen becomes an inactive container with its
 * script on a child and is registered in uiViews; then the drawer, popups, spinner, toast and four
 * audio sources are added, and Loading is shown. Navigation keeps the current screen plus three
 * previous ones, shifted by SetCurrentScreen and popped by GoToPreScreen, and ShowView makes one
 * registered view active. Toast, effect and voice playback run as coroutines whose handles are
 * kept, so a newer call can cancel the old one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using Lorleria.Http;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

namespace Lorleria
{
    public delegate void CallbackEmptyParam();
    public delegate void CallbackResponse(HTTPResponse res, ResponseDao responseDao);

    public enum eScreenType
    {
        Splash,
        Loading,
        Login,
        SelectTopics,
        Main,
        BookSearch,
        BookCourse,
        BookCollection,
        BookQuizDiagram,
        EbookViewer,
        Download,
        Setting,
        Webview,
    }

    public class AppManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake without any check, so the last AppManager to wake is the one other
        /// code reaches.
        /// </summary>
        public static AppManager Instance;

        #region UI
        /// <summary>
        /// curScreen is the screen shown now; preScreen is the most recent earlier screen, then
        /// preScreen02, then preScreen03. All start at Splash, the enum's first value.
        /// </summary>
        public eScreenType curScreen, preScreen, preScreen02, preScreen03;

        [NonSerialized] public GameObject objDrawer, objPopupBookDetail, objPopupDownloading;
        [NonSerialized] public EbookViewerScript eBookViewerScript;
        [NonSerialized] public WebviewScript webviewScript;
        [NonSerialized] public AudioSource activeEffectNoOneShot;

        /// <summary>
        /// Holds one inactive container per screen, filled by AddView and read by ShowView and
        /// GetUIView.
        /// </summary>
        private readonly Dictionary<eScreenType, GameObject> uiViews = new Dictionary<eScreenType, GameObject>();
        private GameObject objSpinner, objBookDetailDim;
        private TextMeshProUGUI textToast;
        private AudioSource audioEffect, audioVoice, audioBGM;
        private Action onCloseBookDetail;
        private Coroutine coToast, coSound;
        /// <summary>
        /// Pause leaves isPlaying false, so this flag keeps CoPlaySound waiting instead of treating
        /// a paused voice as finished.
        /// </summary>
        private bool bIsPauseSound;
        #endregion

        #region Data
        public BookItemDao selectedBookItemDao = new BookItemDao();
        public BookListItemDao selectedBookListItemDao = new BookListItemDao();
        public List<BookItemDao> bookList = new List<BookItemDao>();
        public List<TopicDao> topicList = new List<TopicDao>();
        public List<CourseDao> courseList = new List<CourseDao>();
        public List<SeriesDao> seriesList = new List<SeriesDao>();
        public List<LocaleDao> languageList = new List<LocaleDao>();
        public AppVersionInfoDao appVersionInfo = new AppVersionInfoDao();

        public string versionBookData, downloadUrlBookData, currentResourcePath, keyBookData;
        public string deeplinkURL, webviewUrl, webviewTitle, signupUrl, findIdUrl, findPwUrl, matchUrl;
        public string selectSeriesName, selectCourseName, strClientBuildVersion;

        public bool bIsLoadingComplete, bIsLogin, bIsEnableMva, bInitLanguage, bIsPortraitMode, bIsMobilePhone, bIsMobileTablet;
        public bool bIsDownloadDiagramResource, bIsCashingBookData, bIsPlayQuiz, bIsPlayDiagram, bIsFromResult, bFromQuiz, bFromBookReport, bIsPdfWebview;

        public int indexTopic, indexBookRead, originWidth;
        #endregion

        private void Awake()
        {
            Instance = this;
            strClientBuildVersion = Application.version;
            originWidth = Screen.width;
            // OS code 0003 covers every platform other than Android and iOS, so desktop and editor
            // runs count as neither phone nor tablet.
            bool bIsMobile = DeviceManager.GetOSType() != "0003";
            bIsMobilePhone = bIsMobile && DeviceManager.GetDeviceType() == ENUM_Device_Type.Phone;
            bIsMobileTablet = bIsMobile && DeviceManager.GetDeviceType() == ENUM_Device_Type.Tablet;

            NewChild("RequestManager", transform).AddComponent<RequestManager>();

            // 화면 : UIRoot/<eScreenType>/<Script>
            Transform uiRoot = NewChild("UIRoot", transform).transform;
            AddView<LoadingScript>(uiRoot, eScreenType.Loading);
            AddView<LogInScript>(uiRoot, eScreenType.Login);
            AddView<SelectTopicScript>(uiRoot, eScreenType.SelectTopics);
            AddView<MainScriptNewVersion>(uiRoot, eScreenType.Main).type = eScreenType.Main;
            // 장면: 과정 콤보는 All / Pogo / Bullfrog 세 칸
            SearchScript search = AddView<SearchScript>(uiRoot, eScreenType.BookSearch);
            Common.ComboBox comboCourse = search.GetComponentInChildren<Common.ComboBox>(true);
            // Registers the first three children of itemContainer as combo items; GetChild throws
            // if fewer than three exist.
            for (int i = 0; i < 3; i++) comboCourse.items.Add(comboCourse.itemContainer.transform.GetChild(i).gameObject);
            // 장면: 코스 화면의 objMyDiagram / objMyVoca 창 아래 DiagramScript / VocabularyScript, 단어장 책 목록은 스크롤 안에
            Transform course = AddView<CourseScript>(uiRoot, eScreenType.BookCourse).transform;
            // Find takes a name or slash path under the given transform, so these lines need the
            // CourseScript object to already have objMyDiagram and objMyVoca children when they
            // run.
            NewChild("DiagramScript", course.Find("objMyDiagram")).AddComponent<DiagramScript>();
            Transform voca = NewChild("VocabularyScript", course.Find("objMyVoca")).AddComponent<VocabularyScript>().transform;
            // Moves the voca combo's item list out from under comboBoxTitle and into
            // scrollRectComboBox.
            voca.Find("comboBoxTitle/itemContainer").SetParent(voca.Find("scrollRectComboBox"));
            AddView<CollectionScript>(uiRoot, eScreenType.BookCollection);
            AddView<BookQuizDiagramScript>(uiRoot, eScreenType.BookQuizDiagram);
            // 장면: 뷰어의 AudioSource 와 인스펙터 연결 (페이지 슬라이더 -> OnPageSliderValueChanged, 배속 토글, 핀치 이미지)
            EbookViewerScript ebook = eBookViewerScript = AddView<EbookViewerScript>(uiRoot, eScreenType.EbookViewer);
            ebook.gameObject.AddComponent<AudioSource>();
            // The slider's new value is discarded, and OnPageSliderValueChanged is called with no
            // arguments.
            ebook.pageSlider.onValueChanged.AddListener(_ => ebook.OnPageSliderValueChanged());
            ebook.objToggleSpeed.GetComponent<ToggleAudioSpeed>().ebookViewerScript = ebook;
            // Passing true includes inactive objects, so pinch images on hidden parts also receive
            // the viewer reference.
            foreach (PinchAndDragImage pinch in ebook.GetComponentsInChildren<PinchAndDragImage>(true)) pinch.ebookViewerScript = ebook;
            AddView<SettingScript>(uiRoot, eScreenType.Setting);
            webviewScript = AddView<WebviewScript>(uiRoot, eScreenType.Webview);

            // The drawer, popups, spinner and toast start inactive and are switched on by the
            // methods below.
            objDrawer = NewChild("Drawer", transform, false);
            objDrawer.AddComponent<DrawerScript>();

            objPopupBookDetail = NewChild("PopupBookDetail", transform, false);
            NewChild("BookDetailScript", objPopupBookDetail.transform).AddComponent<BookDetailScript>().type = eScreenType.Main;
            // BackDim stays active here; ShowBookDetailPopup toggles it separately from the popup
            // itself.
            objBookDetailDim = NewChild("BackDim", objPopupBookDetail.transform);

            objPopupDownloading = NewChild("PopupDownloading", transform, false);
            // ShowDownloadingPopup and ShowDownloadingPopupSlient set this CanvasGroup's alpha to
            // make the popup visible or invisible while it stays active.
            objPopupDownloading.AddComponent<CanvasGroup>();
            NewChild("DownloadScript", objPopupDownloading.transform).AddComponent<DownloadScript>();

            objSpinner = NewChild("Spinner", transform, false);
            textToast = NewChild("Toast", transform, false).AddComponent<TextMeshProUGUI>();

            // audioEffect serves PlayEffect, activeEffectNoOneShot serves PlayEffectNoOneShot and
            // StopEffectNoOneShot, audioVoice serves PlaySound, and audioBGM serves StopBGM.
            audioEffect = gameObject.AddComponent<AudioSource>();
            activeEffectNoOneShot = gameObject.AddComponent<AudioSource>();
            audioVoice = gameObject.AddComponent<AudioSource>();
            audioBGM = gameObject.AddComponent<AudioSource>();

            NewChild("PopupManager", transform).AddComponent<PopupManager>();

            // curScreen is still Splash here, so Splash becomes preScreen.
            GoToScreen(eScreenType.Loading);
        }

        private GameObject NewChild(string _name, Transform _parent, bool _bIsActive = true)
        {
            GameObject obj = new GameObject(_name);
            obj.transform.SetParent(_parent);
            obj.SetActive(_bIsActive);
            return obj;
        }

        // 화면은 비활성으로 시작, 첫 번째 자식이 화면 스크립트를 가진다
        private T AddView<T>(Transform _root, eScreenType _type) where T : MonoBehaviour
        {
            // Reusing a screen type replaces its uiViews entry but leaves the earlier object in
            // the scene.
            GameObject view = NewChild(_type.ToString(), _root, false);
            uiViews[_type] = view;
            // The script's own object is active, so only the container's flag decides whether it
            // runs.
            return NewChild(typeof(T).Name, view.transform).AddComponent<T>();
        }

        #region Screen
        public GameObject GetUIView(eScreenType _type)
        {
            // The indexer throws KeyNotFoundException for a type with no view, such as Splash or
            // Download.
            return uiViews[_type];
        }

        public void GoToScreen(eScreenType _type)
        {
            SetCurrentScreen(_type);
            ShowView(_type);
        }

        public void SetCurrentScreen(eScreenType _type)
        {
            // Returning early keeps repeated calls for the same screen from filling the history
            // with duplicates. Example: Main, then BookSearch, then BookCourse leaves cur
            // BookCourse, pre BookSearch and pre02 Main.
            if (curScreen == _type) return;

            preScreen03 = preScreen02;
            preScreen02 = preScreen;
            preScreen = curScreen;
            curScreen = _type;
        }

        public void GoToPreScreen()
        {
            // Pops one step without pushing the screen being left, and preScreen03 is not cleared,
            // so after one pop it sits in both preScreen02 and preScreen03. Example: cur
            // BookCourse, pre BookSearch, pre02 Main becomes cur BookSearch, pre Main.
            eScreenType target = preScreen;
            preScreen = preScreen02;
            preScreen02 = preScreen03;
            curScreen = target;
            ShowView(target);
        }

        public void ResetHistoryScreen()
        {
            // Every back target becomes Main.
            preScreen = preScreen02 = preScreen03 = eScreenType.Main;
        }

        private void ShowView(eScreenType _type)
        {
            // Every view is hidden first, so a type with no registered view, such as Splash or
            // Download, leaves all of them hidden.
            foreach (GameObject view in uiViews.Values) view.SetActive(false);
            if (uiViews.TryGetValue(_type, out GameObject target)) target.SetActive(true);
        }

        public void EventBackButton()
        {
            // Back closes the book detail popup first, through the onClose callback when one was
            // given. Only Main and Login ask to quit; every other screen goes back one step.
            if (objPopupBookDetail.activeSelf)
            {
                if (onCloseBookDetail != null) onCloseBookDetail();
                else ShowBookDetailPopup(false);
            }
            else if (curScreen == eScreenType.Main || curScreen == eScreenType.Login)
            {
                PopupManager.Instance.ShowPopup(this, ePopupType.AppQuitCancel, null, (sender, result) =>
                {
                    // Quits only when the second button is pressed.
                    if (result == ePopupTypeResult.ButtonTwoClick) AppQuit();
                });
            }
            else
            {
                GoToPreScreen();
            }
        }

        public void AppQuit()
        {
            Application.Quit();
        }

        public void LogOut()
        {
            PlayerPrefs.SetString("accessKey", "");
            Singleton<RequestManager>.Instance.responseLoginDao = null;
            bIsLogin = false;

            // After the reset, GoToScreen(Login) shifts the history, so preScreen holds the screen
            // left at logout and the two older slots hold Main.
            ResetHistoryScreen();
            GoToScreen(eScreenType.Login);
        }

        public void SetLandscapeMode()
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            bIsPortraitMode = false;
        }

        public void SetPortraitMode()
        {
            Screen.orientation = ScreenOrientation.Portrait;
            bIsPortraitMode = true;
        }
        #endregion

        #region Popup
        public void ShowBookDetailPopup(bool _b = true, bool _bBackDim = true, Action _onClose = null)
        {
            // The close callback is kept only while the popup is shown; hiding clears it, so
            // EventBackButton then closes the popup itself.
            onCloseBookDetail = _b ? _onClose : null;
            objBookDetailDim.SetActive(_bBackDim);
            objPopupBookDetail.SetActive(_b);
        }

        public void ShowDownloadingPopup(bool _b)
        {
            objPopupDownloading.GetComponent<CanvasGroup>().alpha = 1f;
            objPopupDownloading.SetActive(_b);
        }

        // 화면에 보이지 않게 다운로드
        public void ShowDownloadingPopupSlient(bool _b)
        {
            // Alpha 0 keeps the popup and its DownloadScript active and running while invisible.
            objPopupDownloading.GetComponent<CanvasGroup>().alpha = 0f;
            objPopupDownloading.SetActive(_b);
        }

        public void EnableSpinnerUI(bool enable)
        {
            objSpinner.SetActive(enable);
        }

        public void EnableMenuUI(bool b)
        {
            objDrawer.SetActive(b);
        }

        public void ShowToast(string _msg) { ShowToastText(_msg); }
        public void ShowToastDiagramShow(string _msg) { ShowToastText(_msg); }
        public void ShowToastEbook(string _msg) { ShowToastText(_msg); }

        private void ShowToastText(string _msg)
        {
            Debug.Log("[Toast] " + _msg);
            textToast.text = _msg;
            textToast.gameObject.SetActive(true);
            // Stopping the previous hide coroutine gives each new toast its full two seconds.
            if (coToast != null) StopCoroutine(coToast);
            coToast = StartCoroutine(CoHideToast());
        }

        // 팝업이 timeScale 을 0 으로 두어도 사라지도록 실시간으로 기다린다
        IEnumerator CoHideToast()
        {
            yield return new WaitForSecondsRealtime(2f);
            textToast.gameObject.SetActive(false);
            coToast = null;
        }
        #endregion

        #region Sound
        public void PlayEffect(string _key, float _volume = 1f, Action _onEnd = null)
        {
            PlayEffectOn(audioEffect, _key, _volume, _onEnd);
        }

        public void PlayEffectNoOneShot(string _key, float _volume = 1f, Action _onEnd = null)
        {
            PlayEffectOn(activeEffectNoOneShot, _key, _volume, _onEnd);
        }

        private void PlayEffectOn(AudioSource _source, string _key, float _volume, Action _onEnd)
        {
            // Uses Play rather than PlayOneShot, so a new effect on the same source cuts off the
            // one before it.
            AudioClip clip = Resources.Load<AudioClip>(_key);
            _source.clip = clip;
            _source.volume = _volume;
            _source.Play();
            // The end callback is timed by the clip's length in scaled time (WaitForSeconds), not
            // by the source stopping, so a timeScale of 0 holds it back.
            if (_onEnd != null) StartCoroutine(CoWaitSound(clip.length, _onEnd));
        }

        public void StopEffectNoOneShot()
        {
            activeEffectNoOneShot.Stop();
        }

        IEnumerator CoWaitSound(float _length, Action _onEnd)
        {
            yield return new WaitForSeconds(_length);
            _onEnd();
        }

        // path : url 또는 로컬 파일 경로 (mp3)
        public void PlaySound(string _path, Action _onEnd = null, Action<float> _onLength = null)
        {
            // Stopping first means a replaced sound's _onEnd never runs, and only one voice
            // coroutine exists at a time.
            StopSound();
            coSound = StartCoroutine(CoPlaySound(_path, _onEnd, _onLength));
        }

        IEnumerator CoPlaySound(string _path, Action _onEnd, Action<float> _onLength)
        {
            AudioClip clip = null;
            if (!string.IsNullOrEmpty(_path) && (_path.Contains("://") || File.Exists(_path)))
            {
                using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(_path.Contains("://") ? _path : "file://" + _path, AudioType.MPEG))
                {
                    yield return www.SendWebRequest();
                    if (!www.isNetworkError && !www.isHttpError) clip = DownloadHandlerAudioClip.GetContent(www);
                    else Debug.Log("PlaySound error " + _path + " " + www.error);
                }
            }
            else if (!string.IsNullOrEmpty(_path))
            {
                clip = Resources.Load<AudioClip>(_path);
            }

            if (clip != null)
            {
                if (_onLength != null) _onLength(clip.length);
                audioVoice.clip = clip;
                audioVoice.Play();
                while (audioVoice.isPlaying || bIsPauseSound) yield return null;
            }

            // _onEnd runs even when no clip could be loaded, unless StopSound has cancelled the
            // coroutine.
            coSound = null;
            if (_onEnd != null) _onEnd();
        }

        public void StopSound()
        {
            if (coSound != null) StopCoroutine(coSound);
            coSound = null;
            // Clears the pause flag so the next CoPlaySound does not wait on a stale pause.
            bIsPauseSound = false;
            audioVoice.Stop();
        }

        public void PauseSound()
        {
            // Ignored unless a PlaySound coroutine is running.
            if (coSound == null) return;
            bIsPauseSound = true;
            audioVoice.Pause();
        }

        public void ResumeSound()
        {
            if (!bIsPauseSound) return;
            bIsPauseSound = false;
            audioVoice.UnPause();
        }

        public void StopBGM()
        {
            audioBGM.Stop();
        }
        #endregion
    }
}
