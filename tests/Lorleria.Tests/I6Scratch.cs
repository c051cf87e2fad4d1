using System;
using System.Linq;
using UnityEngine;
using Xunit.Abstractions;

namespace Lorleria.Tests
{
    public class I6Scratch : AppFixture
    {
        readonly ITestOutputHelper o;
        public I6Scratch(ITestOutputHelper o) { this.o = o; }
        EbookViewerScript V => AppManager.Instance.eBookViewerScript;

        [Fact]
        public void Result()
        {
            LoginAs("kid2", "pass5678");
            DownloadBook(1);
            Do("tap bookDetail/objBtnReadComplete");
            Assert.True(WaitFor(() => Screen().Contains("objBtnPause  [button]"), 20), Screen());
            Do("tap objBtnNextScreen");
            Assert.True(WaitFor(() => PopupManager.Instance.CheckShowPopup(), 15), Screen());
            Do("tap Popup/BtnTwo");
            Engine.Run(2);
            var r = V.transform.Find("objResult");
            o.WriteLine("objResult " + (r == null ? "null" : r.gameObject.activeSelf + " parent " + r.parent.name));
            o.WriteLine(Screen());
        }
    }
}
