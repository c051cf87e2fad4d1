/*
 * Loads a book for the e-book viewer, starts a reading session with the server and drives the
 * opening sequence of the view. EbookXmlLoading reads the book's encrypted file from the local
 * resource folder, decrypts and Base64-decodes it, deserializes it into booksXao, and derives the
 * page and screen counts. EbookDataLoading then either starts the cover-loading coroutines or
 * treats assets as already cached, and posts a book-start request whose success handler stores the
 * overlay, translation and vocabulary data and launches CoMakePageObject. That coroutine polls the
 * shared completion flags, builds the progress bar, shows the first page, runs the guide-menu
 * timing and starts audio. Vocabulary edits and a teacher-only translation script popup, which
 * switches between a small and a large form, act on the data received from the server.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using NAudio.Wave;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Lorleria.QuizDiagram;
using UnityEngine.Serialization;
using Lorleria.Http;

namespace Lorleria
{
	public partial class EbookViewerScript : MonoBehaviour
	{
		#region Declare

		#region 00. Book Data

		[Header("====================================")]
		[Header("Book Data")]
		[Header("====================================")]
		public StemReadInfoDao bookReadInfo;						//리드 정보
		public CLBookXml xmlDao;                                    //xml 데이터
		public BooksXAO booksXao;									//책 xml
		/// <summary>
		/// Decryption key for the book file, taken from the selected book's resource data in
		/// EbookXmlLoading.
		/// </summary>
		private string encKey;                                       //키

		public TextMeshProUGUI textBookTitle;						//책이름
		public Sprite coverImage;                                   //커버 이미지
		private string m_sResourcePath;                             //리소스 패스
		public bool bIsFirstOpenSkipFirstPage = false;              //처음 열림 스킵 첫장
		
		/// <summary>
		/// Set by CoLoadBookImage when the cover request ends, whether it succeeded or not, or set
		/// directly when cached data is used; CoLoadBookMp3 and CoMakePageObject both poll it.
		/// </summary>
		private bool bIsCompletedImage = false;                     //이미지 완료
		/// <summary>
		/// Set by CoLoadBookMp3 or by the cached path; CoMakePageObject does not continue until
		/// this and bIsCompletedImage are both true.
		/// </summary>
		private bool bIsCompletedSound = false;                     //사운드 완료
		/// <summary>
		/// Becomes true only as the last step of CoMakePageObject, after audio playback for the
		/// current page has been started.
		/// </summary>
		private bool bIsCompletedData = false;                      //데이터 완료

		/// <summary>
		/// When true, EbookDataLoading skips downloading and CoMakePageObject skips the timed guide
		/// overlay; EbookDataLoading forces it false whenever AppManager's caching flag is off.
		/// </summary>
		public bool bIsCashingBookData = false;						//캐싱 리딩 여부

		/// <summary>
		/// Number of pages in the deserialized book, set in EbookXmlLoading; it gates the quiz
		/// button and sets how many progress units are built.
		/// </summary>
		[SerializeField]
		private int pageTotalCount;              //총 페이지 수
		/// <summary>
		/// Number of screens: pageTotalCount divided by pageCountOnScreen, rounded up.
		/// </summary>
		[SerializeField]
		private int pageObjectTotalCount;        //페이지 오브젝트 총 페이지 수

		public Transform tfContainerPageProgress;					//진행 컨테이너
		public GameObject prefabBookPageProgressUnit;				//진행 프리팹

		public EbookPageObject firstPageObj;						//페이지 오브젝트
		public EbookPageObject secondPageObj;						//페이지 오브젝트
		
		[SerializeField]
		private EbookPageObject[] mobilePageObjs;					//페이지 오브젝트

		[SerializeField]
		private EbookPageObject[] pcPageObjs;						//페이지 오브젝트

		/// <summary>
		/// Filled from the book-start response in EbookDataLoading.
		/// </summary>
		[SerializeField]
		private OverlayDao _overlayDao;                               //오버레이
		/// <summary>
		/// Filled from the book-start response; its title and pageList feed both script popups.
		/// </summary>
		[SerializeField]
		private TranslateDao _translateDao;                            //해석
		/// <summary>
		/// Filled from the book-start response and then edited in place by AddVocabularyWord and
		/// RemoveVocabularyWord.
		/// </summary>
		[SerializeField]
		private VocabularyDao _vocabularyDao;                          //단어장

        /// <summary>
        /// Kept so that EbookDataLoading can stop a running CoMakePageObject before starting a new
        /// one, which leaves at most one running.
        /// </summary>
        private Coroutine coMakePageObject = null;					//페이지 오브젝트 생성 코루틴
        #endregion
        
		#region 01. Ebook Book Script

		[Header("Ebook Book Script")]
		[Header("====================================")]
		[Header("====================================")]
		[SerializeField]
		private GameObject btnBookScript;                           //버튼 숨김 보임 처리
		[SerializeField]
		public GameObject popupBookScriptMin;                       //작은 스크립트 팝업
		[SerializeField]
		public GameObject popupBookScriptMax;                       //큰 스크립트 팝업

		/// <summary>
		/// Toggled by ClickBookScript; it decides which of the script button's first two children
		/// is shown.
		/// </summary>
		private bool bIsBookScriptPopup = false;                    //스크립트 팝업
		#endregion

		#region 02. Sound Controller

		[Header("====================================")]
		[Header("Sound Controller")]
		[Header("====================================")]
		public AudioMixerGroup pitchBend;							//오데오 그룹
		private AudioSource thisAudioSource;						//오데오 소스

		public Slider pageSlider;                                   //슬라이더
		public GameObject objBtnToggleAutoPlayOn;					//자동 재생 On
        public GameObject objBtnToggleAutoPlayOff;					//자동 재생 Off
		public GameObject objBtnPrevAudio;                          //이전 오디오
		public GameObject objBtnNextAudio;                          //넥스트 오디오
		public GameObject objBtnPlay;                               //플레이 버튼
		public GameObject objBtnPause;                              //퍼즈 버튼
		public GameObject objBtnSpeed;                              //배속 버튼
		public GameObject objBtnNextScreen;							//다음장 보기
		public GameObject objBtnPrevScreen;							//이전장 보기
		public GameObject objBtnZoom;								//줌
		public GameObject objDividerZoom;                           //구분선
		[FormerlySerializedAs("objBtnSetting")]
		public GameObject objBtnSwitchingScreen;					//화면 전환 버튼
		public GameObject objDividerSetting;                        //구분선
		public GameObject objToggleSpeed;                           //스피드 토글
		public GameObject objPopupSliderInfo;						//슬라이더 인포
		public GameObject objPageZoomSlider;						//페이지 줌 위치 잡는 슬라이더
		public TextMeshProUGUI textSliderCurrentPage;               //슬라이더 현재 페이지
		public TextMeshProUGUI textSliderTotalPage;					//슬라이더 총 페이지 수

		private Image AutoToggleImage;								//토글
		private GameObject objAutoOnImage;							//자동 On 이미지
		private GameObject objAutoOffImage;							//자동 Off 이미지
		private GameObject objPlayIconImage;                        //플레이 아이콘
		private GameObject objPauseIconImage;                       //퍼즈 아이콘

		private TextMeshProUGUI textSpeed;							//스피드 텍스트
		private bool bIsAutoPlay = false;							//자동 플레이

		[SerializeField]
		private int currentPageObjectIndex = 0;						//현재 페이지 오브젝트 인덱스
		/// <summary>
		/// Read by ClickBookScript to choose which pair of pages to show translations for;
		/// CoMakePageObject moves it from 0 to 1 before loading audio.
		/// </summary>
		[SerializeField]
		private int currentPageIndex = 0;							//현재 페이지
		[SerializeField]
		private bool bIsStartEbookViewer = false;                   //진입 여부

		public bool bIsLockMovePage = false;                        //페이지 블럭
		private bool bIsSliderSelect = false;                       //슬라이더
		private int tempPageIndex = 0;                              //임시 페이지 인덱스

		private Coroutine coroutineCheckEndAudio = null;            //체크 끝 코루틴

		#region 02.1. Audio Time Change
		private bool bIsLocalLockMovePage = false;					//오디오 타임 체인지
		private float timeAudioTimeChange = 0.0f;					//오디오 시간
		private float audioLengthAudioTimeChange = 0.0f;			//오디오 길이
		#endregion

		[SerializeField]
		private GameObject objBtnTextHighlight;						//텍스트 하이라이트
        #endregion

		#region 03. Init Ebook View

		[Header("====================================")]
		[Header("Init Ebook View")]
		[Header("====================================")]
		public CanvasGroup canvasGroupEbookContainer;				//컨테이너
		public CanvasGroup canvasGroupEbookViewer;					//뷰어
		private bool bIsWaitingResonse;                             //응답 대기
		#endregion

		#region 04. Ebook Drawing

		[Header("====================================")]
		[Header("Ebook Drawing")]
		[Header("====================================")]
		public GameObject btnWriting;								//그림 버튼
		public LS.DrawTexture.Runtime.DrawTextureUI drawTextureUI;	//그림그리는 캔버스
		private bool bIsWriting;                                    //필기 여부
		#endregion

		#region 05. Ebook Guide

		[Header("====================================")]
		[Header("Ebook Guide")]
		[Header("====================================")]
		public GameObject uiViewTop;								//가이드 탑
		public GameObject uiViewBottom;								//가이드 바텀
		public GameObject[] uiViewGuide;							//가이드
		public GameObject[] uiViewGuidePC;							//PC 가이드
		public GameObject[] uiViewGuideMoblie;						//모바일 가이드
		public GameObject uiViewGuideMenuShow;						//메뉴열기
		public GameObject uiViewGuideMenuClose;						//메뉴닫기
		public GameObject objMenuCloseBtn;							//메뉴 닫기 버튼
		public GameObject objBackbtnAtMenuOff;						//백버튼
		public bool bIsLockMenuOnOff = false;						//메뉴온오프

		public GameObject objGuideOverlay;                          //가이드 오버레이
		public GameObject objGuideNextBtn;                          //가이드 넥스트
		public GameObject objGuidePrevBtn;                          //가이드 프리브
		public GameObject objGuideShowMenuTopBtn;					//상단 메뉴보기
		public GameObject objGuideShowMenuBottomBtn;				//하단 메뉴보기

		public GameObject objQuizDiagramBtn;						//퀴즈버튼
		public RectTransform rectTfBookImageRect;					//책 라이트
		public RectTransform rectTfSoundController;					//컨트롤러 라이트

		/// <summary>
		/// Stopped by EbookDataLoading on the cached path before the guide menus are hidden.
		/// </summary>
		private Coroutine coShowGuideMenuOnOff = null;				//메뉴 열리고 닫힘 코루틴
		#endregion

		#region 06. Ebook Loading

		[Header("Ebook Loading")]
		[Header("====================================")]
		[Header("====================================")]
		public GameObject objBookLoading;							//책 로딩
		public TextMeshProUGUI textLoadingState;                    //로딩 상태 텍스트
		public TextMeshProUGUI textLoadingTotal;					//로딩 현재 페이지수 /전체 페이지수
		public TextMeshProUGUI textLoadingCurrent;					//로딩 전체 상태 숫자%
		public Slider sliderLoadingProcessBar;						//로딩 슬라이더 바

        private int totalCntLoadObject = 0;							//전체 오브젝트 카운드
		private int currentCntLoadObject = 0;						//현재 오브젝트 카운트
		private int currentCntLoadImageObject = 0;					//현재 이미지 오브젝트 카운트
		private int currentCntLoadAudioObject = 0;					//현재 오디오 오브젝트 카운트

		public bool bIsLockOrientation = false;						//오리엔테이션 잠금
		public float originNaviBarWidth = 260.0f;					//원본 네비게이션 바 넓이

		#region 06.1 Play Audio
        private bool bIsPlayAudio = false;							//오디오 플레이 여부
		#endregion
		#endregion

		#region 07. Ebook Result

		[Header("====================================")]
		[Header("Ebook Result")]
		[Header("====================================")]
        [SerializeField]
		private GameObject objResult;									//리절트
		[SerializeField]
		private GameObject objEbook;									//에북
		[SerializeField]
		private FrameBookInfo frameBookInfo;                            //프레임 북 인포

		private bool bIsWaitingShowResultPopup = false;					//결과 팝업 대기 여부
		#endregion

		#region 08. Cashing Data
		//하이라이트
		public GameObject prefabWordSaveSoundBox;					//우측 하단 돋보기
		/// <summary>
		/// 돋보기 지정
		/// </summary>
		public GameObject goWordSaveSoundBox;						//실제 돋보기

		//캐싱 함수
		private bool bIsDataCashing = false;						//캐싱 자료
		//제일 마지막 캐싱 코루틴
		private Coroutine lastCashingCoroutine = null;              //제일 마지막 캐시 코루틴

		private EbookPageDataObject curSoundTextPageItem;			//현재 텍스트

		private float leftPosX;										//왼쪽 위치
		private float rightPosX;									//오른쪽 위치

		#endregion

		#region 09. Ebook Setting

		[Header("====================================")]
		[Header("Ebook Setting")]
		[Header("====================================")]
		public CanvasGroup canvasGroupEbookSetting;					//캔버스 그룹 세팅
		public Transform tfNavi;									//네비게이션
		public Transform tfContainerNaviPortrait;					//팝업 세로 네비게이션 바... 가로 네비게이션 바들의 컨테이너
		public Transform tfContainerNaviLandscape;                  //팝업 가로 네비게이션 바들의 컨테이너
		public RectTransform rectTfBottomMenu;						//하단 메뉴 UI 의 넓이를 재기위한 RectTransform
		public GameObject objBGToggleSpeedPortrait;					//스피드 토글 버튼 세로 배경 이미지
		public GameObject objBGToggleSpeedLandscape;				//스피드 토글 버튼 가로 배경 이미지
        public GameObject uiToggleTwoPage;							//토글 투페이지
		#endregion
		
		#region 10. Ebook Swipe
		[Header("====================================")]
		[Header("Ebook Swipe")]
		[Header("====================================")]
		public const float MAX_SWIPE_TIME = 0.3f;                   //스와이프
		private Vector2 _startPos;                                  //스타트 포지션
		private Vector2 _endPos;									//엔드 포지션
		private Vector2 _dirSlide;                                  //디렉션
		private float _startTime;                                   //스타트 타임

		/// <summary>
		/// Set to true when the large script popup opens and back to false by ClickBookScript.
		/// </summary>
		public bool bIsLockSwape = false;							//스와이프 센싱잠금

		[SerializeField]
		private Camera mainCam;										//메인
		[SerializeField]
		private RectTransform skipRectTf;                           //스킵렉트

        #endregion
		#endregion
		#region Tempcode
		#region EBook XmlLoading
		/// <summary>
		/// Needs AppManager's keyBookData and the selected book's encKey to be set, and it must run
		/// before EbookDataLoading, because CoLoadBookImage reads m_sResourcePath and booksXao, and
		/// the book-start handler compares read pages with pageTotalCount.
		/// </summary>
		private void EbookXmlLoading()
		{
			m_sResourcePath = string.Format("{0}{1}", Constants.ResourcePath, AppManager.Instance.keyBookData);

			// The book file lives in a folder named after the book key and is named after the same
			// key with an .AVD extension.
			string dataString = File.ReadAllText(string.Format("{0}/{1}.AVD", m_sResourcePath, AppManager.Instance.keyBookData));

			Debug.Log("dataString " + dataString);

			encKey = AppManager.Instance.selectedBookItemDao.resource.encKey;

			// The file text is first decrypted with the book's key, and the result is then
			// Base64-decoded into the raw XML string.
			string decodeData = AES256Cipher.AES_decrypt(dataString, encKey);
			Debug.Log("decodeData " + decodeData);

			string rawString = Extention.ConvertFromBase64(decodeData);

			xmlDao = new CLBookXml();
			xmlDao.DeSerialize(rawString);

			booksXao = xmlDao.Books;

			pageTotalCount = this.booksXao.Book.Pages.Count;

			Debug.Log("pageTotalCount " + pageTotalCount.ToString());

			// This is ceiling division. For example, with 7 pages and pageCountOnScreen 2, 7 / 2
			// gives 3, and the remainder of 1 raises it to 4 screens.
			pageObjectTotalCount = pageTotalCount / pageCountOnScreen;
			if(pageTotalCount%pageCountOnScreen != 0) {
				pageObjectTotalCount++;
			}

			Debug.Log("pageObjectTotalCount " + pageObjectTotalCount.ToString());
		}
		#endregion

		#region 05.01.1 Ebook Data Loading
		/// <summary>
		/// Works out the skip-first-page and caching flags, starts or skips asset loading, and then
		/// posts the book-start request. The success callback does the rest of the setup, and the
		/// failure callback does nothing.
		/// </summary>
		private void EbookDataLoading()
        {
			// For status "0", the first page is skipped on opening when the read-page list is
			// missing or holds at most one page.
			if (bookReadInfo.status.Equals("0")) {
				this.bIsFirstOpenSkipFirstPage = bookReadInfo.readPageList == null || bookReadInfo.readPageList.Count <= 1;
			}
			
			this.textBookTitle.text = AppManager.Instance.selectedBookItemDao.title;

			#region Check Cashing Book Data
			if (!AppManager.Instance.bIsCashingBookData) {
				this.bIsCashingBookData = false;
			}

			// Without cached data, old cached data is cleared and the downloads below set the
			// completion flags. With cached data, both flags are set here, so CoMakePageObject
			// does not wait on them.
			if(!this.bIsCashingBookData) {
				ClearCashingData();
			}
			else {
				this.bIsCompletedImage = true;
				this.bIsCompletedSound = true;

				// A savedPageIndex of -1 on the cached path also sets skip-first-page.
				if(this.savedPageIndex == -1) {
					this.bIsFirstOpenSkipFirstPage = true;
				}
            }
            #endregion Check Cashing Book Data

            #region 01. Download From Server
            ///Download Start
            if (!this.bIsCashingBookData) {
                StartCoroutine(CoLoadBookImage());
                StartCoroutine(CoLoadBookMp3());
            }
			else {
				if(this.coShowGuideMenuOnOff != null) {
                    StopCoroutine(this.coShowGuideMenuOnOff);
                }

				// On the cached path, any guide menu still showing is hidden, because
				// CoMakePageObject does not show the guide overlay sequence for cached books.
				if (this.uiViewGuideMenuShow != null && this.uiViewGuideMenuShow.gameObject.activeSelf) {
					this.uiViewGuideMenuShow.SetActive(false);
				}
				
				if (this.uiViewGuideMenuClose != null && this.uiViewGuideMenuClose.gameObject.activeSelf) {
					this.uiViewGuideMenuClose.SetActive(false);
				}
			}
			#endregion

			#region 02. Start Ebooks
			// The request carries the logged-in account's access key and the selected book's idx.
			RequestDao rqDao = new RequestDao();
            rqDao.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;
            rqDao.book = new RequestBookDao(AppManager.Instance.selectedBookItemDao.idx);

            Singleton<RequestManager>.Instance.doPost(
                Constants.urlBookStart,
                rqDao,
                (res, responseDao) =>
                {
                    this._overlayDao = responseDao.overlay;
                    this._translateDao = responseDao.translate;
                    this._vocabularyDao = responseDao.vocabulary;

                    Singleton<RequestManager>.Instance.responseDao = responseDao;
					
					ResultDao _resultDao = responseDao.result;

					Debug.Log("<color=green>result resultMsg </color> : " + _resultDao.message);
					Debug.Log("<color=green>result resultCode</color> : " + _resultDao.resultCode);

					// The rest of the setup, including building the pages, runs only when the
					// result code counts as success.
					if (ResultDao.IsSucess(_resultDao))
					{
						this.CheckBookScriptButton();

						AppManager.Instance.indexBookRead = responseDao.read.readIndex;

						this.bookReadInfo = responseDao.read;

						// A book with no status is labelled "Quiz & Diagram" and given status "0".
						// Status "4" shows "Next", and any other status shows "Quiz & Diagram".
						if (string.IsNullOrEmpty(AppManager.Instance.selectedBookItemDao.status)) 
						{
							this.objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().textLabel.text = "Quiz & Diagram";
							AppManager.Instance.selectedBookItemDao.status = "0";
						}
						else 
						{
							if (AppManager.Instance.selectedBookItemDao.status.Equals("4")) {
								this.objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().textLabel.text = "Next";
							}
							else {
								this.objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().textLabel.text = "Quiz & Diagram";
							}
						}
						
						//quiz 2, diagram 3
						if (AppManager.Instance.selectedBookItemDao.status.Equals("2") || AppManager.Instance.selectedBookItemDao.status.Equals("3")) 
						{
							this.objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().SetButtonState(true);
						}
						else
						{
							this.objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().SetButtonState(this.bookReadInfo.readPageList.Count >= this.pageTotalCount);
						}

						if (this.bookReadInfo.readPageList.Count >= this.pageTotalCount) {
							this.bookReadInfo.status = "1";
						}
						else {
							this.bookReadInfo.status = "1";
						}
					
						Debug.Log("bIsDataCashing " + this.bIsDataCashing.ToString());

						// StartCoroutine runs CoMakePageObject up to its first 0.5-second wait
						// right away, so the guide overlay is shown before the lines below run.
						if (this.coMakePageObject != null) {
							StopCoroutine(this.coMakePageObject);
						}
						this.coMakePageObject = StartCoroutine(CoMakePageObject());
						// The caching flag is true only while GetCurrentPageIndex and CashingData
						// run and is reset right after. CoMakePageObject, which checks it later,
						// sees true only if AppManager's caching flag sets it again.
						this.bIsCashingBookData = true;
						GetCurrentPageIndex();
						CashingData(this.currentPageIndex);

						this.bIsCashingBookData = false;
					}
				},
                (req, res) =>
				{
				}
			);
            #endregion
        }
        #endregion

        #region Coroutine

        #region CoMakePageObject
        /// <summary>
        /// 페이지 오브젝트 생성
        /// ScriptExecutionOrder 경과를 동기화하기 위한 용도로 해당 스크립트의 Execution Order 후순위로 처리하기 위해 코루틴 처리
        /// </summary>
        /// <returns></returns>
		IEnumerator CoMakePageObject()
        {
			// Setup runs in this order: show the guide overlay, wait for loading and caching,
			// build the progress bar, show the first page, run the timed guide, then start audio
			// for the current page.
			this.uiViewGuideMenuShow.SetActive(false);
			this.objGuideOverlay.SetActive(true);
			this.EnableGuideMenu(true);

			Debug.Log("CoMakePageObject01 bIsDataCashing " + this.bIsDataCashing.ToString());

			// Polling starts after this half-second delay, so the flag changes made by the caller
			// after StartCoroutine are already in place when the checks begin.
			yield return new WaitForSeconds(0.5f);

			//Wait for download finish
			while (!this.bIsCompletedImage || !this.bIsCompletedSound) {
				yield return null;
            }
			Debug.Log("CoMakePageObject02 bIsDataCashing " + this.bIsDataCashing.ToString());

			// Waits while a CashingData run is still in progress, so the first page is not shown
			// mid-caching.
			while (this.bIsDataCashing) {
				yield return null;
            }
			Debug.Log("CoMakePageObject03 bIsDataCashing " + this.bIsDataCashing.ToString());
			
			#region 00. Make Progress Unit
			// Progress units are built only once; later runs reuse the units already in the list.
			if(this.listPageProgressUnit.Count == 0) 
			{
				// Every unit after the first takes an equal share of the slider's width, and the
				// first has zero width. For example, a 600-unit slider with 11 pages gives units
				// 60 wide, and the 10 non-zero units fill exactly 600.
				float _unitLength = (float)this.pageSlider.GetComponent<RectTransform>().rect.width / (float)(this.pageTotalCount - 1);				
				Debug.Log("_unitLength " + _unitLength.ToString());
				
				int _unitCnt = this.pageTotalCount;

                float _unitHeight = this.prefabBookPageProgressUnit.GetComponent<RectTransform>().rect.height;
				Debug.Log("_unitHeight " + _unitHeight.ToString());

				for(int i = 0; i < this.pageTotalCount; i++) 
				{
					GameObject _progressUnit = Instantiate(this.prefabBookPageProgressUnit, this.tfContainerPageProgress);

                    if (i == 0) {
						_progressUnit.GetComponent<RectTransform>().sizeDelta = new Vector2(_unitLength * 0.0f, _unitHeight);
					}
					else {
						_progressUnit.GetComponent<RectTransform>().sizeDelta = new Vector2(_unitLength, _unitHeight);
					}

                    _progressUnit.GetComponent<LayoutElement>().minWidth = (i == 0) ? 0.0f : _unitLength;

					EbookPageProgressUnit _pageProgressUnit = _progressUnit.GetComponent<EbookPageProgressUnit>();

					this.listPageProgressUnit.Add(_pageProgressUnit);
				}
			}
			#endregion
			
			this.canvasGroupEbookContainer.alpha = 1.0f;
			yield return null;

			// Cached mode is restored here when AppManager still reports cached data, because
			// EbookDataLoading reset the local flag after caching.
			if(AppManager.Instance.bIsCashingBookData && !this.bIsCashingBookData) {
				this.bIsCashingBookData = true;
            }
			
			this.objBookLoading.SetActive(false);
			
			this.ShowFirstPage();

			AppManager.Instance.EnableSpinnerUI(false);
			#region 00. Open With Guide Menu

			// A fresh load shows the guide menu for 3 seconds, hides it, and removes the overlay 1
			// second later. A cached load just waits 1 second.
			if (!this.bIsCashingBookData) {
				this.objGuideOverlay.SetActive(true);
				this.EnableGuideMenu(true);

				yield return new WaitForSeconds(3.0f);

				this.EnableGuideMenu(false);

				yield return new WaitForSeconds(1.0f);

				this.objGuideOverlay.SetActive(false);
			}
			else {
				yield return new WaitForSeconds(1.0f);
            }
            #endregion

            this.ShowTopDownMenu(false);
			
			// Index 0 is moved to 1 before audio loading starts, so audio never starts from index
			// 0.
			if (this.currentPageIndex == 0) {
				this.currentPageIndex += 1;
				StartAudioLoading(this.currentPageIndex, eAudioLoading.None);
			} 
			else {
				StartAudioLoading(this.currentPageIndex, eAudioLoading.None);
			}

			if (this.uiViewGuideMenuClose != null && this.uiViewGuideMenuClose.gameObject.activeSelf) {
				this.uiViewGuideMenuClose.SetActive(false);
			}
			
			// The show-menu hint stays up for 3 seconds before it is hidden and playback of the
			// current page begins.
			this.uiViewGuideMenuShow.SetActive(true);
			
			yield return new WaitForSeconds(3.0f);
			
			this.uiViewGuideMenuShow.SetActive(false);
			
			PlayAudioCurrentPage();

			this.bIsCompletedData = true;
		}
		#endregion

		#region CoLoadBookMp3
		/// <summary>
		/// Sets the sound flag only after the image flag, so audio readiness always follows the
		/// cover load; it does no loading of its own.
		/// </summary>
		public IEnumerator CoLoadBookMp3()
        {
			//Wait image loading
			while (!this.bIsCompletedImage) {
				yield return null;
            }

			this.bIsCompletedSound = true;
		}
		#endregion
		
		#region CoLoadBookImage
		/// <summary>
		/// Loads the book's cover from the resource folder into coverImage, and sets
		/// bIsCompletedImage at the end even when the request fails, so the coroutines that poll it
		/// do not wait forever.
		/// </summary>
		public IEnumerator CoLoadBookImage()
        {
			string filePath = string.Format("{0}{1}", m_sResourcePath, booksXao.Book.Info.Cover);

            if (!filePath.Contains("://") && !filePath.Contains(":///")) {
				filePath = "file://" + filePath;
            }
            using (UnityWebRequest uwr = UnityWebRequest.Get(filePath))
            {
                yield return uwr.SendWebRequest();

                if (string.IsNullOrEmpty(uwr.error))
                {
                    // The 2x2 size is only a placeholder, because LoadImage resizes the texture to
                    // the decoded image. The texture is also added to listTempTexture.
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(uwr.downloadHandler.data);
					this.listTempTexture.Add(texture);
					this.coverImage = Extention.SpriteFromTexture2D(texture);
					
					Debug.Log("coverImage  Load");
				}
                else {
                    Debug.Log(uwr.error);
                }		
                uwr.downloadHandler.Dispose();
                uwr.Dispose();
            }
            this.bIsCompletedImage = true;
		}
		#endregion
		#endregion

		#region Add Vocabulary Word
		/// <summary>
		/// Appends the word to the vocabulary entry with a matching pageNumber, or creates a new
		/// page entry holding just this word when none exists.
		/// </summary>
		public void AddVocabularyWord(int pageNum, BookWordDao bookWordDao)
		{
			int idx = (_vocabularyDao.pageList.FindIndex(x => x.pageNumber == pageNum));
			if(idx != -1) {
				_vocabularyDao.pageList[idx].wordList.Add(bookWordDao);
			}
			else {
				VocabularyPageDao _vocabularyPageDao = new VocabularyPageDao();
				_vocabularyPageDao.wordList = new List<BookWordDao>();
				_vocabularyPageDao.wordList.Add(bookWordDao);
				_vocabularyPageDao.pageNumber = pageNum;

				_vocabularyDao.pageList.Add(_vocabularyPageDao);
			}
		}
		#endregion

		#region Remove Vocabulary Word
		/// <summary>
		/// Removes the first word with a matching idx from each page and then keeps checking the
		/// other pages.
		/// </summary>
		public void RemoveVocabularyWord(int wordIdx)
		{
			foreach(VocabularyPageDao page in _vocabularyDao.pageList) {
				foreach(BookWordDao word in page.wordList) {
					if(word.idx == wordIdx) {
						// Breaking right after Remove is required, because continuing a foreach
						// over a list that has just changed would throw.
						page.wordList.Remove(word);
						break;
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Does anything only for users whose type, lowercased, is "teacher". It sets the titles of
		/// both popups, builds the large popup's full script text, and shows the script button only
		/// if some page has more than one translation item.
		/// </summary>
		private void CheckBookScriptButton()
		{
			if(!Singleton<RequestManager>.Instance.responseLoginDao.user.type.ToLower().Equals("teacher")) {
				return;
            }

			var _bookName = AppManager.Instance.selectedBookItemDao.title;

			PopupBookScript minPopup = this.popupBookScriptMin.GetComponent<PopupBookScript>();
			minPopup.textTitle.text = _bookName;
			minPopup.textTitleSub.text = _translateDao.title;
			minPopup.textScript.text = "";

			PopupBookScript maxPopup = this.popupBookScriptMax.GetComponent<PopupBookScript>();
			maxPopup.textTitle.text = _bookName;
			maxPopup.textTitleSub.text = _translateDao.title;
			maxPopup.textScript.text = "";

			// Only pages with more than one translation item count. Their lines are joined with
			// newlines into the large popup, which its own switch methods do not rebuild later.
			foreach(TranslatePageDao page in _translateDao.pageList) {
				if(page.translateList.Count > 1) {
					if(!this.btnBookScript.activeSelf) {
						this.btnBookScript.SetActive(true);
					}

					foreach(TranslateItemDao item in page.translateList) {
						maxPopup.textScript.text += item.translate + "\n";
					}
				}
			}

			// The first child of the script button is shown while the popup is open and the second
			// while it is closed.
			this.btnBookScript.transform.GetChild(0).gameObject.SetActive(this.bIsBookScriptPopup);
			this.btnBookScript.transform.GetChild(1).gameObject.SetActive(!this.bIsBookScriptPopup);
		}

		/// <summary>
		/// Toggles the small script popup and always closes the large one. When opening, it refills
		/// the small popup with the translations of the two pages on the current screen.
		/// </summary>
		public void ClickBookScript()
		{
			AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

			this.bIsBookScriptPopup = !this.bIsBookScriptPopup;
			popupBookScriptMin.SetActive(this.bIsBookScriptPopup);
			popupBookScriptMax.SetActive(false);
			this.btnBookScript.transform.GetChild(0).gameObject.SetActive(this.bIsBookScriptPopup);
			this.btnBookScript.transform.GetChild(1).gameObject.SetActive(!this.bIsBookScriptPopup);

			// Swipes are unlocked on every toggle, undoing the lock set by ShowBookScriptMax.
			this.bIsLockSwape = false;

            if (this.bIsBookScriptPopup) 
			{
				PopupBookScript _popup = this.popupBookScriptMin.GetComponent<PopupBookScript>();

				// 데이터 표시
				_popup.textTitle.text = AppManager.Instance.selectedBookItemDao.title;
				_popup.textTitleSub.text = this._translateDao.title;

				// 스크롤뷰 처리
				_popup.scrollRect.verticalNormalizedPosition = 1f;
				// Listeners are cleared before the switch handler is added, so that repeated opens
				// do not stack handlers on the button.
				_popup.btnChangePopup.onClick.RemoveAllListeners();
				_popup.btnChangePopup.onClick.AddListener(this.ShowBookScriptMax);

				// 해석 항목 지우기
				_popup.textScript.text = "";

				// The current index is on the second slot of its screen. For example, with two
				// pages per screen and index 5, 5 % 2 is 1, so pages 4 and 5 are shown.
				if (this.currentPageIndex%pageCountOnScreen == (pageCountOnScreen - 1)) 
				{
					//페이지 오른쪽 첫째 페이지 셋팅
					var indexPage01 = this.currentPageIndex - 1;
					var idx1 = this._translateDao.pageList.FindIndex(p => p.pageNumber == indexPage01);
					// A page with no translation entry, or with only one item, adds nothing to the
					// popup text.
					if (idx1 != -1) 
					{
						List<TranslateItemDao> page = this._translateDao.pageList[idx1].translateList;
                    
						if (page.Count > 1) 
						{
							foreach(TranslateItemDao item in page) 
							{
								_popup.textScript.text += item.translate + "\n";
							}
						}
					}

					//페이지 왼쪽 둘째 페이지 셋팅
					var indexPage02 = this.currentPageIndex;
					var idx2 = this._translateDao.pageList.FindIndex(p => p.pageNumber == indexPage02);
					if (idx2 != -1) 
					{
						List<TranslateItemDao> page = this._translateDao.pageList[idx2].translateList;
                    
						if (page.Count > 1) 
						{
							foreach(TranslateItemDao item in page) 
							{
								_popup.textScript.text += item.translate + "\n";
							}
						}
					}
				}
				else 
				{
					//페이지 오른쪽 첫째 번호 셋팅
					var indexPage01 = this.currentPageIndex;
					var idx1 = this._translateDao.pageList.FindIndex(p => p.pageNumber == indexPage01);
					if (idx1 != -1) 
					{
						List<TranslateItemDao> page = this._translateDao.pageList[idx1].translateList;
                    
						if (page.Count > 1) 
						{
							foreach(TranslateItemDao item in page) 
							{
								_popup.textScript.text += item.translate + "\n";
							}
						}

					}
                    
					//페이지 왼쪽 둘째 페이지 셋팅
					var indexPage02 = this.currentPageIndex + 1;
					var idx2 = this._translateDao.pageList.FindIndex(p => p.pageNumber == indexPage02);
					if (idx2 != -1) 
					{
						List<TranslateItemDao> page = this._translateDao.pageList[idx2].translateList;
                    
						if (page.Count > 1) 
						{
							foreach(TranslateItemDao item in page) 
							{
								_popup.textScript.text += item.translate + "\n";
							}
						}
					}
				}
			}
		}

		// 최대 팝업으로 전환
		public void ShowBookScriptMax()
		{
			// Switches from the small to the large popup. The large popup's script text was built
			// earlier in CheckBookScriptButton and is not refilled here. Swipe stays locked until
			// ClickBookScript runs again.
			AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
			this.popupBookScriptMin.SetActive(false);
			this.popupBookScriptMax.SetActive(true);

            // 데이터 세팅
            var _popup = this.popupBookScriptMax.GetComponent<PopupBookScript>();
			_popup.textTitle.text = AppManager.Instance.selectedBookItemDao.title;
			_popup.textTitleSub.text = this._translateDao.title;
			_popup.btnChangePopup.onClick.RemoveAllListeners();
			_popup.btnChangePopup.onClick.AddListener(this.ShowBookScriptMin);

			// 스크립트 이벤트 중지
			bIsLockSwape = true;
		}

		// 최소 팝업으로 전환
		public void ShowBookScriptMin()
		{
			// Switches back to the small popup and rewires its button to open the large one again.
			// It leaves the swipe lock unchanged.
			AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
			this.popupBookScriptMin.SetActive(true);
			this.popupBookScriptMax.SetActive(false);
			
			// 데이터 표시
			var _popup = this.popupBookScriptMin.GetComponent<PopupBookScript>();
			_popup.textTitle.text = AppManager.Instance.selectedBookItemDao.title;
			_popup.textTitleSub.text = this._translateDao.title;
			_popup.btnChangePopup.onClick.RemoveAllListeners();
			_popup.btnChangePopup.onClick.AddListener(this.ShowBookScriptMax);
		}

		#endregion
	}
}
