/*
 * Lets the user pick interest topics from a grid and submit them, and shows a quit button on
 * desktop builds. OnEnable rebinds the Next button and starts CoLoadingTopics. That coroutine
 * waits until frameTopics has its first TopicItems, grows the grid to fit AppManager's topic list,
 * and fills each item in order while clearing its selection. Each item's click flips its own
 * bIsSelect, and Next reads those flags. A submit needs at least three selected topics, and a
 * successful post moves the app to the main screen.
 */
using Lorleria;
using Lorleria.Http;
using Lorleria.Main;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

//토픽 설정 화면
public class SelectTopicScript : MonoBehaviour
{
    [SerializeField] private FrameOtherBooks frameTopics;
    [SerializeField] private Button btnNext;
    [SerializeField] private GameObject objBtnQuit;

    void Start()
    {
        // The quit button is visible only in Windows and macOS players and editors; on other
        // platforms it stays hidden but still gets its listener below.
        objBtnQuit.SetActive(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor);

        objBtnQuit.GetComponent<Button>().onClick.AddListener(() =>
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            // AppQuit runs only for the second button; every other result just closes the popup.
            PopupManager.Instance.ShowPopup(this, ePopupType.AppQuitCancel, null, (object sender, ePopupTypeResult result) =>
            {
                switch (result)
                {
                    case ePopupTypeResult.ButtonTwoClick:
                        AppManager.Instance.AppQuit();
                        break;

                    default:
                        break;
                }
            });
        });
    }

    private void OnEnable()
    {
        // OnEnable runs on every re-enable, so the old listener is removed first; otherwise each
        // visit would stack another handler and post once per stacked copy.
        btnNext.onClick.RemoveAllListeners();
        btnNext.onClick.AddListener(() =>
        {
            AppManager.Instance.PlaySound("sound_common_button_default_in");

            int selectedCnt = 0;
            // Counts selected items across every TopicItem in the frame, not only those bound to a
            // topic in the loading coroutine.
            foreach (var topic in frameTopics.topics) if (topic.bIsSelect) selectedCnt++;

            // Three is the minimum; with two selected the info popup is shown and nothing is sent.
            if (selectedCnt >= 3)
            {
                RequestDao reqData = new RequestDao();
                reqData.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;

                // Every topic in the frame is sent, selected or not, with check 1 for selected and
                // 0 otherwise, so the server gets the full list with flags rather than just the
                // picks.
                reqData.interestList = new InterestDao[frameTopics.topics.Count];
                for (int iii = 0; iii < frameTopics.topics.Count; iii++)
                {
                    reqData.interestList[iii] = new InterestDao();
                    reqData.interestList[iii].name = frameTopics.topics[iii].daoTopicData.name;
                    reqData.interestList[iii].code = frameTopics.topics[iii].daoTopicData.code;
                    reqData.interestList[iii].check = frameTopics.topics[iii].bIsSelect ? 1 : 0;
                }

                Singleton<RequestManager>.Instance.doPost(Constants.urlInterestSet, reqData, (res, responseDao) =>
                {
                    // Only a successful result leaves the screen; a failed result keeps the user
                    // here with the selections intact.
                    if (ResultDao.IsSucess(responseDao.result)) AppManager.Instance.GoToScreen(eScreenType.Main);
                });
            }
            else
            {
                PopupManager.Instance.ShowPopup(null, ePopupType.ResponseResultActionStay, LocalizeData.GetString("text_select_info"), (object sender, ePopupTypeResult result) => { });
            }
        });

        StartCoroutine(CoLoadingTopics());
    }

    /// <summary>
    /// Polls once per frame until frameTopics.topics has at least one TopicItem; nothing in this
    /// coroutine adds one, so it keeps waiting while the list stays empty.
    /// </summary>
    IEnumerator CoLoadingTopics()
    {
        while (frameTopics.topics.Count == 0) yield return null;

        int totTopicCount = AppManager.Instance.topicList.Count;
        // Each instantiated prefab adds one TopicItem per child, so one prefab can add several
        // items; with 3 children in the content and 8 topics, 5 prefabs are created.
        if (frameTopics.tfContent.childCount < totTopicCount)
        {
            int cnt = totTopicCount - frameTopics.tfContent.childCount;
            for (int iii = 0; iii < cnt; iii++)
            {
                GameObject goItem = Instantiate(frameTopics.prefabTopicItem, frameTopics.tfContent, false);
                for (int zzz = 0; zzz < goItem.transform.childCount; zzz++)
                    frameTopics.topics.Add(goItem.transform.GetChild(zzz).GetComponent<TopicItem>());
            }
        }

        int topicIdx = 0;
        foreach (var topic in AppManager.Instance.topicList)
        {
            // Topics are bound by position, so topics must hold at least as many items as
            // AppManager's topic list, or this indexing throws.
            TopicItem _item = frameTopics.topics[topicIdx];
            _item.bIsSelect = false;
            _item.SetTopicName(topic.name);
            _item.daoTopicData.CopyTopicDao(topic);
            _item.SetToggleOnOff(false);

            // Listeners are replaced because the same items are rebound on each enable; _item is
            // captured per iteration, so each button toggles only its own item.
            _item.GetComponent<Button>().onClick.RemoveAllListeners();
            _item.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_studycommon_sfx_tab");
                _item.bIsSelect = !_item.bIsSelect;
                _item.SetToggleOnOff(_item.bIsSelect);
            });

            topicIdx++;
        }
    }
}
