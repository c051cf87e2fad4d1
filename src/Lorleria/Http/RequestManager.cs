/*
 * Sends HTTP requests through BestHTTP and turns every completed exchange into either a parsed
 * ResponseDao for the caller or an on-screen reaction shown through PopupManager. Callers go
 * through doPost or request, which serializes the optional JsonDao body, sets timeouts and sends
 * immediately. The completion lambda then branches on the request state, the HTTP status and the
 * server result's action string. callbackRes runs only once a non-empty 200 body has been parsed,
 * and for a failed result only after the popup returns. Every 200 body is read into the single
 * ResponseDao envelope, which has one field per payload kind.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using JetBrains.Annotations;
using UnityEngine;
using Newtonsoft.Json;
using Lorleria.Http;
using LORLERIA.Common;

namespace Lorleria.Http
{
    /// <summary>
    /// Shared through Singleton's Instance. The popups below use its game object as their owner.
    /// </summary>
    public class RequestManager : Singleton<RequestManager>
    {
        public ResponseDao responseLoginDao;


        public ResponseDao responseDao;

        public Avatar avatar;

        public int courseIdx;

        /// <summary>
        /// Overwritten with the body text of every finished, non-null response, before the status
        /// is checked. It therefore holds the most recent body, including bodies of non-200
        /// replies.
        /// </summary>
        public String dataText;
        /// <summary>
        /// Receives the raw response and the deserialized envelope. It is reached only for a 200
        /// reply with a non-empty body.
        /// </summary>
        public delegate void CallbackResponse(HTTPResponse res, ResponseDao responseDao);

        /// <summary>
        /// Receives the request and its response, which may be null when the request did not finish
        /// or got no response.
        /// </summary>
        public delegate void CallbackErrorResponse(HTTPRequest req,HTTPResponse res);

        /// <summary>
        /// Shorthand for request with HTTPMethods.Post. It returns the request that has already
        /// been sent.
        /// </summary>
        public HTTPRequest doPost(string url, JsonDao requestObject, CallbackResponse callbackRes = null, CallbackErrorResponse callbackErrRes = null)
        {
            return request(url, HTTPMethods.Post, requestObject, callbackRes, callbackErrRes);
        }
        
        

        /// <summary>
        /// Builds the request with its completion handler, attaches a JSON body when requestObject
        /// is given, applies the connect and total timeouts, and sends it. The request is returned
        /// already in flight. Both callbacks are optional; when both are null, only logging and
        /// popups react to the outcome.
        /// </summary>
        public HTTPRequest request(string url, HTTPMethods method, JsonDao requestObject, CallbackResponse callbackRes = null, CallbackErrorResponse callbackErrRes = null)
        {

            // Runs when BestHTTP completes the request. Results are delivered only through this
            // lambda and the two callbacks.
            HTTPRequest request = new HTTPRequest(new Uri(url), method, (req, res) =>
            {
                Debug.Log("<color=orange>response status  : </color>" + req.State.ToString());


                // Each failure state shows an exit popup whose first button quits the app. Only
                // Finished goes on to parse the body.
                switch (req.State)
                {
                    case HTTPRequestStates.Finished:

                        // A Finished request can still carry a null response. That case is handled
                        // by the else branch further down.
                        if (res != null)
                        {
                            Debug.Log("<color=green>response :</color> - " + url + " " + 
                                      res.StatusCode.ToString() + "\n" +
                                        res.DataAsText);

                            dataText = res.DataAsText;

                            // Only status 200 is parsed. Any other code, 201 or 404 for example,
                            // takes the error-popup branch.
                            if (res.StatusCode == 200)
                            {
                                // A 200 reply with an empty body is only logged. Neither callback
                                // runs, because the error check at the end also passes for status
                                // 200.
                                if (res.DataAsText.Length > 0)
                                {
                                    // A new envelope per reply. This local is separate from the
                                    // responseDao field of the class.
                                    ResponseDao responseDao = new ResponseDao();
                                    responseDao.DeSerialize(res.DataAsText);

                                    
                                    

                                        // IsSucess accepts "00" in either code or resultCode. Any
                                        // other value goes through the action handling, where the
                                        // popup decides what happens before the caller is called
                                        // back.
                                        if (!ResultDao.IsSucess(responseDao.result))
                                        {
                                            // STAY shows the server message and calls back after
                                            // the popup closes, whichever button was pressed.
                                            if (responseDao.result.action == "STAY")
                                            {
                                                PopupManager.Instance.ShowPopup(null, ePopupType.ResponseResultActionStay, responseDao.result.message, delegate (System.Object sender, ePopupTypeResult result)
                                                {
                                                  


                                                    if (null != callbackRes)
                                                    {
                                                        callbackRes(res, responseDao);
                                                    }
                                                });
                                            }
                                            else if (responseDao.result.action == "EXIT")
                                            {
                                                // EXIT quits the app only when the first button is
                                                // chosen, but callbackRes is still invoked after any
                                                // choice.
                                                PopupManager.Instance.ShowPopup(Instance.gameObject, ePopupType.ResponseResultActionExit, responseDao.result.message, delegate (System.Object sender, ePopupTypeResult result)
                                                {
                                                    if (result == ePopupTypeResult.ButtonOneClick)
                                                    {
                                                        Debug.Log("<color=red>Quit :</color> ");

                                                        AppManager.Instance.AppQuit();

                                                       
                                                    }

                                                    if (null != callbackRes)
                                                    {
                                                        callbackRes(res, responseDao);
                                                    }
                                                });
                                            }
                                            else if (responseDao.result.action == "LINK")
                                            {
                                                // When the server supplies cancel text, a two-button
                                                // popup uses the cancel and ok labels passed at the
                                                // end. Otherwise a one-button popup using only the
                                                // ok label is shown.
                                                if (!string.IsNullOrEmpty(responseDao.result.cancel))
                                                {

                                                    PopupManager.Instance.ShowPopup(Instance.gameObject, ePopupType.MsgPopupTwoBtn, responseDao.result.message, delegate (System.Object sender, ePopupTypeResult result)
                                                    {

                                                        // In the two-button form the link opens on the
                                                        // second button. In the one-button form below it
                                                        // opens on the first.
                                                        if (result == ePopupTypeResult.ButtonTwoClick)
                                                        {
                                                            Application.OpenURL(responseDao.result.link);
                                                        }


                                                        if (null != callbackRes)
                                                        {
                                                            callbackRes(res, responseDao);
                                                        }
                                                    },responseDao.result.cancel, responseDao.result.ok);
                                                }
                                                else
                                                {

                                                    PopupManager.Instance.ShowPopup(Instance.gameObject, ePopupType.MsgPopup, responseDao.result.message, delegate (System.Object sender, ePopupTypeResult result)
                                                    {

                                                        if (result == ePopupTypeResult.ButtonOneClick)
                                                        {
                                                            Application.OpenURL(responseDao.result.link);
                                                        }


                                                        if (null != callbackRes)
                                                        {
                                                            callbackRes(res, responseDao);
                                                        }
                                                    }, responseDao.result.ok);
                                                }
                                            }
                                            else if (responseDao.result.action == "LOGOUT")
                                            {
                                                // LOGOUT reuses the STAY popup type. Its first
                                                // button signs out, hides the menu and returns to
                                                // the login screen.
                                                PopupManager.Instance.ShowPopup(Instance.gameObject, ePopupType.ResponseResultActionStay, responseDao.result.message, delegate (System.Object sender, ePopupTypeResult result)
                                                {
                                                    if (result == ePopupTypeResult.ButtonOneClick)
                                                    {

                                                        // The order matters here: the session is cleared
                                                        // before the login screen is shown. After that,
                                                        // callbackRes still runs with the failed envelope.
                                                        AppManager.Instance.LogOut();
                                                        AppManager.Instance.EnableMenuUI(false);
                                                        AppManager.Instance.GoToScreen(eScreenType.Login);
                                                    }


                                                    if (null != callbackRes)
                                                    {
                                                        callbackRes(res, responseDao);
                                                    }
                                                });
                                            }
                                        }
                                        else
                                        {

                                            // Success path: the caller receives the parsed
                                            // envelope immediately, with no popup. A result action
                                            // string that is none of STAY, EXIT, LINK or LOGOUT
                                            // shows nothing and does not call callbackRes.
                                            if (null != callbackRes)
                                            {
                                                callbackRes(res, responseDao);
                                            }
                                        }

                                }
                                else
                                {
                                    Debug.Log("<color=red>wrong response datatype  :</color>");

                                }
                            
                            }
                            else
                            {
                                Debug.Log("<color=red>response status error  :</color>");

                                // The popup is shown with a null message, so its text comes from
                                // the popup type. Only the first button triggers a reaction.
                                PopupManager.Instance.ShowPopup(Instance.gameObject, ePopupType.ResponseResultActionStay, null, delegate (System.Object sender, ePopupTypeResult result)
                                {
                                    if (result == ePopupTypeResult.ButtonOneClick)
                                    {
                                        // A 500 reply sends the user back to login. On the splash
                                        // screen any other code quits. Everywhere else the app
                                        // returns to the previous screen and hides the spinner.
                                        if (res.StatusCode == 500)
                                        {
                                            AppManager.Instance.LogOut();
                                            AppManager.Instance.EnableMenuUI(false);
                                            AppManager.Instance.GoToScreen(eScreenType.Login);
                                        }
                                        else if (AppManager.Instance.curScreen == eScreenType.Splash)
                                        {

                                            Debug.Log("<color=red>Quit :</color> ");

                                            AppManager.Instance.AppQuit();

                                        }
                                        else
                                        {

                                            AppManager.Instance.GoToPreScreen();
                                            AppManager.Instance.EnableSpinnerUI(false);

                                        }
                                    }
                                });

                            }
                        }
                        else
                        {

                            
                            
                            // Finished with no response object is treated like a connection
                            // failure: an exit popup whose first button quits.
                            Debug.Log("<color=red>response is null :</color>");

                            PopupManager.Instance.ShowPopup(Instance.gameObject, ePopupType.ResponseResultActionExit, null, delegate (System.Object sender, ePopupTypeResult result)
                            {
                                if (result == ePopupTypeResult.ButtonOneClick)
                                {

                                    Debug.Log("<color=red>Quit :</color> ");

                                    AppManager.Instance.AppQuit();

                                    
                                }
                            });
                        }
                        

                        break;

                    // Error, ConnectionTimedOut, TimedOut and Aborted all show the same exit
                    // popup. In each case callbackErrRes is then called by the check after the
                    // switch.
                    case HTTPRequestStates.Error:

   

                        PopupManager.Instance.ShowPopup(Instance.gameObject, ePopupType.ResponseResultActionExit, null, delegate (System.Object sender, ePopupTypeResult result)
                        {
                            if (result == ePopupTypeResult.ButtonOneClick)
                            {

                                Debug.Log("<color=red>Quit :</color> ");

                                AppManager.Instance.AppQuit();
                            }
                        });


                        break;

                    case HTTPRequestStates.ConnectionTimedOut:


                    

                        PopupManager.Instance.ShowPopup(Instance.gameObject, ePopupType.ResponseResultActionExit, null, delegate (System.Object sender, ePopupTypeResult result)
                        {
                            if (result == ePopupTypeResult.ButtonOneClick)
                            {

                                Debug.Log("<color=red>Quit :</color> ");

                                AppManager.Instance.AppQuit();
                            }
                        });
                        break;

                    case HTTPRequestStates.TimedOut:


                      

                        PopupManager.Instance.ShowPopup(Instance.gameObject, ePopupType.ResponseResultActionExit, null, delegate (System.Object sender, ePopupTypeResult result)
                        {
                            if (result == ePopupTypeResult.ButtonOneClick)
                            {

                                Debug.Log("<color=red>Quit :</color> ");

                                AppManager.Instance.AppQuit();
                            }
                        });
                        break;

                    case HTTPRequestStates.Aborted:


                      

                        PopupManager.Instance.ShowPopup(Instance.gameObject, ePopupType.ResponseResultActionExit, null, delegate (System.Object sender, ePopupTypeResult result)
                        {
                            if (result == ePopupTypeResult.ButtonOneClick)
                            {

                                Debug.Log("<color=red>Quit :</color> ");

                                AppManager.Instance.AppQuit();
                            }
                        });
                        break;

                }

                
                // Runs right after the switch, without waiting for any popup. Example: a 404 shows
                // the error popup and calls callbackErrRes at once. A 200 carrying result code
                // "01" never reaches callbackErrRes, because only transport and status failures
                // count here.
                if (null != callbackErrRes && (req.State != HTTPRequestStates.Finished || res == null || res.StatusCode != 200))
                {
                    callbackErrRes(req, res);
                }
            });


            // Without a request object, the request is sent with no body and no Content-Type
            // header.
            if (null != requestObject)
            {
                string json = requestObject.Serialize();
                request.SetHeader("Content-Type", "application/json; charset=UTF-8");
                // The JSON text is encoded as UTF-8 bytes to match the charset declared in the
                // header.
                request.RawData = System.Text.Encoding.UTF8.GetBytes(json);
                Debug.Log("<color=orange>request url</color> : " + url + "\n" + "parameter : " + "\n" + json + "\n");


            }
            else
            {

                Debug.Log("<color=orange>request url Object is Null</color> : " + url);

                
            }
            // Both values are taken from Constants as seconds. The connect limit covers
            // establishing the connection, while Timeout bounds the whole request.
            request.ConnectTimeout = TimeSpan.FromSeconds(Constants.RequestConnectionTimeout);
            request.Timeout = TimeSpan.FromSeconds(Constants.RequestTimeout);
            // Sending happens before the method returns, so the completion handler can run at any
            // time after this call.
            request.Send();

            return request;
        }

    }

    /// <summary>
    /// Single envelope for every reply body. Only the sections a given endpoint sends are filled,
    /// and the rest stay null.
    /// </summary>
    [Serializable]
    public class ResponseDao : JsonDao
    {
        /// <summary>
        /// Checked by ResultDao.IsSucess. The request handler reads result.action from it when the
        /// result is not a success.
        /// </summary>
        public ResultDao result;
        public AppVersionInfoDao appInfo;
        public string signupUrl;
        public string findIdUrl;
        public string findPwUrl;
        public string matchUrl;
        public InitResource resource;
        public AccountDao account;
        public SeasonDao season;
        public ProductDao product;
        public MenuDao menu;
        public CommonUrlDao commonUrl;
        public ReadStatusCntDao readStatusCnt;
        public BooksDao books;
        public SecurityDao security;
        public AuthResultDao auth;
        public string accessKey;
        /// <summary>
        /// JetBrains NotNull is only a static-analysis hint. Deserialization can still leave these
        /// fields null when the server omits them.
        /// </summary>
        [NotNull]
        public MainCalendarDao calendar;
        [NotNull]
        public MatchDao myMatch;
        [NotNull]
        public BookItemDao myRecently;
        [NotNull]
        public ExploreMoreDao exploreMore;
        [NotNull]
        public WeekMoreDao weekMore;
        [NotNull]
        public StemCampDao stemCamp;
        [NotNull]
        public CalendarMissionDao mission;
        [NotNull]
        public List<BookItemDao> interested;
        [NotNull]
        public UserDao user;
        [NotNull]
        public WelcomeGuideDao welcomeGuide;
        [NotNull]
        public List<TopicDao> otherBooks;
        [NotNull]
        public InterestDao[] interestList;
        public CalendarDao myCalendar;
        public CourseDao myCourse;
        public MyDiagramDao myDiagram;
        public CollectionDao myCollection;
        [NotNull]
        public BookItemDao book;
        [NotNull]
        public SeriesDao series;
        [NotNull]
        public TopicDao topic;
        [NotNull]
        public OverlayDao overlay;
        [NotNull]
        public TranslateDao translate;
        [NotNull]
        public VocabularyDao vocabulary;
        [NotNull]
        public List<BookWordDao> myWordList;
        [NotNull]
        public List<BookWordDao> bookWords;
        [NotNull]
        public BookWordDao bookWord;
        [NotNull]
        public List<BookItemDao> myBookList;
        [NotNull]
        public StemReadInfoDao read;
        public DiagramDao diagram;
        public QuizDao quiz;
        public ResultBookHistoryDao myhistory;
        public ResultSeriesHistoryDao serieshistory;
        public List<BookItemDao> bookResource;
        public List<SeriesDao> seriesResource;
        public List<TopicDao> topicResource;
        public List<CourseDao> courseResource;
        public List<LocaleDao> languageList;
                     
    }
}
