/*
 * Defines callbacks for a file download: progress, the saved path on completion, or an error with
 * its URL.
 */
namespace Lorleria.Http
{
    public interface IFileDownloaderListener
    {
        void OnProgressUpdate(float progress);
        void OnDownloadComplete(string fileSavedPath);
        void OnError(string msg, string requestUrl);
    }
}
