/*
 * After the scene starts, waits 0.3 seconds, marks loading complete on the shared AppManager, then
 * reopens the current screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lorleria
{
    public class ContentSceneScript : MonoBehaviour
    {

        IEnumerator Start()
        {
            yield return new WaitForSeconds(0.3f);
            AppManager.Instance.bIsLoadingComplete = true;

            // Only the ebook viewer and quiz diagram screens are reopened; any other current
            // screen gets no GoToScreen call.
            if (AppManager.Instance.curScreen == eScreenType.EbookViewer)
            {
                AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
            }
            else if (AppManager.Instance.curScreen == eScreenType.BookQuizDiagram)
            {
                AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
            }
        }

    }
}
