/*
 * Fetches an archive over HTTP and hands its bytes to lzip.decompress_File to unpack into a
 * per-book folder, reporting progress and the outcome to an IFileDownloaderListener. Download
 * (GET) and doPostDownload (POST with a JSON body) each create a throwaway GameObject with this
 * component and call startDownload, which stores the target and starts the RequestDownload
 * coroutine. The coroutine reports progress each frame, then unpacks the response and calls
 * OnDownloadComplete or OnError, and finally disposes the request and destroys its own GameObject.
 * The flags and webReq are static and shared by every instance, so only one request at a time can
 * be tracked and cancelled through Cancel.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

namespace Lorleria.Http
{
    public class FileDownloader : MonoBehaviour
    {
        /// <summary>
        /// Static state: set by startDownload and cleared when the request finishes or fails, or by
        /// Cancel.
        /// </summary>
        public static bool bIsDownload = false;
        /// <summary>
        /// Set by Cancel and polled by the running coroutine after each frame, which then reports
        /// the cancellation and stops.
        /// </summary>
        public static bool bIsDownloadCancel = false;
        public string dataKey;
        public string url;
        private IFileDownloaderListener downloadListener;
        public string savePath;
        /// <summary>
        /// The request in flight is static so the static Cancel can abort it.
        /// </summary>
        public static UnityWebRequest webReq;
        
        public static FileDownloader Download(string downloadUrl, string savePath,
            IFileDownloaderListener downloadListener)
        {
            FileDownloader fileDownloader = new GameObject("FileDownloader").AddComponent<FileDownloader>();
            fileDownloader.startDownload(downloadUrl, savePath, downloadListener, null);
            return fileDownloader;
        }

        public static FileDownloader doPostDownload(string downloadUrl, JsonDao downloadDao, string savePath,
            IFileDownloaderListener downloadListener)
        {
            FileDownloader fileDownloader = new GameObject("FileDownloader").AddComponent<FileDownloader>();
            fileDownloader.startDownload(downloadUrl, savePath, downloadListener, downloadDao);
            return fileDownloader;
        }

        /// <summary>
        /// The listener is not told here; the coroutine sees the flag on its next frame and calls
        /// DownloadCancel.
        /// </summary>
        public static void Cancel()
        {
            Debug.Log("download cancel : ");
            if (webReq != null)
            {
                webReq.Abort();
            }
            bIsDownload = false;
            bIsDownloadCancel = true;
        }

        public void startDownload(string downloadUrl, string tempSavePath, IFileDownloaderListener tempDownloadListener, JsonDao downloadDao = null)
        {
            Debug.Log("file download url : " + downloadUrl);
            Debug.Log("save path : " + tempSavePath);
            bIsDownload = true;
            bIsDownloadCancel = false;
            
            // The key read here names the subfolder the archive is unpacked into, so it must be
            // set before the download starts.
            dataKey = AppManager.Instance.keyBookData;
            Debug.Log("dataKey : " + dataKey);
            
            savePath = tempSavePath;
            // Only savePath itself is created; savePath + dataKey is passed to the extractor as
            // the output folder.
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
                Debug.Log("CreateDirectory " + savePath);
            }

            url = downloadUrl;
            downloadListener = tempDownloadListener;
            StartCoroutine(RequestDownload(downloadDao));
        }

        /// <summary>
        /// Single-element buffers the extractor writes its counters into; they are only logged
        /// afterwards. The local float progress below shadows the first one, hence this.progress.
        /// </summary>
        private int[] progress = new int[1];
        private ulong[] progress2 = new ulong[1];

        private IEnumerator RequestDownload(JsonDao downloadDao = null)
        {
            float progress = 0.0f;
            
            Debug.Log("UnityWebRequest data " + url);
            
            if (downloadDao != null)
            {
                // With a DAO, its Serialize output is sent as a UTF-8 JSON POST body, and the
                // reply is buffered in memory for unpacking.
                webReq = new UnityWebRequest(url, "POST");

                var jsonText = downloadDao.Serialize();
                byte[] byteInput = Encoding.UTF8.GetBytes(jsonText);

                webReq.uploadHandler = new UploadHandlerRaw(byteInput);
                webReq.downloadHandler = new DownloadHandlerBuffer();
                webReq.SetRequestHeader("Content-Type", "application/json");
            }
            else
            {
                webReq = UnityWebRequest.Get(url);
                webReq.SetRequestHeader("Content-Type", "application/json");
            }

            if (webReq == null)
            {
                Debug.Log("webReq == null ");
            }
            else
            {
                Debug.Log("webReq != null ");
            }

            AsyncOperation request = webReq.SendWebRequest();

            // The cancel flag is checked after each yield, before isDone is tested again, so a
            // Cancel made during a frame is seen on the next one. downloadProgress runs from 0 to
            // 1.
            while (!request.isDone)
            {
                yield return null;
                if (bIsDownloadCancel)
                {
                    DownloadCancel(url);
                    // yield break leaves the coroutine here, skipping the disposal and Destroy at
                    // the end.
                    yield break;
                }

                if (downloadListener != null)
                {
                    if (webReq != null)
                    {
                        Debug.Log("downloadProgress " + webReq.downloadProgress.ToString());
                        progress = webReq.downloadProgress;
                        downloadListener.OnProgressUpdate(progress);
                    }
                }
            }

            if (webReq == null)
            {
                Debug.Log("webReq == null ");
            }
            else
            {
                Debug.Log("webReq != null ");
            }

            if (webReq.isHttpError || webReq.isNetworkError)
            {
                if (webReq.error != null)
                {
                    Debug.Log(webReq.error);
                }
                DownloadFail(url);
            }
            else
            {
                // savePath is joined without a separator, so it needs a trailing slash:
                // "/data/books/" with key "b12" gives "/data/books/b12/".
                string localPath = savePath + dataKey + "/";
                int result = lzip.decompress_File(null, localPath, this.progress, webReq.downloadHandler.data, progress2);
                
                Debug.Log("outpath: " + localPath);
                Debug.Log("decompress: " + result);
                Debug.Log("progress: " + this.progress[0]);
                Debug.Log("progress2: " + progress2[0]);

                // A return value of 1 is treated as success; any other value goes to DownloadFail.
                if (result != 1)
                {
                    DownloadFail(url);
                }
                else
                {
                    Debug.Log("download done");
                    downloadListener.OnDownloadComplete(localPath);
                }
            }
            
            // The request is released and the static cleared before the last yield; bIsDownload is
            // reset and the GameObject destroyed one frame later.
            if (webReq != null)
            {
                webReq.Dispose();
                webReq = null;
            }
            yield return null;


            bIsDownload = false;
            Destroy(gameObject);
        }

        public void DownloadCancel(string Uri)
        {
            string msg = Extention.Local("alert_cancel_downloadcontents");
            downloadListener.OnError(msg, Uri);
            Debug.Log(msg);
        }

        /// <summary>
        /// Unlike DownloadCancel, this also clears bIsDownload; both pass a localized message and
        /// the URL to OnError.
        /// </summary>
        public void DownloadFail(string Uri)
        {
            bIsDownload = false;
            string msg = Extention.Local("alert_failed_downloadcontents");
            downloadListener.OnError(msg, Uri);
            Debug.Log(msg);
        }
    }
}
