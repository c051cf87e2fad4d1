/*
 * Drives a book detail panel from a BookItemDao. It decides which action buttons (learn more,
 * download, read, continue, quiz, diagram, word) and overlay marks to show, reports whether book
 * or diagram files must be fetched, and posts like requests. One rule decides whether a download
 * is needed: the server resource version must equal the version stored in PlayerPrefs under the
 * book's key, and the local resource folder must exist. Buttons that a branch does not set keep
 * their previous state, so each call relies on reaching a branch that covers every button it
 * needs.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorleria.Http;
using System.IO;

namespace Lorleria.Main
{
    public class BookItemDetail : MonoBehaviour
    {
        public ImageLoader imageLoader;
        public TMPro.TextMeshProUGUI textBookName;
        public TMPro.TextMeshProUGUI textAuth;
        public TMPro.TextMeshProUGUI textAtos;
        public TMPro.TextMeshProUGUI textTopic;
        public TMPro.TextMeshProUGUI textSeries;
        public TMPro.TextMeshProUGUI textReadRate;

        public GameObject objContinue;
        public GameObject objComplete;
        public GameObject objLock;
        public GameObject objBtnLearnMore;
        public GameObject objBtnDownload;
        public GameObject objBtnRead;
        public GameObject objBtnContinue;
        public GameObject objBtnQuiz;
        public GameObject objBtnDiagram;
        public GameObject objBtnReadComplete;
        public GameObject objBtnWord;

        public GameObject objToolTip;
        public GameObject objInfoBtn;
        public GameObject objProgressbar;
        public TMPro.TextMeshProUGUI textReadCnt;
        public TMPro.TextMeshProUGUI textLikeCnt;

        public GameObject objLayoutLikeRead;
        public GameObject objLike;

        public GameObject objSampleMark;

        public BookItemDao daoBookData;

        /// <summary>
        /// Runs on every activation. The tooltip starts hidden, and the info button's listeners are
        /// cleared before one is added, so repeated enables never stack handlers. The click handler
        /// uses objToolTip, so objToolTip must be set whenever objInfoBtn is.
        /// </summary>
        void OnEnable()
        {
            if (objToolTip != null)
            {
                objToolTip.SetActive(false);
            }
            if (objInfoBtn != null)
            {
                objInfoBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                objInfoBtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                    objToolTip.SetActive(true);
                    // The close button is expected to be the first child of the tooltip's first
                    // child; its listeners are reset on each open for the same stacking reason.
                    Button _btn = objToolTip.transform.GetChild(0).GetChild(0).GetComponent<Button>();
                    _btn.onClick.RemoveAllListeners();
                    _btn.onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
                        objToolTip.SetActive(false);
                    });
                });
            }
        }

        /// <summary>
        /// This full variant runs only when two arguments are passed. A single-argument call binds
        /// to the one-parameter overload below, because C# prefers a candidate that needs no
        /// default arguments. _data.resource must be non-null, since its version is read without a
        /// check.
        /// </summary>
        public void SetButton(BookItemDao _data, bool _bEnableWordBtn = true)
        {
            // The argument is overwritten here, so every objBtnWord.SetActive call below receives
            // false whatever the caller passed.
            _bEnableWordBtn = false;
            daoBookData = _data;
            string _path = Constants.ResourcePath + _data.isbn + "/";
            // PlayerPrefs.GetString returns an empty string when the key is absent, so a book
            // never stored locally differs from any non-empty server version.
            string _localVersion = PlayerPrefs.GetString(_data.isbn);
            bool _IsNeedDown = true;
            // Only use == 1 counts as downloadable; any other value shows the lock mark at the
            // end.
            bool _isDownloadBook = _data.use == 1 ? true : false;


            // With no server version there is nothing to fetch, so only Learn More is shown; the
            // progress bar is left as it was.
            if (string.IsNullOrEmpty(_data.resource.version))
            {
                objBtnLearnMore.SetActive(true);
                objBtnDownload.SetActive(false);
                objBtnRead.SetActive(false);
                objBtnContinue.SetActive(false);
                objBtnQuiz.SetActive(false);
                objBtnDiagram.SetActive(false);
                objBtnReadComplete.SetActive(false);
                objBtnWord.SetActive(false);
            }
            else
            {
                // Example: server version "3" with stored "2" needs a download. Stored "3" needs
                // none, unless the check below finds the folder missing.
                _IsNeedDown = !_data.resource.version.Equals(_localVersion);

                if (!_IsNeedDown && !Directory.Exists(_path))
                {
                    _IsNeedDown = true;
                }

                // A non-empty status takes priority over complete and readRate. A status other
                // than "0" to "4" matches no branch and leaves every button unchanged.
                if (!string.IsNullOrEmpty(_data.status))
                {
                    if (_data.status.Equals("0"))
                    {
                        // A locked book shows only Learn More. A downloadable book shows Download
                        // or Read, depending on _IsNeedDown.
                        objBtnLearnMore.SetActive(!_isDownloadBook);
                        objBtnDownload.SetActive(_IsNeedDown & _isDownloadBook);
                        objBtnRead.SetActive(!_IsNeedDown & _isDownloadBook);
                        objBtnContinue.SetActive(false);
                        objBtnReadComplete.SetActive(false);
                        objBtnQuiz.SetActive(false);
                        objBtnDiagram.SetActive(false);
                        objBtnWord.SetActive(false);
                        objProgressbar.SetActive(false);
                    }
                    else if (_data.status.Equals("1"))
                    {
                        objBtnLearnMore.SetActive(false);
                        objBtnDownload.SetActive(false);
                        objBtnRead.SetActive(false);
                        objBtnReadComplete.SetActive(false);
                        objBtnContinue.SetActive(true);
                        objBtnQuiz.SetActive(false);
                        objBtnDiagram.SetActive(false);
                        objBtnWord.SetActive(_bEnableWordBtn ? true : false);
                        objProgressbar.SetActive(true);
                        // readRate is treated as a percentage: 45 gives a slider value of 0.45 and
                        // the label "45%".
                        objProgressbar.transform.GetChild(0).GetComponent<Slider>().value = (float)_data.readRate * 0.01f;
                        textReadRate.text = string.Format("{0}%", _data.readRate);
                    }
                    else if (_data.status.Equals("2") || _data.status.Equals("3"))
                    {
                        objBtnLearnMore.SetActive(false);
                        objBtnDownload.SetActive(false);
                        objBtnRead.SetActive(false);
                        objBtnReadComplete.SetActive(true);
                        objBtnContinue.SetActive(true);
                        objBtnQuiz.SetActive(false);
                        objBtnDiagram.SetActive(false);
                        objBtnWord.SetActive(_bEnableWordBtn ? true : false);
                        objProgressbar.SetActive(false);
                    }
                    else if (_data.status.Equals("4"))
                    {
                        objBtnLearnMore.SetActive(false);
                        objBtnDownload.SetActive(false);
                        objBtnRead.SetActive(false);
                        objBtnContinue.SetActive(false);
                        objBtnReadComplete.SetActive(true);
                        objBtnQuiz.SetActive(true);
                        objBtnDiagram.SetActive(true);
                        objBtnWord.SetActive(_bEnableWordBtn ? true : false);
                        objProgressbar.SetActive(false);
                    }
                }
                else
                {
                    // Without a status, complete > 0 takes precedence over readRate.
                    if (_data.complete > 0)
                    {
                        objBtnLearnMore.SetActive(false);
                        objBtnDownload.SetActive(false);
                        objBtnRead.SetActive(false);
                        objBtnContinue.SetActive(false);
                        objBtnReadComplete.SetActive(true);
                        objBtnQuiz.SetActive(true);
                        objBtnDiagram.SetActive(true);
                        objBtnWord.SetActive(_bEnableWordBtn ? true : false);
                        objProgressbar.SetActive(false);
                    }
                    else
                    {
                        // 0 이면 시작 1 이상이면 진행중
                        if (_data.readRate == 0)
                        {
                            objBtnLearnMore.SetActive(!_isDownloadBook);
                            objBtnDownload.SetActive(_IsNeedDown & _isDownloadBook);
                            objBtnRead.SetActive(!_IsNeedDown & _isDownloadBook);
                            objBtnContinue.SetActive(false);
                            objBtnReadComplete.SetActive(false);
                            objBtnQuiz.SetActive(false);
                            objBtnDiagram.SetActive(false);
                            objBtnWord.SetActive(false);
                            objProgressbar.SetActive(false);
                        }
                        else
                        {
                            objBtnLearnMore.SetActive(false);
                            objBtnDownload.SetActive(false);
                            objBtnRead.SetActive(false);
                            objBtnReadComplete.SetActive(false);
                            objBtnContinue.SetActive(true);
                            objBtnQuiz.SetActive(false);
                            objBtnDiagram.SetActive(false);
                            objBtnWord.SetActive(_bEnableWordBtn ? true : false);
                            objProgressbar.SetActive(true);
                            objProgressbar.transform.GetChild(0).GetComponent<Slider>().value = (float)_data.readRate * 0.01f;
                            textReadRate.text = string.Format("{0}%", _data.readRate);
                        }
                    }
                }
            }

            // The overlay marks are set after the buttons because the continue mark copies
            // objBtnContinue.activeSelf. Moving this block earlier would read the previous call's
            // button state.
            if (!_isDownloadBook)
            {
                objLock.SetActive(true);
                objComplete.SetActive(false);
                objContinue.SetActive(false);
            }
            else
            {
                if (objBtnContinue.activeSelf)
                {
                    objContinue.SetActive(objBtnContinue.activeSelf);
                    objLock.SetActive(false);
                    objComplete.SetActive(false);
                }
                else
                {
                    // The complete mark needs complete > 0 or status "4". Statuses "2" and "3"
                    // never reach this point, because they also activate Continue and take the
                    // branch above.
                    if (_data.complete > 0 || (!string.IsNullOrEmpty(_data.status) && _data.status.Equals("4")) == true)
                    {
                        objContinue.SetActive(false);
                        objLock.SetActive(false);
                        objComplete.SetActive(true);
                    }
                    else
                    {
                        objContinue.SetActive(false);
                        objLock.SetActive(false);
                        objComplete.SetActive(false);
                    }

                }
            }
        }
        /// <summary>
        /// Applies the same version-and-folder rule as SetButton and returns true only when the
        /// files are out of date and the book is downloadable. An empty server version returns
        /// false. Example: use 1, server "3", stored "3" and a missing folder give true; use 0
        /// always gives false.
        /// </summary>
        public bool IsNeedBookData(BookItemDao _data)
        {
            if (string.IsNullOrEmpty(_data.resource.version)) return false;

            // BookCoverScript 에서 이런 순서로 최초 진입했다면 ( 북 버전은 변경 되었으나 폴더는 없음 )
            // 업데이트는 된 상태이므로 폴더는 체크 후 다운로드 폴더 없으면 업데이트
            // 책장에서 다시 그 책 진입시
            //로컬 버전에서 들어오게 되어 다운로드 폴더는 체크하고 폴더 없으면 업데이트
            string _path = Constants.ResourcePath + _data.isbn + "/";
            string _localVersion = PlayerPrefs.GetString(_data.isbn);
            bool _isDownloadBook = _data.use == 1 ? true : false;
            bool _IsNeedDown = !_data.resource.version.Equals(_localVersion);

            if (!_IsNeedDown && !Directory.Exists(_path))
            {
                _IsNeedDown = true;
            }
            return (_IsNeedDown & _isDownloadBook);
        }

        /// <summary>
        /// Applies the same rule to the quiz diagram bundle, keyed by
        /// AppManager.Instance.keyBookData rather than _data.isbn, with its own "diagram/" folder
        /// and "diagram_" preference key. A null diagram, diagramType "4" or an empty diagram
        /// version returns false.
        /// </summary>
        public bool IsNeedQuizDiagramData(BookItemDao _data)
        {
            if (_data.diagram == null) return false;
            if (_data.diagram.diagramType.Equals("4")) return false; //본문형은 처리 X
            if (string.IsNullOrEmpty(_data.diagram.resource.version)) return false;
            string _isbn = AppManager.Instance.keyBookData;
            string _path = Constants.ResourcePath + "diagram/" + _isbn + "/";
            string _localVersion = PlayerPrefs.GetString("diagram_" + _isbn, "");
            // When nothing is stored yet, the server version is saved at once, but _localVersion
            // still holds the empty string read above. That first call therefore reports a
            // download when use is 1, and later calls see matching versions and depend only on
            // whether the folder exists.
            if (string.IsNullOrEmpty(_localVersion)) PlayerPrefs.SetString("diagram_" + _isbn, _data.diagram.resource.version);
            bool _isDownloadBook = _data.use == 1;
            bool _IsNeedDown = !_data.diagram.resource.version.Equals(_localVersion);

            if (!_IsNeedDown && !Directory.Exists(_path))
            {
                _IsNeedDown = true;
            }
            return (_IsNeedDown & _isDownloadBook);
        }

        /// <summary>
        /// Lighter variant chosen for single-argument calls. It tolerates a null resource, ignores
        /// use and never touches objLock or objComplete. It sets Learn More only in the
        /// empty-version case, which returns before objContinue is updated. It leaves Word
        /// unchanged for statuses "1" to "4" and for completed books.
        /// </summary>
        public void SetButton(BookItemDao _data)
        {
            string _path = Constants.ResourcePath + _data.isbn + "/";
            string _localVersion = PlayerPrefs.GetString(_data.isbn);
            bool _IsNeedDown = false;

            if (_data.resource == null || string.IsNullOrEmpty(_data.resource.version))
            {
                objBtnLearnMore.SetActive(true);
                objBtnDownload.SetActive(false);
                objBtnRead.SetActive(false);
                objBtnContinue.SetActive(false);
                objBtnQuiz.SetActive(false);
                objBtnDiagram.SetActive(false);
                objBtnReadComplete.SetActive(false);
                objBtnWord.SetActive(false);
                return;
            }

            _IsNeedDown = !_data.resource.version.Equals(_localVersion);

            if (!_IsNeedDown && !Directory.Exists(_path))
            {
                _IsNeedDown = true;
            }

            if (!string.IsNullOrEmpty(_data.status))
            {
                if (_data.status.Equals("0"))
                {
                    // Download or Read is chosen from file state alone; use is not consulted in
                    // this overload.
                    objBtnDownload.SetActive(_IsNeedDown);
                    objBtnRead.SetActive(!_IsNeedDown);
                    objBtnContinue.SetActive(false);
                    objBtnReadComplete.SetActive(false);
                    objBtnQuiz.SetActive(false);
                    objBtnDiagram.SetActive(false);
                    objBtnWord.SetActive(false);
                }
                else if (_data.status.Equals("1"))
                {
                    objBtnDownload.SetActive(false);
                    objBtnRead.SetActive(false);
                    objBtnReadComplete.SetActive(false);
                    objBtnContinue.SetActive(true);
                    objBtnQuiz.SetActive(false);
                    objBtnDiagram.SetActive(false);
                }
                else if (_data.status.Equals("2") || _data.status.Equals("3"))
                {
                    objBtnDownload.SetActive(false);
                    objBtnRead.SetActive(false);
                    objBtnReadComplete.SetActive(true);
                    objBtnContinue.SetActive(true);
                    objBtnQuiz.SetActive(false);
                    objBtnDiagram.SetActive(false);
                }
                else if (_data.status.Equals("4"))
                {
                    objBtnDownload.SetActive(false);
                    objBtnRead.SetActive(false);
                    objBtnContinue.SetActive(false);
                    objBtnReadComplete.SetActive(true);
                    objBtnQuiz.SetActive(true);
                    objBtnDiagram.SetActive(true);
                }
            }
            else
            {
                if (_data.complete > 0)
                {
                    objBtnDownload.SetActive(false);
                    objBtnRead.SetActive(false);
                    objBtnContinue.SetActive(false);
                    objBtnReadComplete.SetActive(true);
                    objBtnQuiz.SetActive(true);
                    objBtnDiagram.SetActive(true);
                }
                else
                {
                    // 0 이면 시작 1 이상이면 진행중
                    if (_data.readRate == 0)
                    {
                        objBtnDownload.SetActive(_IsNeedDown);
                        objBtnRead.SetActive(!_IsNeedDown);
                        objBtnContinue.SetActive(false);
                        objBtnReadComplete.SetActive(false);
                        objBtnQuiz.SetActive(false);
                        objBtnDiagram.SetActive(false);
                        objBtnWord.SetActive(false);
                    }
                    else
                    {
                        objBtnDownload.SetActive(false);
                        objBtnRead.SetActive(false);
                        objBtnContinue.SetActive(true);
                        objBtnQuiz.SetActive(false);
                        objBtnDiagram.SetActive(false);
                        objBtnWord.SetActive(false);
                    }
                }
            }

            // The continue mark mirrors the Continue button, including any state left over when a
            // status matched no branch.
            objContinue.SetActive(objBtnContinue.activeSelf);
        }

        /// <summary>
        /// Requires a completed login, since the access key is read from RequestManager's stored
        /// login response. On a success result, _onComplete receives the whole response before the
        /// toast, whose text follows responseDao.book.like (1 means added). A non-success result
        /// does nothing more, and the failure handler only turns the spinner off without calling
        /// _onComplete.
        /// </summary>
        public void RequestBookLike(int _bookIdx, int _likeFlag, System.Action<ResponseDao> _onComplete = null)
        {
            Debug.Log(string.Format("RequestBookLike _likeFlag {0}", _likeFlag));
            RequestDao requestDao = new RequestDao();

            requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            requestDao.book = new RequestBookDao(_bookIdx);
            requestDao.book.like = _likeFlag;

            RequestManager.Instance.doPost(Constants.urlBookLike, requestDao, (request, responseDao) =>
            {
                ResultDao resultDao = responseDao.result;
                Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
                Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);
                if (ResultDao.IsSucess(resultDao))
                {
                    if (_onComplete != null)
                    {
                        _onComplete(responseDao);
                    }
                    AppManager.Instance.ShowToast(responseDao.book.like == 1 ? "Added to My Favorite" : "Removed from My Favorite");
                }
            }, (request, response) =>
            {
                AppManager.Instance.EnableSpinnerUI(false);
            });
        }
    }
}
