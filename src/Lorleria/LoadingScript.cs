/*
 * Drives the loading screen by checking the app version with the server, fetching init data, and
 * then loading or downloading four resource lists before moving on to Login. AppLoading starts two
 * things at once: a version check that runs a chain of callbacks, and CoLoading, which animates
 * the UI and then waits on AppManager.Instance.bIsLoadingComplete. The version check leads to
 * ServerInitCheck, then to the coServerInitCheck coroutine, which fills AppManager's book, topic,
 * series and course lists and links books into them. Any step that gives up early sets the flag
 * itself, so CoLoading can still go on to Login.
 */
using BestHTTP;
using Lorleria.Http;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace Lorleria
{
    /// <summary>
    /// Loading-screen component; its three serialized references must be assigned in the scene
    /// because Awake uses them at once.
    /// </summary>
    public class LoadingScript : MonoBehaviour
    {
        /// <summary>
        /// Shows the build version taken from Application.version.
        /// </summary>
        public TextMeshProUGUI textAppVersion;

        /// <summary>
        /// Hidden in Awake and shown in turn by CoLoading.
        /// </summary>
        public GameObject UIViewMiddle;
        public GameObject UIViewBottom;
        #region LifeScript
        private void Awake()
        {
            // Resets the shared completion flag so a value left over from an earlier run cannot
            // let CoLoading skip straight to Login.
            AppManager.Instance.bIsLoadingComplete = false;
            // Loads localized strings before any popup text is looked up with
            // LocalizeData.GetString.
            LocalizeData.LoadResource();
            textAppVersion.text = $"Ver.{Application.version}";

            // Both views start hidden; CoLoading shows them one after the other.
            UIViewMiddle.SetActive(false);
            UIViewBottom.SetActive(false);
        }

        void Start()
        {
            // Runs after Awake, once the flag and UI are reset, then registers this screen and
            // starts the startup sequence.
            AppManager.Instance.EnableSpinnerUI(false);
            AppManager.Instance.SetCurrentScreen(eScreenType.Loading);
            AppLoading();
        }
        #endregion

        #region App Init Check
        private void AppLoading()
        {
            // When the device has no network, no request is sent and nothing here sets
            // bIsLoadingComplete, so CoLoading keeps waiting; pressing the popup's first button
            // reloads StartScene.
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                // The popup is tied to the RequestManager singleton's GameObject rather than to
                // this component.
                PopupManager.Instance.ShowPopup(Singleton<RequestManager>.Instance.gameObject, ePopupType.ResponseResultActionStay, LocalizeData.GetString("error_network_disconnect"),
                    new CallbackPopup(
                        (sender, result) =>
                        {
                            if (result == ePopupTypeResult.ButtonOneClick)
                            {
                                SceneManager.LoadScene("StartScene");
                            }
                        }));
            }
            else
            {
                // The version check runs asynchronously; its callbacks decide whether startup
                // continues.
                AppVersionCheck();
            }
            // Started in both branches, so the UI animation runs while the request is pending.
            StartCoroutine(CoLoading());
        }

        /// <summary>
        /// Shows the views on a fixed schedule, then polls the shared flag once a frame. The fixed
        /// waits add up to 0.1 + 0.5 + 1.5 = 2.1 seconds, so Login opens no sooner than that even
        /// if loading finished earlier.
        /// </summary>
        IEnumerator CoLoading()
        {
            yield return new WaitForSeconds(0.1f);

            UIViewMiddle.SetActive(true);
            yield return new WaitForSeconds(0.5f);

            UIViewBottom.SetActive(true);
            yield return new WaitForSeconds(1.5f);

            // Any step that sets bIsLoadingComplete ends this loop, whether the data loaded or
            // failed.
            while (!AppManager.Instance.bIsLoadingComplete)
            {
                yield return null;
            }
            // Changes screen only when the flag is set; the flag does not say whether the load
            // succeeded.
            AppManager.Instance.GoToScreen(eScreenType.Login);
        }

        /// <summary>
        /// Posts the app's OS type, version, id and develop flag as form fields to the base URL.
        /// The reply is HTML whose body text is Base64; it is decoded into a ResponseDao, and its
        /// result code picks between continuing, a forced update, an optional update or an error.
        /// </summary>
        public void AppVersionCheck()
        {
            // Field values come from AppCheckRequestDao's own construction; none are set here.
            AppCheckRequestDao appCheckRequestDao = new AppCheckRequestDao();

            string url = Constants.GetAppBaseURL;

            Debug.Log("<color=green>AppVersionCheck :</color> appCheckDao "+ appCheckRequestDao.appVersion + "  " + appCheckRequestDao.appId + " "+ appCheckRequestDao.developYn + " "+ appCheckRequestDao.osType + " url " + url);
            var request = new BestHTTP.HTTPRequest(new System.Uri(url), BestHTTP.HTTPMethods.Post, (appCheckDao, res) =>
            {
                // With no response object there is nothing to parse, so loading is marked complete
                // and CoLoading moves on without init data.
                if (res == null)
                {
                    AppManager.Instance.bIsLoadingComplete = true;
                    return;
                }
                Debug.Log("<color=green>response :</color> - " + url + "\n" + res.StatusCode + "\n" + res.DataAsText);

                var _response = res.DataAsText;

                // The payload sits between the body tags; if either tag is missing, the reply is
                // dropped and loading is marked complete.
                int _headBodyStartIndex = _response.IndexOf("<body>", 0, System.StringComparison.Ordinal);
                int _headBodyEndIndex = _response.IndexOf("</body>", 0, System.StringComparison.Ordinal);
                if (_headBodyStartIndex < 0 || _headBodyEndIndex < 0)
                {
                    AppManager.Instance.bIsLoadingComplete = true;
                    return;
                }
                
                // Cuts the text between the tags by fixed offsets and decodes it from Base64 into
                // the serialized response.
                string encodeString = _response.Substring(_headBodyStartIndex + 8, _headBodyEndIndex - (_headBodyStartIndex + 8) - 1);
                string decryptStrimg = encodeString.ConvertFromBase64();

                Debug.Log("<color=green>decode :</color> " + decryptStrimg);

                ResponseDao responseDao = new ResponseDao();
                responseDao.DeSerialize(decryptStrimg);

                // Saves the app info globally; the update popups below read updateUrl from this
                // copy.
                AppManager.Instance.appVersionInfo = responseDao.appInfo;
                // The server's timeout is stored before ServerInitCheck can be called from case
                // "00" or "03", so it is in place before any later request in this file.
                Constants.RequestTimeout = AppManager.Instance.appVersionInfo.timeout;

                // Only "00" and the first button of "03" go on to ServerInitCheck; every other
                // path ends with a popup, and "02", "04" and the default can only quit.
                switch (responseDao.result.resultCode)
                {
                    // Continues straight to the init request with no popup.
                    case "00":
                        {
                            ServerInitCheck();
                        }
                        break;
                    // Forced update: the only handled button opens the store link and quits, so
                    // the app cannot go on.
                    case "02":
                        {
                            PopupManager.Instance.ShowPopup(this, ePopupType.UpdateForce,
                            responseDao.appInfo.compulsionMsg,
                            new CallbackPopup(
                                 (sender, result) =>
                                 {
                                     if (result == ePopupTypeResult.ButtonOneClick)
                                     {
                                         Debug.Log("<color=orange>update :</color> ");
                                         // Opens the link before quitting, so the user lands on
                                         // the update page.
                                         Application.OpenURL(AppManager.Instance.appVersionInfo.updateUrl);
                                         AppManager.Instance.AppQuit();
                                     }
                                 }));
                        }
                        break;
                    // The first button continues as in "00"; the second opens the update link and
                    // quits.
                    case "03":
                        {
                            // 선택 업데이트
                            PopupManager.Instance.ShowPopup(this, ePopupType.UpdateChoice,
                           responseDao.appInfo.choiceMsg,
                           new CallbackPopup(
                                (sender, result) =>
                                {
                                    if (result == ePopupTypeResult.ButtonOneClick) // 한번 다음에 나오는 로직.
                                    {
                                        ServerInitCheck();
                                    }
                                    else if (result == ePopupTypeResult.ButtonTwoClick) // 업데이트 링크로 이동 후 앱 종료
                                    {
                                        Debug.Log("<color=orange>update :</color> ");
                                        Application.OpenURL(AppManager.Instance.appVersionInfo.updateUrl);
                                        AppManager.Instance.AppQuit();
                                    }
                                }));
                        }
                        break;
                    // Shows the server's checkMsg and quits on the first button.
                    case "04":
                        {
                            //오류 메시지 
                            PopupManager.Instance.ShowPopup(this, ePopupType.ErrorInitMsg, responseDao.appInfo.checkMsg,
                            new CallbackPopup(
                                 (sender, result) =>
                                 {
                                     if (result == ePopupTypeResult.ButtonOneClick)
                                     {
                                         Debug.Log("<color=red>Quit :</color> ");
                                         AppManager.Instance.AppQuit();
                                     }
                                 }));
                        }
                        break;

                    // Any other code shows the error popup with a null message and quits on the
                    // first button.
                    default:
                        {
                            PopupManager.Instance.ShowPopup(this, ePopupType.ErrorInitMsg, null,
                                   new CallbackPopup(
                                        (sender, result) =>
                                        {
                                            if (result == ePopupTypeResult.ButtonOneClick)
                                            {
                                                Debug.Log("<color=red>Quit :</color> ");
                                                AppManager.Instance.AppQuit();
                                            }
                                        }));
                        }
                        break;
                }
            });
            // These four form fields are the whole request body; they are added before Send, which
            // must come last.
            request.AddField("osType", appCheckRequestDao.osType);
            request.AddField("appVersion", appCheckRequestDao.appVersion);
            request.AddField("appId", appCheckRequestDao.appId);
            request.AddField("developYn", appCheckRequestDao.developYn);
            request.Send();
        }

        /// <summary>
        /// Posts an empty app-info request to the init URL. On success it copies the
        /// account-related URLs into AppManager and starts the resource coroutine; on a failed
        /// result or a request error it only marks loading complete.
        /// </summary>
        public void ServerInitCheck()
        {
            RequestDao requestDao = new RequestDao();
            // appInfo is set to a fresh object so the request carries an empty app-info block
            // rather than none.
            requestDao.appInfo = new AppInfoDao();

            Singleton<RequestManager>.Instance.doPost(Constants.InitURL, requestDao,
                (res, responseDao) =>
                {
                    ResultDao result = responseDao.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                    Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);
                    if (ResultDao.IsSucess(result))
                    {
                        AppManager.Instance.signupUrl = responseDao.signupUrl;
                        AppManager.Instance.findIdUrl = responseDao.findIdUrl;
                        AppManager.Instance.findPwUrl = responseDao.findPwUrl;
                        // bIsEnableMva is true only when matchUrl is neither null nor empty.
                        AppManager.Instance.bIsEnableMva = string.IsNullOrEmpty(responseDao.matchUrl) == false;

                        // Runs on this component, so the resource loading stops if the loading
                        // screen is destroyed.
                        StartCoroutine(coServerInitCheck(responseDao));
                    }
                    else
                    {
                        AppManager.Instance.bIsLoadingComplete = true;
                    }
                },

                (req, res) =>
                {
                    // Transport failure: no init data is kept, but CoLoading is still released.
                    AppManager.Instance.bIsLoadingComplete = true;
                });

        }

        /// <summary>
        /// Fills the four lists one at a time in the order book, topic, series, course, then links
        /// books into topics, series and course series. Each list is read from its cached JSON file
        /// when the file exists and the stored version equals the server's; otherwise it is
        /// downloaded, saved and its version stored.
        /// </summary>
        IEnumerator coServerInitCheck(ResponseDao responseDao)
        {
            // PlayerPrefs returns 0 when a key is missing. On a first install with server version
            // 0 the versions match, but the missing file still forces a download.
            int _bookVersionClient = PlayerPrefs.GetInt("ResourceVersion_BookList", 0);
            int _topicVersionClient = PlayerPrefs.GetInt("ResourceVersion_TopicList", 0);
            int _seriesVersionClient = PlayerPrefs.GetInt("ResourceVersion_SeriesList", 0);
            int _courseVersionClient = PlayerPrefs.GetInt("ResourceVersion_CourseList", 0);
            int _bookVersionServer = responseDao.resource.book.version;
            int _topicVersionServer = responseDao.resource.topic.version;
            int _seriesVersionServer = responseDao.resource.series.version;
            int _courseVersionServer = responseDao.resource.course.version;

            string _pathBookData = Constants.ResourcePath + "bookResource.json";
            string _pathTopicData = Constants.ResourcePath + "topicResource.json";
            string _pathSeriesData = Constants.ResourcePath + "seriesResource.json";
            string _pathCourseData = Constants.ResourcePath + "courseResource.json";


            // The lists are cleared first so downloaded items are not added onto old contents; the
            // cached path replaces the list object instead.
            AppManager.Instance.bookList.Clear();
            AppManager.Instance.topicList.Clear();
            AppManager.Instance.seriesList.Clear();
            AppManager.Instance.courseList.Clear();

            // A download is started and the while loop below waits for it. Both callbacks set the
            // client version to the server's, so the loop ends on success, on a failed result and
            // on a transport error alike.
            if (!File.Exists(_pathBookData) || _bookVersionClient != _bookVersionServer)
            {
                var acg = new RequestDao();
                acg.version = _bookVersionServer;
                Singleton<RequestManager>.Instance.doPost(responseDao.resource.book.path, acg, (res, resourceResponse) =>
                {
                    ResultDao result = resourceResponse.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                    Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);
                    // On a failed result nothing is added, so the list stays empty, and because
                    // the stored version is left as it was, the next launch tries the download
                    // again.
                    if (ResultDao.IsSucess(result))
                    {
                        foreach (BookItemDao _bookItem in resourceResponse.bookResource)
                        {
                            // Keeps a reduced copy of each item from CopySimpleBookItemDao, and
                            // that copy is what gets cached.
                            BookItemDao _bookItemnSimple = new BookItemDao().CopySimpleBookItemDao(_bookItem);
                            AppManager.Instance.bookList.Add(_bookItemnSimple);
                        }

                        // 책 정보 저장
                        string _strBookData = LitJson.JsonMapper.ToJson(AppManager.Instance.bookList);
                        File.WriteAllText(_pathBookData, _strBookData);
                        // The version is stored only after the file write returns, so a failed
                        // write leaves the old version and the next launch downloads again.
                        PlayerPrefs.SetInt("ResourceVersion_BookList", _bookVersionServer);
                    }
                    // The lambda captures the iterator's local variable, so this assignment is
                    // seen by the wait loop below.
                    _bookVersionClient = _bookVersionServer;
               },

               (req, res) =>
               {
                   _bookVersionClient = _bookVersionServer;
               });
            }
            else
            {
                // 저장된 책 정보 불러오기
                string strBookData = File.ReadAllText(_pathBookData);
                // Replaces the list object with the deserialized one instead of filling the
                // cleared list.
                AppManager.Instance.bookList = LitJson.JsonMapper.ToObject<List<BookItemDao>>(strBookData);
            }

            // Yields until end of frame while the request is pending; on the cached path the
            // versions already match, so no frame is spent.
            while (_bookVersionClient != _bookVersionServer)
            {
                yield return new WaitForEndOfFrame();
            }

            // Same cache-or-download pattern as the books, for the topic list.
            if (!File.Exists(_pathTopicData) || _topicVersionClient != _topicVersionServer)
            {
                var acg = new RequestDao();
                acg.version = _topicVersionServer;
                Singleton<RequestManager>.Instance.doPost(responseDao.resource.topic.path, acg, (res, resourceResponse) =>
                {
                    ResultDao result = resourceResponse.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                    Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);
                    if (ResultDao.IsSucess(result))
                    {
                        foreach (TopicDao _topicInfo in resourceResponse.topicResource)
                        {
                            TopicDao _topicInfoSimple = new TopicDao().CopyTopicDao(_topicInfo);
                            AppManager.Instance.topicList.Add(_topicInfoSimple);
                        }

                        // Topic update 
                        AppManager.Instance.topicList =
                                AppManager.Instance.topicList.OrderBy(topic => topic.name).ToList();

                        string _strTopicData = LitJson.JsonMapper.ToJson(AppManager.Instance.topicList);
                        File.WriteAllText(_pathTopicData, _strTopicData);
                        PlayerPrefs.SetInt("ResourceVersion_TopicList", _topicVersionServer);
                    }
                    _topicVersionClient = _topicVersionServer;
                },

               (req, res) =>
               {
                   _topicVersionClient = _topicVersionServer;
               });
            }
            else
            {
                string strTopicData = File.ReadAllText(_pathTopicData);
                AppManager.Instance.topicList = LitJson.JsonMapper.ToObject<List<TopicDao>>(strTopicData);
                // Topic update 
                AppManager.Instance.topicList =
                        AppManager.Instance.topicList.OrderBy(topic => topic.name).ToList();
            }

            while (_topicVersionClient != _topicVersionServer)
            {
                yield return new WaitForEndOfFrame();
            }



            // Same pattern for the series list, with no sorting.
            if (!File.Exists(_pathSeriesData) || _seriesVersionClient != _seriesVersionServer)
            {
                var acg = new RequestDao();
                acg.version = _seriesVersionServer;
                Singleton<RequestManager>.Instance.doPost(responseDao.resource.series.path, acg, (res, resourceResponse) =>
                {
                    ResultDao result = resourceResponse.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                    Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);
                    if (ResultDao.IsSucess(result))
                    {
                        foreach (SeriesDao _series in resourceResponse.seriesResource)
                        {
                            SeriesDao _seriesSimple = new SeriesDao().CopySeriesDao(_series);
                            AppManager.Instance.seriesList.Add(_seriesSimple);
                        }

                        string _strSeriesData = LitJson.JsonMapper.ToJson(AppManager.Instance.seriesList);
                        File.WriteAllText(_pathSeriesData, _strSeriesData);
                        PlayerPrefs.SetInt("ResourceVersion_SeriesList", _seriesVersionServer);
                    }
                    _seriesVersionClient = _seriesVersionServer;
                },

               (req, res) =>
               {
                   _seriesVersionClient = _seriesVersionServer;
               });
            }
            else
            {
                string _strSeriesData = File.ReadAllText(_pathSeriesData);
                AppManager.Instance.seriesList = LitJson.JsonMapper.ToObject<List<SeriesDao>>(_strSeriesData);
            }

            while (_seriesVersionClient != _seriesVersionServer)
            {
                yield return new WaitForEndOfFrame();
            }

            // Same pattern for the course list.
            if (!File.Exists(_pathCourseData) || _courseVersionClient != _courseVersionServer)
            {
                var acg = new RequestDao();
                acg.version = _courseVersionServer;
                Singleton<RequestManager>.Instance.doPost(responseDao.resource.course.path, acg, (res, resourceResponse) =>
                {
                    ResultDao result = resourceResponse.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                    Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);
                    if (ResultDao.IsSucess(result))
                    {
                        foreach (CourseDao _course in resourceResponse.courseResource)
                        {
                            // The downloaded course copy is cached without further processing.
                            CourseDao _myBook = new CourseDao().CopyCourseDao(_course);
                            AppManager.Instance.courseList.Add(_myBook);
                        }

                        string _strSeriesData = LitJson.JsonMapper.ToJson(AppManager.Instance.courseList);
                        File.WriteAllText(_pathCourseData, _strSeriesData);
                        PlayerPrefs.SetInt("ResourceVersion_CourseList", _courseVersionServer);
                    }
                    _courseVersionClient = _courseVersionServer;
                },

              (req, res) =>
              {
                  _courseVersionClient = _courseVersionServer;
              });
            }
            else
            {
                string _strSeriesData = File.ReadAllText(_pathCourseData);
                AppManager.Instance.courseList = LitJson.JsonMapper.ToObject<List<CourseDao>>(_strSeriesData);
            }

            while (_courseVersionClient != _courseVersionServer)
            {
                yield return new WaitForEndOfFrame();
            }

            // Each topic gets a new book list holding every book whose topicName equals the
            // topic's name, so earlier links are dropped. With 20 topics and 500 books that is
            // 10,000 comparisons.
            foreach (TopicDao _topic in AppManager.Instance.topicList)
            {
                string _topicName = _topic.name;
                _topic.bookList = new List<BookItemDao>();

                foreach (BookItemDao _book in AppManager.Instance.bookList)
                {
                    if (_book.topicName.Equals(_topicName))
                    {
                        _topic.bookList.Add(_book);
                    }
                }
            }

            // Yields a frame between linking passes so the work is spread over several frames.
            yield return new WaitForEndOfFrame();

            // Links books to the top-level series by seriesName in the same way as topics.
            foreach (SeriesDao _series in AppManager.Instance.seriesList)
            {
                string _seriesName = _series.name;
                _series.bookList = new List<BookItemDao>();

                foreach (BookItemDao _book in AppManager.Instance.bookList)
                {
                    if (_book.seriesName.Equals(_seriesName))
                    {
                        _series.bookList.Add(_book);
                    }
                }
            }

            yield return new WaitForEndOfFrame();

            foreach (CourseDao _course in AppManager.Instance.courseList)
            {
                string _courseName = _course.name;

                // Walks each course's own nested seriesList, not AppManager.seriesList. A book is
                // added only when both its course name and series name match, so a series name
                // used by two courses gets separate book lists.
                foreach (SeriesDao _series in _course.seriesList)
                {
                    string _seriesName = _series.name;
                    _series.bookList = new List<BookItemDao>();

                    foreach (BookItemDao _book in AppManager.Instance.bookList)
                    {
                        if (_book.courseName.Equals(_courseName) && _book.seriesName.Equals(_seriesName))
                        {
                            _series.bookList.Add(_book);
                        }
                    }
                }
            }

            yield return new WaitForEndOfFrame();

            // Set only after all four lists are filled and linked, which releases CoLoading to
            // open Login.
            AppManager.Instance.bIsLoadingComplete = true;
        }




        #endregion
    }
}
