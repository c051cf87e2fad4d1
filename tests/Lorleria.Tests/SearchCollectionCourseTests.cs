/*
 * These tests drive the Search, Collection and Course screens through the side menu and check them
 * by matching text in the screen dump with regular expressions. Open logs in and calls a
 * DrawerScript method, then Shows waits until an expected text appears, optionally on a given
 * screen, and returns the dump. Card, Marked and Chip pull a book card's path, a mark under that
 * card, and a topic's book count out of that dump. Some tests change the server user's state
 * before Open, so the screens load the changed data.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Lorleria.Tests
{
    // Search, Collection and Course screens, reached from the side menu as kid2 (Pogo ticket; book 1 done and liked, book 2 begun).
    public class SearchCollectionCourseTests : AppFixture
    {
        static AppManager App => AppManager.Instance;

        // Logs in as kid2 and opens a screen from the side menu; returns its screen once `loaded` shows on it.
        string Open(string drawerClick, eScreenType screen, string loaded)
        {
            // Login has to come before the menu call, because the drawer belongs to the logged-in
            // app.
            LoginAs("kid2", "pass5678");
            Assert.Equal("", Do("call DrawerScript." + drawerClick));
            return Shows(loaded, screen);
        }

        string Shows(string text, eScreenType? screen = null)
        {
            // A null screen accepts any current screen; the text alone decides.
            Assert.True(WaitFor(() => (screen == null || App.curScreen == screen) && Screen().Contains(text)), text + " not shown:\n" + Screen());
            return Screen();
        }

        // The path of the book card titled `title` ("" when not shown) and whether it shows `mark` (objComplete, objLock...).
        static string Card(string screen, string title) =>
            Regex.Match(screen, @"(\S+)/textBookName  """ + Regex.Escape(title) + @"""").Groups[1].Value;
        /// <summary>
        /// The whole line must be the card's path plus the mark, optionally followed by two spaces
        /// and a value, so a mark under another card or a longer name does not count.
        /// </summary>
        static bool Marked(string screen, string title, string mark) => Regex.IsMatch(screen, "^ *" + Regex.Escape(Card(screen, title) + "/" + mark) + "(  .*)?$", RegexOptions.Multiline);
        /// <summary>
        /// The count must sit on the line right after the topic's name; group 2 is the number, and
        /// "" means the chip was not found. Topic is not escaped, so it must hold no regex
        /// characters.
        /// </summary>
        static string Chip(string screen, string topic) =>
            Regex.Match(screen, @"(\S+)/textTopicName  """ + topic + @"""\n *\S+/textTopicCnt  ""(\d+)""").Groups[2].Value;

        [Fact]
        public void BrowseAllBooksWithTopicCountsAndMarks()
        {
            var s = Open("ClickSearch 0", eScreenType.BookSearch, "All Topics");
            // "All Topics" counts every listed book, here 8.
            Assert.Equal("8", Chip(s, "All Topics"));
            Assert.Equal("2", Chip(s, "Animals"));
            Assert.Contains("textSeriesName  \"Tiny Explorers\"", s);
            Assert.Contains("textSeriesName  \"Wonder Lab\"", s);
            Assert.True(Marked(s, "The Busy Bee", "objComplete"), s);
            Assert.True(Marked(s, "Seeds Grow Up", "objContinue"), s);
            Assert.True(Marked(s, "Frog Life", "objLock"), s);
            Assert.False(Marked(s, "Rain and Sun", "objLock") || Marked(s, "Rain and Sun", "objContinue"), s);
        }

        [Fact]
        public void SearchByWordHighlightsIgnoresOneLetterAndSaysNotFound()
        {
            Open("ClickSearch 0", eScreenType.BookSearch, "All Topics");
            // Typing one letter alone does not filter: the count stays 8.
            Do("type _frameInputField/inputField b");
            var s = Screen();
            Assert.Equal("8", Chip(s, "All Topics"));
            Do("key Return"); // Return at the end of the edit searches one letter too
            s = Screen();
            // Return searches even a single letter, leaving 6 books.
            Assert.Equal("6", Chip(s, "All Topics"));
            // Matches are wrapped in color tags regardless of case, both "B"s in the title.
            Assert.Contains("textBookName  \"The <color=#FF7A00>B</color>usy <color=#FF7A00>B</color>ee\"", s);
            Do("type _frameInputField/inputField see");
            s = Screen();
            Assert.Equal("1", Chip(s, "All Topics"));
            Assert.Contains("textBookName  \"<color=#FF7A00>See</color>ds Grow Up\"", s);
            Assert.DoesNotContain("Wonder Lab", s);
            Assert.DoesNotContain("_objNotFound", s);
            Do("type _frameInputField/inputField wonder");
            s = Screen();
            Assert.Contains("\"<color=#FF7A00>Wonder</color> Lab\"", s);
            Assert.Contains("textBookName  \"Tall Trees\"", s);
            Assert.DoesNotContain("Tiny Explorers", s);
            // A number string finds a book too, here Frog Life only.
            Do("type _frameInputField/inputField 9791100000042");
            s = Screen();
            Assert.Contains("textBookName  \"Frog Life\"", s);
            Assert.DoesNotContain("Tall Trees", s);
            Do("type _frameInputField/inputField zzz");
            s = Screen();
            // No match shows _objNotFound and a zero count.
            Assert.Contains("SearchScript/_objNotFound", s);
            Assert.Equal("0", Chip(s, "All Topics"));
        }

        [Fact]
        public void FilterByCourseAndByTopic()
        {
            Open("ClickSearch 0", eScreenType.BookSearch, "All Topics");
            Assert.Equal("", Do("tap _comboBoxCourse/objSelectedItem"));
            // Item child_2 of the course box is Bullfrog, which keeps only the 5 Wonder Lab books;
            // child_0 brings back all 8.
            Assert.Equal("", Do("tap _comboBoxCourse/itemContainer/child_2"));
            var s = Screen();
            Assert.Contains("objSelectedItem/child_0  \"Bullfrog\"", s);
            Assert.Equal("5", Chip(s, "All Topics"));
            Assert.Contains("Wonder Lab", s);
            Assert.DoesNotContain("Tiny Explorers", s);
            Do("tap _comboBoxCourse/objSelectedItem");
            Do("tap _comboBoxCourse/itemContainer/child_0");
            Assert.Equal("8", Chip(Screen(), "All Topics"));
            // "seeds" is a Plants book: under Weather nothing is found, under Plants its series is
            Assert.Equal("", Do("tap prefabTopicItem(Clone)#4/child_0"));
            Do("type _frameInputField/inputField seeds");
            Assert.Contains("SearchScript/_objNotFound", Screen());
            Assert.Equal("", Do("tap prefabTopicItem(Clone)#3/child_0"));
            s = Screen();
            Assert.DoesNotContain("_objNotFound", s);
            Assert.Contains("\"<color=#FF7A00>Seeds</color> Grow Up\"", s);
            // The chosen topic is kept in AppManager.indexTopic, which is 2 after tapping the
            // third item.
            Assert.Equal(2, App.indexTopic);
        }

        [Fact]
        public void OpenBookDetailAndSeriesCollectionFromSearch()
        {
            var s = Open("ClickSearch 0", eScreenType.BookSearch, "All Topics");
            var wonder = Regex.Match(s, @"(\S+)/textSeriesName  ""Wonder Lab""").Groups[1].Value;
            // The series row's path comes from the dump; its info button opens the Collection
            // screen on that series' course tab.
            Assert.Equal("", Do("tap " + wonder + "/btnSeriesInfo"));
            s = Shows("textSeriesName  \"Wonder Lab\"", eScreenType.BookCollection);
            Assert.Contains("tabBtns_1/objActive", s);
            Assert.Equal("", Do("call DrawerScript.ClickSearch 0"));
            s = Shows("All Topics", eScreenType.BookSearch);
            // The card itself is the tap target, found by its title.
            Assert.Equal("", Do("tap " + Card(s, "Seeds Grow Up")));
            // hand-over to the book-detail popup
            Assert.True(App.objPopupBookDetail.activeSelf);
            Assert.Equal(2, App.selectedBookItemDao.idx);
            Shows("bookDetail/textBookName  \"Seeds Grow Up\"");
        }

        [Fact]
        public void CollectionTabsPerCourseAndSeriesOpensInSearch()
        {
            var s = Open("ClickMyCollection", eScreenType.BookCollection, "textSeriesName");
            Assert.Contains("tabBtns_0/textBtn_0  \"Pogo\"", s);
            // The Pogo tab counts 1 series in total and 0 collected.
            Assert.Contains("tabBtns_0/textTotalCnt_0  \"1\"", s);
            Assert.Contains("tabBtns_0/textCurrentCnt_0  \"0\"", s);
            Assert.Contains("tabBtns_1/textBtn_0  \"Bullfrog\"", s);
            Assert.Contains("prefabItem(Clone)/textSeriesName  \"Tiny Explorers\"", s);
            Assert.Contains("prefabItem(Clone)/textCurrentCntBox/textCurrentCnt  \"1\"", s);
            Assert.Contains("prefabItem(Clone)/textTotalCnt  \"3\"", s);
            // The badge count follows the series' finished books: x1 here with only book 1 done.
            Assert.Contains("prefabItem(Clone)/textBadgeCnt  \"x1\"", s);
            Assert.Equal("", Do("tap frameTabBtn/tabBtns_1"));
            s = Shows("textSeriesName  \"Wonder Lab\"", eScreenType.BookCollection);
            Assert.DoesNotContain("Tiny Explorers", s);
            Assert.Contains("textCurrentCnt  \"0\"", s);
            // Tapping a series row leads to Search with the series name typed in lower case, as
            // the next check shows.
            Assert.Equal("", Do("tap " + Regex.Match(s, @"(\S+)/textSeriesName  ""Wonder Lab""").Groups[1].Value));
            s = Shows("[input \"inputField\" = \"wonder lab\"]", eScreenType.BookSearch);
            Assert.Contains("\"<color=#FF7A00>Wonder Lab</color>\"", s);
            Assert.DoesNotContain("Tiny Explorers", s);
        }

        [Fact]
        public void SeriesWithAllBooksFinishedIsCollected()
        {
            var kid2 = Server.Users.First(u => u.id == "kid2").State;
            // Marking books 2 and 3 as "4" on the server finishes all three Tiny Explorers books.
            kid2.Book(2).status = kid2.Book(3).status = "4";
            var s = Open("ClickMyCollection", eScreenType.BookCollection, "textSeriesName");
            Assert.Contains("tabBtns_0/textCurrentCnt_0  \"1\"", s);
            Assert.Contains("prefabItem(Clone)/objComplete", s);
            Assert.Contains("prefabItem(Clone)/textBadgeCnt  \"x3\"", s);
            // A collected series shows objComplete instead of the current-count box.
            Assert.DoesNotContain("textCurrentCntBox", s);
        }

        [Fact]
        public void CourseBooksSubTabsTicketLikeAndButtons()
        {
            var s = Open("ClickMyCalendar", eScreenType.BookCourse, "textTicketPeriod");
            var ticket = Server.Users.First(u => u.id == "kid2").tickets[0];
            // The period is printed as yy.MM.dd, from the ticket's start to its End.
            Assert.Contains($"textTicketPeriod  \"{ticket.start:yy.MM.dd} ~ {ticket.End:yy.MM.dd}\"", s);
            Assert.Contains("frameTabBtn/tabBtns_0/textBtn_0  \"Pogo\"", s);
            Assert.Contains("frameTabBtn/tabBtns_0/textCurrentCnt_0  \"3\"", s);
            Assert.Contains("frameTabBtn/tabBtns_1/textCurrentCnt_0  \"0\"", s);
            foreach (var (i, name) in new[] { (0, "Before"), (1, "Continue"), (2, "Complete"), (3, "My Favorite") })
                Assert.Contains($"frameTabBtnSorting/tabBtns_{i}/textBtn_0  \"{name}\"", s);
            // Each of the four sub-tabs counts one book for kid2.
            Assert.Equal(new[] { "1", "1", "1", "1" }, Regex.Matches(s, @"frameTabBtnSorting/tabBtns_\d/textTotalCnt_0  ""(\d+)""").Select(m => m.Groups[1].Value));
            Assert.True(Marked(s, "Seeds Grow Up", "objBtnContinue"), s);
            Assert.True(Marked(s, "The Busy Bee", "objBtnQuiz") && Marked(s, "The Busy Bee", "objBtnDiagram"), s);

            Assert.Equal("", Do("tap frameTabBtnSorting/tabBtns_2"));
            s = Screen();
            Assert.Contains("The Busy Bee", s);
            Assert.DoesNotContain("Seeds Grow Up", s);
            // The Like button of a card on the Complete sub-tab takes the like away; the toast,
            // the server's like and the My Favorite count all follow.
            Assert.Equal("", Do("tap " + Card(s, "The Busy Bee") + "/objBtnLike"));
            Assert.True(WaitFor(() => Screen().Contains("Toast  \"Removed from My Favorite\"")), Screen());
            Assert.Equal(0, Server.Users.First(u => u.id == "kid2").State.books[1].like);
            Assert.Contains("frameTabBtnSorting/tabBtns_3/textTotalCnt_0  \"0\"", Screen());

            // tap the sub-tab again: all books; a book's Download hands over to the download popup
            Do("tap frameTabBtnSorting/tabBtns_2");
            s = Screen();
            Assert.True(Marked(s, "Rain and Sun", "objBtnDownload"), s);
            // Download on a card does not fetch by itself: it opens the download popup with the
            // book's zip URL set.
            Assert.Equal("", Do("tap " + Card(s, "Rain and Sun") + "/objBtnDownload"));
            Assert.True(App.objPopupDownloading.activeSelf);
            Assert.Equal(Server.Url("files/book/9791100000035.zip"), App.downloadUrlBookData);

            // Bullfrog (no ticket): a reused card shows its lock, not the continue mark of the book it showed before
            Do("call DownloadScript.ClickDownloadCancel");
            // The Bullfrog tab reuses cards, which is why the check is made on a card that earlier
            // showed another book.
            Assert.Equal("", Do("tap frameTabBtn/tabBtns_1"));
            s = Screen();
            Assert.True(Marked(s, "Tall Trees", "objLock") && !Marked(s, "Tall Trees", "objContinue"), s);
        }
    }
}
