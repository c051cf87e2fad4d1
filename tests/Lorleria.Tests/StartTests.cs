using Lorleria;
using UnityEngine;

namespace Lorleria.Tests
{
    public class StartTests : AppFixture
    {
        [Fact]
        public void AppStartsAndLoadingLeadsToLogin()
        {
            Assert.NotNull(AppManager.Instance);
            Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.Login, 15f), "Login not reached:\n" + Screen());
            Engine.Run(0.5f);
            var screen = Screen();
            Assert.Contains("inputFieldID", screen);
            Assert.Contains("btnLogin  [button]", screen);
        }
    }
}
