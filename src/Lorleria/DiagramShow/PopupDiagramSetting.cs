/*
 * A settings popup with language and audio-type buttons, and OK, Cancel and Close buttons.
 * RequestLanguage labels the language buttons from AppManager's cached language list. If that list
 * isn't loaded yet, it first posts the login access key to the language endpoint, caches the reply
 * and marks it loaded. CancelAction closes the popup and sets time scale back to 1.
 */
using Lorleria.Farm.zentaro;
using LorleriaText.RoadBook;
using LorleriaText;
using QuokkaIndieStudio.DrawingUITexture;
using UnityEngine.Networking;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using Rect = UnityEngine.Rect;
using Image = UnityEngine.UI.Image;
using System.Linq;
using Random = UnityEngine.Random;
using Spine.Unity;
using Lorleria.Http;
using Newtonsoft.Json;

namespace Lorleria.DiagramShow
{
    using System;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    public class PopupDiagramSetting : MonoBehaviour
    {
        public TextMeshProUGUI txtTitle;


        public List<GameObject> languageBtns = new List<GameObject>();
        public List<GameObject> audioTypeBtns = new List<GameObject>();

        public Button btnOK, btnCancel, btnClose;

        /// <summary>
        /// Button i is shown and labelled from list entry i only while i is below the list count;
        /// extra buttons are hidden. The label is the TextMeshPro on child 1.
        /// </summary>
        public void RequestLanguage(Action _onComplete = null)
        {
            if (AppManager.Instance.bInitLanguage)
            {                
                for (var i = 0; i < languageBtns.Count; i++)
                {
                    if (i < AppManager.Instance.languageList.Count)
                    {                        
                        languageBtns[i].SetActive(true);
                        languageBtns[i].transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = AppManager.Instance.languageList[i].name;
                    }
                    else
                    {
                        languageBtns[i].SetActive(false);
                    }
                }
                _onComplete?.Invoke();
                return;
            }
            
            // Used only on the first call; later calls take the cached branch above.
            var requestDao = new RequestDao();
            requestDao.accessKey = Singleton<Lorleria.Http.RequestManager>.Instance.responseLoginDao.account.accessKey;
            Debug.Log($"<color=green>RequestMyVocabulary requestDao</color> : " + requestDao.ToString());
            Singleton<Lorleria.Http.RequestManager>.Instance.doPost(Constants.urlLanguage, requestDao,
                (res, responseDao) =>
                {
                    Singleton<Lorleria.Http.RequestManager>.Instance.responseDao = responseDao;
                    ResultDao resultDao = responseDao.result;
                    Debug.Log($"<color=green>result resultMsg </color> : " + resultDao.message);
                    Debug.Log($"<color=green>result resultCode</color> : " + resultDao.resultCode);
                    // Only a successful result caches the list and calls _onComplete. On a
                    // non-success result or a failed request, neither happens, and the flag stays
                    // false so the next call posts again.
                    if (ResultDao.IsSucess(resultDao))
                    {
                        Debug.Log($"<color=green>result IsSucess </color> : " + resultDao.message);                        
                        AppManager.Instance.bInitLanguage = true;
                        AppManager.Instance.languageList = responseDao.languageList;
                        for (var i = 0; i < languageBtns.Count; i++)
                        {
                            if(i < AppManager.Instance.languageList.Count)
                            {                                
                                languageBtns[i].SetActive(true);
                                languageBtns[i].transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = AppManager.Instance.languageList[i].name;
                            }
                            else
                            {
                                languageBtns[i].SetActive(false);
                            }                            
                        }

                        _onComplete?.Invoke();
                    }
                }
                ,
                (req, res) =>
                {
                }
                );
        }

        public void CancelAction()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
            gameObject.SetActive(false);
            // Time scale goes back to 1 and sound resumes when the popup closes by this path.
            Time.timeScale = 1;
            AppManager.Instance.ResumeSound();
        }
    }
}
