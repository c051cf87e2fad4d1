/*
 * Fills one book cell from a BookItemDao and connects its action buttons to resource downloads and
 * screen changes. SetBookData shows the cover, the title and the reading stats, calls SetButton to
 * choose which buttons appear, and binds click handlers that capture the given data. Before any
 * download or screen change, a handler writes the book's path, version, key and resource folder
 * into shared AppManager.Instance fields. When IsNeedBookData or IsNeedQuizDiagramData reports
 * missing or stale files, the handler opens the shared downloading popup and chains a diagram
 * download through the same DownloadScript's onComplete before navigating. IsNeedQuizDiagramData
 * reads AppManager.Instance.keyBookData, so that key must be set before it is called.
 */
using DG.Tweening;
using Lorleria.Http;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Course
{
  /// <summary>
  /// Component for one book cell; its object references are inspector fields and none of them is
  /// null-checked here.
  /// </summary>
  public class BookItem : MonoBehaviour
  {
    /// <summary>
    /// Root of the visible content; the code here only switches it off, when SetBookData receives
    /// null.
    /// </summary>
    public GameObject objContainer;
    public ImageLoader imageLoader;
    public TMPro.TextMeshProUGUI textBookName;
    public GameObject frameBookInfo;
    public GameObject frameBtns;
    /// <summary>
    /// Marker that SetButton keeps in step with objBtnContinue's visibility; SetBookData hides it
    /// at the start of every call.
    /// </summary>
    public GameObject objContinue;
    public GameObject objComplete;
    /// <summary>
    /// Shown whenever the book's use value is anything other than 1; the same test makes every
    /// button handler only play a touch sound.
    /// </summary>
    public GameObject objLock;
    public TMPro.TextMeshProUGUI textFirstReadDate;
    /// <summary>
    /// The parent of this label is what gets toggled, so the row disappears as a whole when the
    /// read count is zero.
    /// </summary>
    public TMPro.TextMeshProUGUI textReadCnt;
    public TMPro.TextMeshProUGUI textTopic;
    public DisplayTime readTime;
    public GameObject objBtnDownload;
    public GameObject objBtnRead;
    public GameObject objBtnContinue;
    public GameObject objBtnQuiz;
    public GameObject objBtnDiagram;
    public GameObject objBtnReadComplete;
    public GameObject objBtnVocab;
    public GameObject objBtnLike;
    public BookItemDao daoBookData;

    /// <summary>
    /// Binds one book to this cell, and null clears it. Passing false for _bIsShowBtns hides the
    /// button frame and returns before SetButton runs and before any listener is rebound, so the
    /// buttons keep whatever handlers an earlier call left on them.
    /// </summary>
    public void SetBookData(BookItemDao _data, bool _bIsShowBtns = true)
    {
      if (_data == null)
      {
        // Null input releases the cover, hides the content and hides all three status markers,
        // leaving the cell blank.
        this.imageLoader.DestroyCoverImg();
        this.objContainer.SetActive(false);
        this.objComplete.SetActive(false);
        this.objContinue.SetActive(false);
        this.objLock.SetActive(false);
      }
      else
      {
        this.imageLoader.GetCoverImg(_data.cover, 1f);
        this.textBookName.text = _data.title;
        // complete and use are compared with exactly 1. A complete value of 2 therefore hides the
        // complete marker and the like button here, while SetButton treats any complete above 0 as
        // finished.
        this.objComplete.SetActive(_data.complete == 1);
        this.objLock.SetActive(_data.use != 1);
        // Hidden here and set again by SetButton from the Continue button's state, but only when
        // buttons are shown and the book has a resource version.
        this.objContinue.SetActive(false);
        this.frameBookInfo.GetComponent<CanvasGroup>().alpha = _data.use == 1 ? 1f : 1f;
        this.objBtnLike.SetActive(_data.complete == 1);
        // The date label is shown only for a non-empty date string, and the parse below is skipped
        // otherwise.
        this.textFirstReadDate.gameObject.SetActive(!string.IsNullOrEmpty(_data.firstReadDate));
        if (!string.IsNullOrEmpty(_data.firstReadDate))
        {
          // Convert.ToDateTime parses using the current culture and throws FormatException on text
          // it cannot read, which would stop the rest of this method.
          DateTime dateTime = Convert.ToDateTime(_data.firstReadDate);
          // Reformatted as a four-digit year, month and day separated by dots.
          this.textFirstReadDate.text = dateTime.ToString("yyyy.MM.dd");
        }
        // A read count of 0 hides the count's parent row; any other value, including a negative
        // one, is shown as plain digits.
        this.textReadCnt.transform.parent.gameObject.SetActive(_data.readCount != 0);
        if (_data.readCount != 0)
        {
          this.textReadCnt.text = _data.readCount.ToString();
        }
        // readSec of 0 hides the whole time row; otherwise DisplayTime receives the raw second
        // count.
        this.readTime.transform.parent.gameObject.SetActive(_data.readSec != 0);
        if (_data.readSec != 0)
        {
          this.readTime.SetTime(_data.readSec);
        }
        this.frameBtns.SetActive(_bIsShowBtns);
        if (!_bIsShowBtns)
          return;
        // Button visibility is settled before the handlers are bound; later, the handlers call
        // SetButton again or swap Download and Read directly once a download finishes.
        this.SetButton(_data);
        // SetBookData can run again on the same cell, so the old listeners are cleared before each
        // AddListener; otherwise handlers would stack and one click would start several flows.
        this.objBtnDownload.GetComponent<Button>().onClick.RemoveAllListeners();
        // Download handler. The shared AppManager fields carry the request to the downloader, so
        // all of them are written before the popup opens: the selected book, the resource path and
        // version, the isbn as key, the base resource folder and a false diagram flag.
        this.objBtnDownload.GetComponent<Button>().onClick.AddListener((UnityEngine.Events.UnityAction) (() =>
        {
          if (_data.use != 1)
          {
            AppManager.Instance.PlayEffect("sound_lobby_sfx_touch", 0.5f);
          }
          else
          {
            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
            AppManager.Instance.selectedBookItemDao = _data;
            AppManager.Instance.downloadUrlBookData = _data.resource.path;
            AppManager.Instance.versionBookData = _data.resource.version;
            AppManager.Instance.keyBookData = _data.isbn;
            AppManager.Instance.currentResourcePath = Constants.ResourcePath;
            AppManager.Instance.bIsDownloadDiagramResource = false;
            // This code opens the popup for the first stage but does not call ClickDownload for
            // it, unlike the diagram stage below.
            AppManager.Instance.ShowDownloadingPopup(true);
            // The DownloadScript sits on the popup's first child and is shared, so each assignment
            // to onComplete replaces the previous one and only the last handler runs.
            AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
            {
              // keyBookData was set to this book's isbn above, and IsNeedQuizDiagramData uses it
              // to find the stored diagram version and folder.
              if (this.IsNeedQuizDiagramData(_data))
              {
                // Second stage. The spinner is switched off, the shared fields are pointed at the
                // diagram resource and the diagram subfolder, the download is started explicitly,
                // and onComplete is replaced so that completion runs after the diagram stage.
                AppManager.Instance.EnableSpinnerUI(false);
                AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                AppManager.Instance.versionBookData = _data.diagram.resource.version;
                AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                AppManager.Instance.bIsDownloadDiagramResource = true;
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
                {
                  AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                  AppManager.Instance.ShowDownloadingPopup(false);
                  // SetButton repeats its version and folder check, so the buttons reflect
                  // whatever the download left in PlayerPrefs and on disk.
                  this.SetButton(_data);
                });
              }
              else
              {
                AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                AppManager.Instance.ShowDownloadingPopup(false);
                this.SetButton(_data);
              }
            });
          }
        }));
        // Continue handler. Status "1" reopens the ebook viewer; any other status opens the
        // quiz/diagram screen, with its mode flags taken from the status.
        this.objBtnContinue.GetComponent<Button>().onClick.RemoveAllListeners();
        this.objBtnContinue.GetComponent<Button>().onClick.AddListener((UnityEngine.Events.UnityAction) (() =>
        {
          if (_data.use != 1)
          {
            AppManager.Instance.PlayEffect("sound_lobby_sfx_touch", 0.5f);
          }
          else
          {
            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
            if (!string.IsNullOrEmpty(_data.status) && _data.status.Equals("1"))
            {
              // The detail popup is closed before any download or navigation starts.
              AppManager.Instance.ShowBookDetailPopup(false, false);
              AppManager.Instance.selectedBookItemDao = _data;
              AppManager.Instance.keyBookData = _data.isbn;
              // The version is set before the need check so that the no-download path still
              // carries the current resource version.
              AppManager.Instance.versionBookData = _data.resource.version;
              if (this.IsNeedBookData(_data))
              {
                AppManager.Instance.downloadUrlBookData = _data.resource.path;
                AppManager.Instance.versionBookData = _data.resource.version;
                AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                AppManager.Instance.bIsDownloadDiagramResource = false;
                AppManager.Instance.ShowDownloadingPopup(true);
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
                {
                  if (this.IsNeedQuizDiagramData(_data))
                  {
                    AppManager.Instance.EnableSpinnerUI(false);
                    AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                    AppManager.Instance.versionBookData = _data.diagram.resource.version;
                    AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                    AppManager.Instance.bIsDownloadDiagramResource = true;
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
                    {
                      AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                      AppManager.Instance.ShowDownloadingPopup(false);
                      AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                    });
                  }
                  else
                  {
                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                    AppManager.Instance.ShowDownloadingPopup(false);
                    AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                  }
                });
              }
              else
                AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
            }
            else
            {
              // Mode trace: an empty status sets quiz only, "2" sets quiz, "3" sets diagram, and
              // any other value such as "4" leaves both flags false.
              if (string.IsNullOrEmpty(_data.status))
              {
                AppManager.Instance.bIsPlayQuiz = true;
                AppManager.Instance.bIsPlayDiagram = false;
              }
              else
              {
                AppManager.Instance.bIsPlayQuiz = _data.status.Equals("2");
                AppManager.Instance.bIsPlayDiagram = _data.status.Equals("3");
              }
              AppManager.Instance.selectedBookItemDao = _data;
              AppManager.Instance.keyBookData = _data.isbn;
              // Same two-stage chain as the download handler, except that every stage ends on the
              // quiz/diagram screen instead of refreshing the buttons.
              if (this.IsNeedBookData(_data))
              {
                AppManager.Instance.downloadUrlBookData = _data.resource.path;
                AppManager.Instance.versionBookData = _data.resource.version;
                AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                AppManager.Instance.bIsDownloadDiagramResource = false;
                AppManager.Instance.ShowDownloadingPopup(true);
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
                {
                  if (this.IsNeedQuizDiagramData(_data))
                  {
                    AppManager.Instance.EnableSpinnerUI(false);
                    AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                    AppManager.Instance.versionBookData = _data.diagram.resource.version;
                    AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                    AppManager.Instance.bIsDownloadDiagramResource = true;
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
                    {
                      AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                      AppManager.Instance.ShowDownloadingPopup(false);
                      AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                    });
                  }
                  else
                  {
                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                    AppManager.Instance.ShowDownloadingPopup(false);
                    AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                  }
                });
              }
              else if (this.IsNeedQuizDiagramData(_data))
              {
                // When the book files are current, only the diagram is fetched, so the popup is
                // opened here because no first stage opened it.
                AppManager.Instance.EnableSpinnerUI(false);
                AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                AppManager.Instance.versionBookData = _data.diagram.resource.version;
                AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                AppManager.Instance.bIsDownloadDiagramResource = true;
                AppManager.Instance.ShowDownloadingPopup(true);
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
                {
                  AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                  AppManager.Instance.ShowDownloadingPopup(false);
                  AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                });
              }
              else
                AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
            }
          }
        }));
        // Quiz handler. It forces quiz mode on and diagram mode off, then runs the same
        // book-then-diagram download check before opening the quiz/diagram screen.
        this.objBtnQuiz.GetComponent<Button>().onClick.RemoveAllListeners();
        this.objBtnQuiz.GetComponent<Button>().onClick.AddListener((UnityEngine.Events.UnityAction)(() =>
        {
          if (_data.use != 1)
          {
            AppManager.Instance.PlayEffect("sound_lobby_sfx_touch", 0.5f);
          }
          else
          {
            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
            AppManager.Instance.bIsPlayQuiz = true;
            AppManager.Instance.bIsPlayDiagram = false;
            AppManager.Instance.selectedBookItemDao = _data;
            AppManager.Instance.keyBookData = _data.isbn;
            if (this.IsNeedBookData(_data))
            {
              AppManager.Instance.downloadUrlBookData = _data.resource.path;
              AppManager.Instance.versionBookData = _data.resource.version;
              AppManager.Instance.currentResourcePath = Constants.ResourcePath;
              AppManager.Instance.bIsDownloadDiagramResource = false;
              AppManager.Instance.ShowDownloadingPopup(true);
              AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
              {
                if (this.IsNeedQuizDiagramData(_data))
                {
                  AppManager.Instance.EnableSpinnerUI(false);
                  AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                  AppManager.Instance.versionBookData = _data.diagram.resource.version;
                  AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                  AppManager.Instance.bIsDownloadDiagramResource = true;
                  AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                  AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
                  {
                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                    AppManager.Instance.ShowDownloadingPopup(false);
                    // After a download, this cell swaps Download for Read directly rather than
                    // calling SetButton.
                    this.objBtnDownload.SetActive(false);
                    this.objBtnRead.SetActive(true);
                    AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                  });
                }
                else
                {
                  AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                  AppManager.Instance.ShowDownloadingPopup(false);
                  this.objBtnDownload.SetActive(false);
                  this.objBtnRead.SetActive(true);
                  AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                }
              });
            }
            else if (this.IsNeedQuizDiagramData(_data))
            {
              AppManager.Instance.EnableSpinnerUI(false);
              AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
              AppManager.Instance.versionBookData = _data.diagram.resource.version;
              AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
              AppManager.Instance.bIsDownloadDiagramResource = true;
              AppManager.Instance.ShowDownloadingPopup(true);
              AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
              AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
              {
                AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                AppManager.Instance.ShowDownloadingPopup(false);
                this.objBtnDownload.SetActive(false);
                this.objBtnRead.SetActive(true);
                AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
              });
            }
            else
              AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
          }
        }));
        // Diagram handler. It follows the quiz flow with the two mode flags reversed.
        this.objBtnDiagram.GetComponent<Button>().onClick.RemoveAllListeners();
        this.objBtnDiagram.GetComponent<Button>().onClick.AddListener((UnityEngine.Events.UnityAction) (() =>
        {
          if (_data.use != 1)
          {
            AppManager.Instance.PlayEffect("sound_lobby_sfx_touch", 0.5f);
          }
          else
          {
            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
            AppManager.Instance.bIsPlayQuiz = false;
            AppManager.Instance.bIsPlayDiagram = true;
            AppManager.Instance.selectedBookItemDao = _data;
            AppManager.Instance.keyBookData = _data.isbn;
            if (this.IsNeedBookData(_data))
            {
              AppManager.Instance.downloadUrlBookData = _data.resource.path;
              AppManager.Instance.versionBookData = _data.resource.version;
              AppManager.Instance.currentResourcePath = Constants.ResourcePath;
              AppManager.Instance.bIsDownloadDiagramResource = false;
              AppManager.Instance.ShowDownloadingPopup(true);
              AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
              {
                if (this.IsNeedQuizDiagramData(_data))
                {
                  AppManager.Instance.EnableSpinnerUI(false);
                  AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                  AppManager.Instance.versionBookData = _data.diagram.resource.version;
                  AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                  AppManager.Instance.bIsDownloadDiagramResource = true;
                  AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                  AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
                  {
                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                    AppManager.Instance.ShowDownloadingPopup(false);
                    this.objBtnDownload.SetActive(false);
                    this.objBtnRead.SetActive(true);
                    AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                  });
                }
                else
                {
                  AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                  AppManager.Instance.ShowDownloadingPopup(false);
                  this.objBtnDownload.SetActive(false);
                  this.objBtnRead.SetActive(true);
                  AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                }
              });
            }
            else if (this.IsNeedQuizDiagramData(_data))
            {
              AppManager.Instance.EnableSpinnerUI(false);
              AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
              AppManager.Instance.versionBookData = _data.diagram.resource.version;
              AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
              AppManager.Instance.bIsDownloadDiagramResource = true;
              AppManager.Instance.ShowDownloadingPopup(true);
              AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
              AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
              {
                AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                AppManager.Instance.ShowDownloadingPopup(false);
                this.objBtnDownload.SetActive(false);
                this.objBtnRead.SetActive(true);
                AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
              });
            }
            else
              AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
          }
        }));
        // Read handler. It goes straight to the viewer with no download check; SetButton shows
        // Read only when the stored version matches and the book folder exists.
        this.objBtnRead.GetComponent<Button>().onClick.RemoveAllListeners();
        this.objBtnRead.GetComponent<Button>().onClick.AddListener((UnityEngine.Events.UnityAction) (() =>
        {
          if (_data.use != 1)
          {
            AppManager.Instance.PlayEffect("sound_lobby_sfx_touch", 0.5f);
          }
          else
          {
            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
            AppManager.Instance.ShowBookDetailPopup(false, false);
            AppManager.Instance.selectedBookItemDao = _data;
            AppManager.Instance.keyBookData = _data.isbn;
            AppManager.Instance.versionBookData = _data.resource.version;
            AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
          }
        }));
        // Read-complete handler. It reopens the viewer, first downloading the book and then the
        // diagram when either is missing or stale.
        this.objBtnReadComplete.GetComponent<Button>().onClick.RemoveAllListeners();
        this.objBtnReadComplete.GetComponent<Button>().onClick.AddListener((UnityEngine.Events.UnityAction) (() =>
        {
          if (_data.use != 1)
          {
            AppManager.Instance.PlayEffect("sound_lobby_sfx_touch", 0.5f);
          }
          else
          {
            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
            AppManager.Instance.ShowBookDetailPopup(false, false);
            AppManager.Instance.selectedBookItemDao = _data;
            AppManager.Instance.keyBookData = _data.isbn;
            AppManager.Instance.versionBookData = _data.resource.version;
            if (this.IsNeedBookData(_data))
            {
              AppManager.Instance.downloadUrlBookData = _data.resource.path;
              AppManager.Instance.versionBookData = _data.resource.version;
              AppManager.Instance.currentResourcePath = Constants.ResourcePath;
              AppManager.Instance.bIsDownloadDiagramResource = false;
              AppManager.Instance.ShowDownloadingPopup(true);
              AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
              {
                if (this.IsNeedQuizDiagramData(_data))
                {
                  AppManager.Instance.EnableSpinnerUI(false);
                  AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                  AppManager.Instance.versionBookData = _data.diagram.resource.version;
                  AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                  AppManager.Instance.bIsDownloadDiagramResource = true;
                  AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                  AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = (Action) (() =>
                  {
                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                    AppManager.Instance.ShowDownloadingPopup(false);
                    AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                  });
                }
                else
                {
                  AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                  AppManager.Instance.ShowDownloadingPopup(false);
                  AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                }
              });
            }
            else
              AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
          }
        }));
      }
    }

    /// <summary>
    /// Chooses the visible buttons from use, resource version, status, complete and readRate, in
    /// that order of priority. Locked books and books without a resource version get no buttons.
    /// flag is true when the PlayerPrefs version stored under the isbn differs from
    /// resource.version, or when the folder ResourcePath + isbn + "/" is missing. Example: resource
    /// version "3" and stored "2" give flag true, so status "0" shows Download and hides Read. Once
    /// "3" is stored and the folder exists, flag is false and Read shows instead.
    /// </summary>
    public void SetButton(BookItemDao _data)
    {
      if (_data.use != 1)
      {
        this.objBtnDownload.SetActive(false);
        this.objBtnRead.SetActive(false);
        this.objBtnContinue.SetActive(false);
        this.objBtnQuiz.SetActive(false);
        this.objBtnDiagram.SetActive(false);
        this.objBtnReadComplete.SetActive(false);
        this.objBtnVocab.SetActive(false);
        this.textTopic.transform.parent.gameObject.SetActive(false);
      }
      else
      {
        // The topic row is hidden in both branches.
        this.textTopic.transform.parent.gameObject.SetActive(false);
        string path2 = Constants.ResourcePath + _data.isbn + "/";
        // PlayerPrefs.GetString returns an empty string for a missing key, so a book that was
        // never stored differs from any non-empty version.
        string str = PlayerPrefs.GetString(_data.isbn);
        bool flag = false;
        // Testing resource and version here keeps the Equals call below from running on null.
        if (_data.resource == null || string.IsNullOrEmpty(_data.resource.version))
        {
          this.objBtnDownload.SetActive(false);
          this.objBtnRead.SetActive(false);
          this.objBtnContinue.SetActive(false);
          this.objBtnQuiz.SetActive(false);
          this.objBtnDiagram.SetActive(false);
          this.objBtnReadComplete.SetActive(false);
          this.objBtnVocab.SetActive(false);
        }
        else
        {
          flag = !_data.resource.version.Equals(str);
          // A matching version still counts as stale when its folder has been removed.
          if (!flag && !System.IO.Directory.Exists(path2))
            flag = true;
          // A non-empty status decides on its own; only an empty status falls through to complete
          // and readRate.
          if (!string.IsNullOrEmpty(_data.status))
          {
            if (_data.status.Equals("0"))
            {
              this.objBtnDownload.SetActive(flag);
              this.objBtnRead.SetActive(!flag);
              this.objBtnContinue.SetActive(false);
              this.objBtnReadComplete.SetActive(false);
              this.objBtnQuiz.SetActive(false);
              this.objBtnDiagram.SetActive(false);
              this.objBtnVocab.SetActive(false);
            }
            else if (_data.status.Equals("1"))
            {
              // Status "1" shows only Continue. Vocab is not touched in this branch or in the
              // following status branches, so it keeps its earlier state.
              this.objBtnDownload.SetActive(false);
              this.objBtnRead.SetActive(false);
              this.objBtnReadComplete.SetActive(false);
              this.objBtnContinue.SetActive(true);
              this.objBtnQuiz.SetActive(false);
              this.objBtnDiagram.SetActive(false);
            }
            else if (_data.status.Equals("2") || _data.status.Equals("3"))
            {
              // Statuses "2" and "3" show both ReadComplete and Continue.
              this.objBtnDownload.SetActive(false);
              this.objBtnRead.SetActive(false);
              this.objBtnReadComplete.SetActive(true);
              this.objBtnContinue.SetActive(true);
              this.objBtnQuiz.SetActive(false);
              this.objBtnDiagram.SetActive(false);
            }
            else if (_data.status.Equals("4"))
            {
              // Status "4" shows ReadComplete, Quiz and Diagram. A status outside "0" to "4"
              // matches no branch and leaves every button as it was.
              this.objBtnDownload.SetActive(false);
              this.objBtnRead.SetActive(false);
              this.objBtnContinue.SetActive(false);
              this.objBtnReadComplete.SetActive(true);
              this.objBtnQuiz.SetActive(true);
              this.objBtnDiagram.SetActive(true);
            }
          }
          else if (_data.complete > 0)
          {
            // With no status, any complete value above 0 shows the same set as status "4".
            this.objBtnDownload.SetActive(false);
            this.objBtnRead.SetActive(false);
            this.objBtnContinue.SetActive(false);
            this.objBtnReadComplete.SetActive(true);
            this.objBtnQuiz.SetActive(true);
            this.objBtnDiagram.SetActive(true);
          }
          else if (_data.readRate == 0)
          {
            // Unread books (readRate 0) get Download or Read depending on flag, the same as status
            // "0".
            this.objBtnDownload.SetActive(flag);
            this.objBtnRead.SetActive(!flag);
            this.objBtnContinue.SetActive(false);
            this.objBtnReadComplete.SetActive(false);
            this.objBtnQuiz.SetActive(false);
            this.objBtnDiagram.SetActive(false);
            this.objBtnVocab.SetActive(false);
          }
          else
          {
            // Any other readRate, including a negative one, shows Continue alone.
            this.objBtnDownload.SetActive(false);
            this.objBtnRead.SetActive(false);
            this.objBtnContinue.SetActive(true);
            this.objBtnQuiz.SetActive(false);
            this.objBtnDiagram.SetActive(false);
            this.objBtnVocab.SetActive(false);
          }
          // Reached only when a resource version exists; for locked or resource-less books,
          // objContinue stays hidden as SetBookData left it.
          this.objContinue.SetActive(this.objBtnContinue.activeSelf);
        }
      }
    }

    /// <summary>
    /// Returns true only when use is 1, the resource version is non-empty, and either the version
    /// stored under the isbn differs or the book folder is missing. _data.resource must be
    /// non-null, because it is dereferenced before any check. Example: use 1, version "3", stored
    /// "3" and folder present give false; the same with the folder deleted gives true; use 0 always
    /// gives false.
    /// </summary>
    public bool IsNeedBookData(BookItemDao _data)
    {
      if (string.IsNullOrEmpty(_data.resource.version))
        return false;
      string path2 = Constants.ResourcePath + _data.isbn + "/";
      string str = PlayerPrefs.GetString(_data.isbn);
      bool flag1 = _data.use == 1;
      bool flag2 = !_data.resource.version.Equals(str);
      if (!flag2 && !System.IO.Directory.Exists(path2))
        flag2 = true;
      return flag2 && flag1;
    }

    /// <summary>
    /// Returns false when there is no diagram, when diagramType is "4", or when the diagram version
    /// or path is empty; diagram.resource must be non-null. The stored version and folder are keyed
    /// by AppManager.Instance.keyBookData rather than _data.isbn, which is why each caller sets
    /// keyBookData first.
    /// </summary>
    public bool IsNeedQuizDiagramData(BookItemDao _data)
    {
      if (_data.diagram == null)
        return false;
      if (!string.IsNullOrEmpty(_data.diagram.diagramType) && _data.diagram.diagramType.Equals("4"))
        return false;
      if (string.IsNullOrEmpty(_data.diagram.resource.version))
        return false;
      if (string.IsNullOrEmpty(_data.diagram.resource.path))
        return false;
      string key = AppManager.Instance.keyBookData;
      string path2 = Constants.ResourcePath + "diagram/" + key + "/";
      // The empty default makes a missing key read as an empty string.
      string str = PlayerPrefs.GetString("diagram_" + key, "");
      // On the first check for a key, the current diagram version is written, but str stays empty
      // for this call. Trace: version "5" with nothing stored writes "5", the comparison with ""
      // gives true, and the method returns true if use is 1. On the next call str is "5", so the
      // method returns true only when the folder ResourcePath + "diagram/" + key + "/" is missing.
      if (string.IsNullOrEmpty(str))
        PlayerPrefs.SetString("diagram_" + key, _data.diagram.resource.version);
      bool flag1 = _data.use == 1;
      bool flag2 = !_data.diagram.resource.version.Equals(str);
      if (!flag2 && !System.IO.Directory.Exists(path2))
        flag2 = true;
      // A diagram counts as needed only for a usable book whose diagram version differs from the
      // stored one or whose folder is missing.
      return flag2 && flag1;
    }
  }
}
