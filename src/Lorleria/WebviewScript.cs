/*
 * Each time the object is enabled, logs and opens the AppManager's webview URL in the device
 * browser.
 */
using UnityEngine;

namespace Lorleria
{
    // 앱 내 웹뷰 대신 브라우저로 링크를 연다
    public class WebviewScript : MonoBehaviour
    {
        private void OnEnable()
        {
            CreateWebview();
        }

        public void CreateWebview()
        {
            Debug.Log($"Webview {AppManager.Instance.webviewTitle} : {AppManager.Instance.webviewUrl}");
            Application.OpenURL(AppManager.Instance.webviewUrl);
        }
    }
}
