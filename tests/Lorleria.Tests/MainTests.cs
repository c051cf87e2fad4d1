/*
 * Drives the main dashboard as a user would and checks the results both on screen and in the fake
 * server's per-user state. Each test logs in first, and most then open a book detail through the
 * fixture. Every Do command is expected to return an empty string, and WaitFor polls until the
 * asynchronous UI update has landed. The download tests also check what is left on disk and in
 * PlayerPrefs after a successful, cancelled or failed download.
 */
using System.IO;
using System.Linq;
using UnityEngine;

namespace Lorleria.Tests
{
    // Main dashboard, book detail popup, like, download, hand-over to the viewer / quiz.
    public class MainTests : AppFixture
    {
        /// <summary>
        /// Matches a substring of the whole screen dump, so an entry can be just a prefix of the
        /// shown text, such as "~20".
        /// </summary>
        bool Shows(string text) => Screen().Contains(text);
        /// <summary>
        /// Reads the like and status values from the server's record of kid2, not from the UI, so
        /// tests can check what was actually saved.
        /// </summary>
        Server.BookState Kid2Book(int idx) => Server.Users.First(u => u.id == "kid2").State.Book(idx);

        [Fact]
        public void DashboardShowsUsersOwnFigures()
        {
            // Set before login so the dashboard loaded afterwards carries 42; waiting for that
            // text also confirms the dashboard data has arrived before the snapshot is taken.
            Server.Users.First(u => u.id == "kid2").State.star = 42;
            LoginAs("kid2", "pass5678");
            Assert.True(WaitFor(() => Shows("frameFriendInfo/textCntStar  \"42\"")), Screen());
            var s = Screen();
            // Several entries leave off the closing quote ("~20", "Explore more") because only the
            // start of those texts is fixed.
            foreach (var t in new[] { "frameUserInfo/textName  \"Leo Park\"", "frameBookInfo/textCntRead  \"1\"", "frameBookInfo/textTotalCntRead  \"3\"",
                "frameMission/textTotalCnt  \"/1\"", "frameMembership/textPeriod  \"~20", "frameBook/itemDetail/textBookName  \"Seeds Grow Up\"",
                "frameExploreMore/textTitle  \"Explore more", "textTopicName  \"Weather\"", "Drawer/textName  \"Leo Park\"" })
                Assert.Contains(t, s);
        }

        [Fact]
        public void DetailShowsBookAndRelatedBookOpensItsDetail()
        {
            LoginAs("kid2", "pass5678");
            // Waits until the dashboard's book item exists before tapping its image.
            Assert.True(WaitFor(() => Shows("frameBook/itemDetail/textBookName")));
            Assert.Equal("", Do("tap frameBook/itemDetail/imageLoader"));
            Assert.True(WaitFor(() => Shows("bookDetail/textBookName  \"Seeds Grow Up\"")), Screen());
            var s = Screen();
            foreach (var t in new[] { "bookDetail/textAuth  \"Ben Oak\"", "bookDetail/textReadRate  \"66%\"", "bookDetail/objBtnContinue  [button]",
                "bookDetail/textSeries  \"Tiny Explorers\"", "frameSeries/textTotalCnt  \"Total 3\"", "frameTopic/textName  \"Plants\"" })
                Assert.Contains(t, s);
            // Tapping an item in the series strip reloads the same detail view with that book,
            // which has not been downloaded, so it offers Download.
            Assert.Equal("", Do("tap frameSeries/scrollRectCtrl/itemContainer/prefabItem(Clone)#2"));
            Assert.True(WaitFor(() => Shows("bookDetail/textBookName  \"Rain and Sun\"")), Screen());
            Assert.Contains("bookDetail/objBtnDownload  [button]", Screen());
        }

        [Fact]
        public void LikeFinishedBookIsKeptUnfinishedShowsTooltip()
        {
            LoginAs("kid2", "pass5678");
            OpenBookDetail(2);
            // Book 2 is not finished, so liking it only shows a tooltip and the server's like
            // stays 0.
            Assert.Equal("", Do("tap bookDetail/objLayoutLikeRead"));
            Assert.Contains("BookDetailScript/objTooltipLike", Screen());
            Assert.Equal(0, Kid2Book(2).like);

            OpenBookDetail(1);
            Assert.Equal("", Do("tap bookDetail/objLayoutLikeRead"));
            // Book 1 starts out liked, so the first tap removes the like and the second tap adds
            // it back.
            Assert.True(WaitFor(() => Shows("Toast  \"Removed from My Favorite\"")), Screen());
            Assert.Contains("bookDetail/textLikeCnt  \"0\"", Screen());
            Assert.Equal(0, Kid2Book(1).like);
            Assert.Equal("", Do("tap bookDetail/objLayoutLikeRead"));
            Assert.True(WaitFor(() => Shows("Toast  \"Added to My Favorite\"")), Screen());
            Assert.Contains("bookDetail/objLike", Screen());
            Assert.Equal(1, Kid2Book(1).like);
        }

        [Fact]
        public void DownloadFromDetailUnpacksBookAndShowsRead()
        {
            LoginAs("kid2", "pass5678");
            DownloadBook(3);
            // Downloaded books are unpacked into a folder under the resource path named by the
            // book's ISBN.
            var dir = Constants.ResourcePath + "9791100000035/";
            Assert.True(File.Exists(dir + "p004.mp3") && File.Exists(dir + "p004.img") && File.Exists(dir + "cover.png"));
            var s = Screen();
            Assert.Contains("bookDetail/objBtnRead  [button]", s);
            Assert.DoesNotContain("objBtnDownload", s);
        }

        [Fact]
        public void CancelledOrFailedDownloadShowsPopupAndKeepsNothing()
        {
            LoginAs("kid2", "pass5678");
            OpenBookDetail(3);
            Assert.Equal("", Do("tap bookDetail/objBtnDownload"));
            Assert.Equal("", Do("tap DownloadScript/objBtnDownloadStart"));
            // Waits for the FileDownloader root object so that the cancel is sent while a download
            // is actually running.
            Assert.True(WaitFor(() => Engine.Roots.Any(g => g.name == "FileDownloader")), Screen());
            Assert.Equal("", Do("call DownloadScript.ClickDownloadCancel"));
            Assert.True(WaitFor(() => Shows("Popup/Text  \"The download was cancelled.\"")), Screen());
            Assert.Equal("", Do("tap Popup/BtnOne"));
            Assert.False(AppManager.Instance.objPopupDownloading.activeSelf);
            // The ISBN key in PlayerPrefs stays empty, so no download record is kept.
            Assert.Equal("", PlayerPrefs.GetString("9791100000035"));

            // With the server stopped, the second attempt fails, and no partial folder may remain.
            Server.Stop();
            Assert.Equal("", Do("tap bookDetail/objBtnDownload"));
            Assert.Equal("", Do("tap DownloadScript/objBtnDownloadStart"));
            Assert.True(WaitFor(() => Shows("Popup/Text  \"The download failed. Please try again.\"")), Screen());
            Assert.False(Directory.Exists(Constants.ResourcePath + "9791100000035"));
        }
    }
}
