/*
 * These tests start the app and check Loading, Login, topic choice and the side menu, mostly
 * through screen-dump text and popup messages. Restart resets the engine and starts again on the
 * same data and server, which lets tests check what persists: the cached book list, the saved
 * login key and stored interests. Popup waits up to 5 seconds for a popup and returns its text, or
 * null if none appears. Some tests change the engine's network reachability or stop the server
 * before restarting.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Lorleria.Tests
{
    // Start the app: Loading, Login, topics of interest, the side menu.
    public class StartAppTests : AppFixture
    {
        static AppManager App => AppManager.Instance;
        bool On(eScreenType s) => WaitFor(() => App.curScreen == s);
        /// <summary>
        /// The first "Popup/Text" line of the dump is taken as the message.
        /// </summary>
        string Popup() => WaitFor(() => PopupManager.Instance.CheckShowPopup(), 5) ? Regex.Match(Screen(), "Popup/Text  \"(.*)\"").Groups[1].Value : null;

        // The app quits and starts again (same data folder, same server).
        void Restart()
        {
            // The engine must be reset before Start, so the app comes up as a fresh instance.
            Engine.Reset();
            Start();
        }

        void LogOutFromMenu()
        {
            Do("call DrawerScript.ClickLogout");
            // BtnTwo confirms the logout question.
            Do("tap BtnTwo");
        }

        [Fact]
        public void LoadingFetchesAndCachesTheListsThenLogin()
        {
            Assert.Contains("Loading/LoadingScript/textAppVersion  \"Ver.1.0.0\"", Screen());
            Assert.True(On(eScreenType.Login), Screen());
            Assert.Equal(Server.Books.Count, App.bookList.Count);
            // Only three topics have books in the server's data.
            Assert.Equal(3, App.topicList.Count(t => t.bookList.Count > 0));
            var cache = Constants.ResourcePath + "bookResource.json";
            // Edits the cached book list on disk; after the restart the app shows the edited
            // title, so it loaded from the cache.
            File.WriteAllText(cache, File.ReadAllText(cache).Replace("The Busy Bee", "Cached Bee"));
            Restart();
            Assert.True(On(eScreenType.Login), Screen());
            Assert.Contains(App.bookList, b => b.title == "Cached Bee");
            Server.Stop();                                    // no answer to the version check: Login, not a stop on Loading
            Restart();
            Assert.True(On(eScreenType.Login), Screen());
        }

        [Fact]
        public void NoNetworkShowsThePopupAndOkStartsAgain()
        {
            // Restored in finally so the setting does not outlast this test even when an assertion
            // throws.
            Engine.InternetReachability = NetworkReachability.NotReachable;
            try
            {
                Restart();
                Assert.Equal("The network is disconnected. Please check your connection.", Popup());
                var first = App;
                Do("tap BtnOne");
                // OK starts the app again as a new AppManager instance, and the popup returns
                // because the network is still unreachable.
                Assert.True(WaitFor(() => App != first && PopupManager.Instance.CheckShowPopup()), Screen());
                Assert.Equal(eScreenType.Loading, App.curScreen);
            }
            finally { Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        [Fact]
        public void LoginChecksTheFormAndRefusesAWrongPassword()
        {
            Assert.True(On(eScreenType.Login), Screen());
            Do("tap btnLogin");
            Assert.Equal("Please enter your ID.", Popup());
            Do("tap BtnOne");
            Do("type inputFieldID kid1");
            Do("tap btnLogin");
            Assert.Equal("Please enter your password.", Popup());
            Do("tap BtnOne");
            Do("type inputFieldPW pass9999");
            Do("tap btnLogin");
            Assert.Equal("The password is incorrect.", Popup());
            Do("tap BtnOne");
            // A wrong password clears the password field but stays on Login.
            Assert.Contains("[input \"inputFieldPW\" = \"\"]", Screen());
            Assert.Equal(eScreenType.Login, App.curScreen);
            LoginAs("kid1", "pass1234");
            Assert.Equal(eScreenType.SelectTopics, App.curScreen);
        }

        [Fact]
        public void TabMovesBetweenTheFieldsReturnClosesThePopupOrLogsIn()
        {
            Assert.True(On(eScreenType.Login), Screen());
            var login = App.GetComponentInChildren<LogInScript>(true);
            Do("type inputFieldID kid1");
            Do("key Tab");
            // Tab moves focus from the ID field to the password field and back again.
            Assert.True(login.inputFieldPW.isFocused && !login.inputFieldID.isFocused);
            Do("key Tab");
            Assert.True(login.inputFieldID.isFocused && !login.inputFieldPW.isFocused);
            Do("key Return"); // no password: nothing happens
            Assert.False(PopupManager.Instance.CheckShowPopup());
            Do("type inputFieldPW wrong");
            Do("key Return");
            Assert.Equal("The password is incorrect.", Popup());
            // With a popup open, Return closes it instead of logging in again.
            Do("key Return");
            Assert.False(PopupManager.Instance.CheckShowPopup());
            Do("type inputFieldPW pass1234");
            Do("key Return");
            Assert.True(On(eScreenType.SelectTopics), Screen());
        }

        [Fact]
        public void AutoLoginWithTheSavedKeyUnlessTurnedOff()
        {
            LoginAs("kid2", "pass5678");
            Restart();
            Assert.True(On(eScreenType.Main), Screen());
            Assert.Contains("Drawer/textName  \"Leo Park\"", Screen());

            LogOutFromMenu();
            Assert.True(On(eScreenType.Login));
            // Turning auto login off, then logging in, means the next start stays on Login.
            Do("tap btnAutoLogin");
            LoginAs("kid2", "pass5678");
            Restart();
            Assert.True(On(eScreenType.Login));
            // Runs two more seconds to show that no late auto login follows.
            Engine.Run(2f);
            Assert.Equal(eScreenType.Login, App.curScreen);
            Assert.DoesNotContain("objAutoLoginCheckOn", Screen());
        }

        [Fact]
        public void FindIdFindPasswordAndSignUpOpenTheirUrls()
        {
            Assert.True(On(eScreenType.Login), Screen());
            // Printed captures what the calls print; each link is checked as an "OpenURL:" line
            // carrying the server's URL.
            var text = Printed(() =>
            {
                Do("call LogInScript.ClickFindUserId");
                Do("call LogInScript.ClickFindPwd");
                Do("call LogInScript.ClickSignUp");
            });
            Assert.Contains("OpenURL: " + Server.App.findIdUrl, text);
            Assert.Contains("OpenURL: " + Server.App.findPwUrl, text);
            Assert.Contains("OpenURL: " + Server.App.signupUrl, text);
        }

        [Fact]
        public void ThreeTopicsGoToMainFewerShowThePopup()
        {
            LoginAs("kid1", "pass1234");
            Assert.True(WaitFor(() => Screen().Contains("textTopicName  \"Weather\"")), Screen());
            Do("tap tfContent/child_0");
            // With two topics the popup asks for a third; a third tap lets Next through.
            Do("tap prefabTopicItem(Clone)/child_0");
            Do("tap btnNext");
            Assert.Equal("Please choose at least 3 topics.", Popup());
            Do("tap BtnOne");
            Do("tap prefabTopicItem(Clone)#2/child_0");
            Do("tap btnNext");
            Assert.True(On(eScreenType.Main), Screen());
            // The three taps above store T01, T02 and T03 on the server.
            Assert.Equal(new[] { "T01", "T02", "T03" }, Server.Users.First(u => u.id == "kid1").State.interests.OrderBy(c => c));
            LogOutFromMenu();
            // A user with stored interests goes straight to Main on the next login.
            LoginAs("kid1", "pass1234");
            Assert.Equal(eScreenType.Main, App.curScreen);
        }

        [Fact]
        public void SideMenuOpensEachScreenAndLogsOut()
        {
            LoginAs("kid2", "pass5678");
            Assert.True(On(eScreenType.Main), Screen());
            foreach (var (item, screen) in new[] { ("ClickMyCalendar", eScreenType.BookCourse), ("ClickSearch", eScreenType.BookSearch),
                ("ClickMyCollection", eScreenType.BookCollection), ("ClickSetting", eScreenType.Setting), ("ClickMain", eScreenType.Main) })
            {
                Assert.Equal("", Do("call DrawerScript." + item));
                Assert.Equal(screen, App.curScreen);
                // Each drawer item must make its screen current and activate its view.
                Assert.True(App.GetUIView(screen).activeSelf);
            }
            Do("call DrawerScript.ClickLogout");
            Assert.Equal("Do you want to log out?", Popup());
            var first = App;
            Do("tap BtnTwo");
            // Logging out restarts the app as a new instance on Login.
            Assert.True(WaitFor(() => App != first && App.curScreen == eScreenType.Login), Screen());
            Engine.Run(2f);
            Assert.Equal(eScreenType.Login, App.curScreen);
            // The saved access key is cleared, so the app stays on Login after the two extra
            // seconds.
            Assert.Equal("", PlayerPrefs.GetString("accessKey"));
        }
    }
}
