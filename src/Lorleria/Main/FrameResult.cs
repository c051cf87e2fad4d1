/*
 * Fills the reading-result screen from a book history and a series history: read counts and times,
 * mission progress and rewards, and series progress with a badge. It also wires the series icon
 * and mission info buttons. SetData must run before those buttons are used, since it installs
 * their click handlers and resets the mission info panel to hidden. Series badges and navigation
 * read AppManager's shared series list, book list and selected book. RequestBookLike is separate:
 * it sends a like flag and hands the updated book back through a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Lorleria.Http;
using Lorleria.Collection;

namespace Lorleria.Main
{
    public class FrameResult : MonoBehaviour
    {
        #region UI Reference
        public TMPro.TextMeshProUGUI textReadCnt;
        public TMPro.TextMeshProUGUI textReadTotalCnt;
        public DisplayTime readTime;
        public DisplayTime readTotalTime;
        public TMPro.TextMeshProUGUI textRewardStar;
        public TMPro.TextMeshProUGUI textRewardTrophy;
        public TMPro.TextMeshProUGUI textRewardStarMission;
        public TMPro.TextMeshProUGUI textRewardTrophyMission;
        public TMPro.TextMeshProUGUI textMissionCnt;
        public TMPro.TextMeshProUGUI textMissionTotalCnt;
        public TMPro.TextMeshProUGUI textMissionCompleteCnt;
        public TMPro.TextMeshProUGUI textSeriesName;
        public TMPro.TextMeshProUGUI textSeriesBeforeCnt;
        public TMPro.TextMeshProUGUI textSeriesReadCnt;
        public GameObject objMissionInfoBtn;
        public GameObject objMissionInfo;
        public GameObject objMissionCompleteMark;
        public GameObject objSeriesComplete;
        public GameObject objSeriesItem;
        public GameObject seriesIcon;
        public GameObject objBookDetailBtn;
        public GameObject objReadBtn;
        public GameObject objQuizBtn;
        public GameObject objDiagramBtn;
        public GameObject objLikeBtn;
        public Image imgLike;
        public TMPro.TextMeshProUGUI textLikeCnt;
        #endregion
        #region Local Variable
        bool bIsShowMissionInfo = false;
        #endregion


        public void SetData(ResultBookHistoryDao _myHistoryDao, ResultSeriesHistoryDao _seriesHistoryDao)
        {
            // Each SetData call starts with the mission info panel closed; the flag is applied to
            // objMissionInfo near the end.
            bIsShowMissionInfo = false;

            textReadCnt.text = _myHistoryDao.readBook.ToString();
            textReadTotalCnt.text = _myHistoryDao.readTotalBook.ToString();

            readTime.SetTime(_myHistoryDao.readingTime);
            readTotalTime.SetTime(_myHistoryDao.readingTotalTime);

            textMissionCnt.text = _myHistoryDao.mission.progress.ToString();
            textMissionTotalCnt.text = _myHistoryDao.mission.total.ToString();
            textMissionCompleteCnt.text = _myHistoryDao.complete.ToString();
            textMissionCompleteCnt.color = _myHistoryDao.complete == 0 ? Extention.hexToColor("#A0A0A0") : Extention.hexToColor("#F7A521");

            // The mark appears once progress reaches total; a total of 0 shows it at once, since 0
            // >= 0.
            objMissionCompleteMark.SetActive(_myHistoryDao.mission.progress >= _myHistoryDao.mission.total);

            //보상
            if (_myHistoryDao.rewardStar != 0 && _myHistoryDao.rewardTrophy != 0)
            {
                textRewardStar.transform.parent.gameObject.SetActive(true);
                textRewardTrophy.transform.parent.gameObject.SetActive(true);
                textRewardStar.text = _myHistoryDao.rewardStar.ToString();
                textRewardTrophy.text = _myHistoryDao.rewardTrophy.ToString();
            }
            else if (_myHistoryDao.rewardStar != 0)
            {
                textRewardStar.transform.parent.gameObject.SetActive(true);
                textRewardTrophy.transform.parent.gameObject.SetActive(false);
                textRewardStar.text = _myHistoryDao.rewardStar.ToString();
            }
            else if (_myHistoryDao.rewardTrophy != 0)
            {
                textRewardStar.transform.parent.gameObject.SetActive(false);
                textRewardTrophy.transform.parent.gameObject.SetActive(true);
                textRewardTrophy.text = _myHistoryDao.rewardTrophy.ToString();
            }
            else
            {
                // This branch is reached only when both rewards are 0. Both slots are then shown,
                // each reading "0", rather than hidden. Example: star 5 with trophy 0 takes the
                // star-only branch instead.
                textRewardStar.transform.parent.gameObject.SetActive(true);
                textRewardTrophy.transform.parent.gameObject.SetActive(true);
                textRewardStar.text = _myHistoryDao.rewardStar.ToString();
                textRewardTrophy.text = _myHistoryDao.rewardTrophy.ToString();
            }

            // A mission bonus slot hides when its value is 0, but its text is still written with a
            // "+" prefix, so 2 becomes "+2".
            textRewardStarMission.transform.parent.gameObject.SetActive(_myHistoryDao.missionStar != 0);
            textRewardStarMission.text = "+" + _myHistoryDao.missionStar.ToString();
            textRewardTrophyMission.transform.parent.gameObject.SetActive(_myHistoryDao.missionTrophy != 0);
            textRewardTrophyMission.text = "+" + _myHistoryDao.missionTrophy.ToString();

            textSeriesName.text = _seriesHistoryDao.sameSeries;
            textSeriesBeforeCnt.text = _seriesHistoryDao.before.ToString();
            textSeriesReadCnt.text = _seriesHistoryDao.read.ToString();

            // before plus read gives the series size. Example: read 3 and before 2 give a total of
            // 5, shown as 3 of 5 with the badge count "x3".
            int _totalCnt = _seriesHistoryDao.read + _seriesHistoryDao.before;
            // The badge URL comes from AppManager's series list, matched by exact name. With no
            // match, _urlBadge stays empty and is still passed to GetCoverImg.
            int _idx = AppManager.Instance.seriesList.FindIndex(series => series.name.Equals(_seriesHistoryDao.sameSeries));

            Debug.Log(string.Format(" seriesList FindIndex {0}", _idx));
            string _urlBadge = "";
            if (_idx != -1)
            {
                _urlBadge = AppManager.Instance.seriesList[_idx].badge;
            }
            Debug.Log(" seriesList _urlBadge " + _urlBadge);

            // The total equals read only when before is 0. A complete series hides the
            // current-count panel, shows objComplete and swaps to the complete edge sprite.
            bool _isComplete = _totalCnt == _seriesHistoryDao.read;

            objSeriesItem.GetComponent<SeriesItem>().textCurrentCnt.transform.parent.gameObject.SetActive(!_isComplete);
            objSeriesItem.GetComponent<SeriesItem>().textCurrentCnt.text = _seriesHistoryDao.read.ToString();
            objSeriesItem.GetComponent<SeriesItem>().textTotalCnt.text = _totalCnt.ToString();
            objSeriesItem.GetComponent<SeriesItem>().textBadgeCnt.text = string.Format("x{0}", _seriesHistoryDao.read);
            objSeriesItem.GetComponent<SeriesItem>().objComplete.SetActive(_isComplete);
            objSeriesItem.GetComponent<SeriesItem>().imgEdge.overrideSprite = _isComplete ? objSeriesItem.GetComponent<SeriesItem>().spriteCompleteBG : objSeriesItem.GetComponent<SeriesItem>().spriteBG;


            SeriesItem _seriesIconData = seriesIcon.GetComponent<SeriesItem>();
            // Both branches make the same calls, so the badge image is requested whether or not
            // the series is complete.
            if (!_isComplete)
            {
                _seriesIconData.imageLoader.gameObject.SetActive(true);
                _seriesIconData.imageLoader.GetCoverImg(_urlBadge, 1);
            }
            else
            {
                _seriesIconData.imageLoader.gameObject.SetActive(true);
                _seriesIconData.imageLoader.GetCoverImg(_urlBadge, 1);
            }

            // Handlers are removed before adding because SetData can run repeatedly on the same
            // frame.
            seriesIcon.GetComponent<Button>().onClick.RemoveAllListeners();
            seriesIcon.GetComponent<Button>().onClick.AddListener(() =>
            {
                PopupManager.Instance.ShowPopup(this, ePopupType.MsgPopupTwoBtn, LocalizeData.GetString("popup_go_to_collection"), (sender, result) =>
                {
                    switch (result)
                    {
                        // Only the second popup button acts; any other result does nothing here.
                        case ePopupTypeResult.ButtonTwoClick:
                            {
                                string _isbn = AppManager.Instance.selectedBookItemDao.isbn;
                                // The selected book must be in AppManager's bookList; otherwise
                                // FindIndex returns -1 and the indexer below throws.
                                int _bookIdx = AppManager.Instance.bookList.FindIndex(book => book.isbn.Equals(_isbn));
                                string _courseName = AppManager.Instance.bookList[_bookIdx].courseName;
                                // A course name equal to the literal after ToUpper selects
                                // collection tab 0, and any other selects tab 1. The tab is
                                // written first so it is already set when ClickMyCollection runs.
                                AppManager.Instance.GetUIView(eScreenType.BookCollection).transform.GetChild(0).GetComponent<CollectionScript>().selectedTabIdx = _courseName.ToUpper().Equals("POGO") ? 0 : 1;
                                AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickMyCollection();
                            }
                            break;
                    }
                });
            });

            objMissionInfo.SetActive(bIsShowMissionInfo);
            objMissionInfoBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            objMissionInfoBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Each click flips the panel, playing the open sound when showing it and the close
                // sound when hiding it.
                bIsShowMissionInfo = !bIsShowMissionInfo;
                AppManager.Instance.PlayEffect(bIsShowMissionInfo ? "sound_common_button_default_in" : "sound_common_button_default_close", 0.5f);
                objMissionInfo.SetActive(bIsShowMissionInfo);
            });
        }

        /// <summary>
        /// Shows the spinner, posts the like flag with the logged-in access key, and hides the
        /// spinner on both success and failure. Only a success result invokes _OnComplete, passing
        /// responseDao.book rather than the whole response. A toast then follows, chosen by that
        /// book's like value (1 means added).
        /// </summary>
        public void RequestBookLike(int _bookIdx, int _likeFlag, System.Action<BookItemDao> _OnComplete = null)
        {
            AppManager.Instance.EnableSpinnerUI(true);
            Debug.Log(string.Format("RequestBookLike _likeFlag {0}", _likeFlag));
            RequestDao requestDao = new RequestDao();

            requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            requestDao.book = new RequestBookDao(_bookIdx);
            requestDao.book.like = _likeFlag;

            RequestManager.Instance.doPost(Constants.urlBookLike, requestDao, (request, responseDao) =>
            {
                AppManager.Instance.EnableSpinnerUI(false);

                ResultDao resultDao = responseDao.result;
                Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
                Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);
                if (ResultDao.IsSucess(resultDao))
                {
                    if (_OnComplete != null)
                    {
                        _OnComplete(responseDao.book);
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
