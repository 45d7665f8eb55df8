using System;
using System.Linq;
using Plugin.StoreReview;
using Xamarin.Essentials;
using Xunit;

namespace TalraRio.Tests
{
    public class AboutTests
    {
        [Fact]
        public void RateItAsksForAReviewOnce()
        {
            var run = new GameRun();
            int before = CrossStoreReview.Current.Requests;
            run.Press(4);    // Options
            run.Press(6);    // Help: the Help and Information window holds Rate It
            run.Press(26);
            Assert.Equal(before + 1, CrossStoreReview.Current.Requests);
            Assert.Equal("a", GameRun.ReadStored("reviewed"));
            run.Press(26);
            Assert.Equal(before + 1, CrossStoreReview.Current.Requests);
        }

        [Fact]
        public void AnOldVersionNoticeOpensTheStoreOnUpdate()
        {
            var run = new GameRun();
            run.Set("show_chat", 1);
            run.Set("http_server", "http://127.0.0.1:9");   // the logoff the notice sends goes nowhere
            string reply = "5|-|_SERVER_talrario|-|CC_" + run.Int("http_client_code") + "|-|OLD|https://store.example/talrario|21.4.01|-|";
            Assert.Equal(1, run.Call("read_server_update", reply));
            run.Frame();
            int update = run.FindButton(24);
            Assert.True(update >= 0, "Update");
            var windows = (Array)run.Get("window");
            Assert.Contains(Enumerable.Range(0, windows.Length).Select(w => windows.GetValue(w)),
                w => (bool)w.GetType().GetField("active").GetValue(w) && ((string)w.GetType().GetField("prompt").GetValue(w)).Contains("Newest version: v21.4.01"));
            run.Press(24);
            lock (Launcher.Opened) Assert.Equal(new Uri("https://store.example/talrario"), Launcher.Opened.Last());
        }
    }
}
