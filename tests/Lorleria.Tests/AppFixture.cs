// Test harness: the server replacement in-process on a free loopback port, a fresh data folder, the app started by the player stand-in.
using System;
using System.IO;
using Lorleria.Player;
using Lorleria.Server;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorleria.Tests
{
    // Tests derive from it: xunit makes one per test (constructor = set-up, Dispose = tear-down).
    public class AppFixture : IDisposable
    {
        /// <summary>
        /// This is captured once, before any test changes Engine.Platform, so that every fixture
        /// can put the platform back after Engine.Reset.
        /// </summary>
        static readonly RuntimePlatform DefaultPlatform = Engine.Platform;
        public readonly LorleriaServer Server;
        public readonly string ServerUrl, DataDir;
        public PlayerHost Host { get; private set; }

        public AppFixture() : this(true) { }

        // start = false: set things up (Engine.Platform, server state...), then call Start().
        // dataDir: another server data folder (default stubs/Server/data).
        public AppFixture(bool start, string dataDir = null)
        {
            Server = new LorleriaServer(dataDir ?? FindData());
            // Port 0 lets the server take a free port. The URL it returns is what the app gets
            // through LORLERIA_SERVER.
            ServerUrl = Server.Start(0);
            // Environment variables and Engine state are process-wide and are overwritten by each
            // new fixture, so tests must run one at a time, as the assembly attribute sets.
            Environment.SetEnvironmentVariable("LORLERIA_SERVER", ServerUrl);
            // A new folder per fixture keeps app data from one test out of the next.
            DataDir = Path.Combine(Path.GetTempPath(), "lorleria-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("LORLERIA_DATA", DataDir);
            // Engine must be reset before Platform is set, or the reset could undo it. Both must
            // happen before Start, so a fixture built with start = false can still change them.
            Engine.Reset();
            Engine.Platform = DefaultPlatform;
            if (start) Start();
        }

        public void Start()
        {
            Host = new PlayerHost();
            Host.Start();
        }

        public string Do(string command) => Host.Execute(command);
        public string Screen() => Host.Execute("screen");
        public bool WaitFor(Func<bool> cond, float seconds = 15f) => Engine.RunUntil(cond, seconds);

        // Logs in at the Login screen; returns once Main or SelectTopics is the current screen.
        protected void LoginAs(string id, string pw)
        {
            Assert.True(WaitFor(() => Lorleria.AppManager.Instance.curScreen == Lorleria.eScreenType.Login), "Login not reached:\n" + Screen());
            // Each command is expected to return an empty string. Any text it returns fails the
            // test and is shown in the message.
            Assert.Equal("", Do("type inputFieldID " + id));
            Assert.Equal("", Do("type inputFieldPW " + pw));
            Assert.Equal("", Do("tap btnLogin"));
            Assert.True(WaitFor(() => Lorleria.AppManager.Instance.curScreen is Lorleria.eScreenType.Main or Lorleria.eScreenType.SelectTopics),
                "login as " + id + " failed:\n" + Screen());
        }

        // Opens the book's detail popup as a book card does; returns once it shows that book (its buttons set).
        protected Lorleria.Main.BookItemDetail OpenBookDetail(int bookIdx)
        {
            var app = Lorleria.AppManager.Instance;
            var detail = app.objPopupBookDetail.transform.GetChild(0).GetComponent<Lorleria.BookDetailScript>().bookDetail;
            // Clearing this makes the wait below succeed only once this book has loaded, not a
            // book the popup showed before.
            detail.daoBookData = null;
            app.selectedBookItemDao = new Lorleria.Http.BookItemDao { idx = bookIdx };
            // Hiding first makes the show below start afresh even when the popup is already open.
            app.ShowBookDetailPopup(false, false);
            app.ShowBookDetailPopup(true, false, () => app.ShowBookDetailPopup(false, false));
            Assert.True(WaitFor(() => detail.daoBookData?.idx == bookIdx), "book detail not shown:\n" + Screen());
            return detail;
        }

        // Opens the book's detail and downloads it with its Download button (the same handler when the button is hidden for the
        // book's status) and the popup's start button; returns when ResourcePath/<isbn>/ holds it and the download popup has closed.
        // The detail popup stays open.
        protected void DownloadBook(int bookIdx)
        {
            var app = Lorleria.AppManager.Instance;
            var book = Server.Books.Find(b => b.idx == bookIdx);
            var detail = OpenBookDetail(bookIdx);
            if (detail.objBtnDownload.activeInHierarchy) Assert.Equal("", Do("tap bookDetail/objBtnDownload"));
            else detail.objBtnDownload.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal("", Do("tap DownloadScript/objBtnDownloadStart"));
            // Done means three things: the downloading popup is closed, the stored version under
            // the book's isbn key matches the server's, and the .AVD file exists.
            Assert.True(WaitFor(() => !app.objPopupDownloading.activeSelf && PlayerPrefs.GetString(book.isbn) == book.version
                && File.Exists(Constants.ResourcePath + book.isbn + "/" + book.isbn + ".AVD")), "download failed:\n" + Screen());
        }

        // What the app prints to standard output while a runs (Debug.Log, Application.OpenURL).
        protected static string Printed(Action a)
        {
            var printed = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(printed);
            try { a(); }
            finally { Console.SetOut(stdout); }
            return printed.ToString();
        }

        protected static string FindData()
        {
            // A data folder copied beside the test binaries wins. Otherwise the parent folders are
            // searched upward for the repository's stubs/Server/data.
            var here = Path.Combine(AppContext.BaseDirectory, "data");
            if (Directory.Exists(here)) return here;
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var repo = Path.Combine(dir.FullName, "stubs", "Server", "data");
                if (Directory.Exists(repo)) return repo;
            }
            throw new DirectoryNotFoundException("stubs/Server/data");
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            Server.Stop();
            // An IOException here, such as a file still in use, leaves the folder behind instead
            // of failing the tear-down.
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
