/*
 * Drives a game run through Options and Help to Rate It, and checks that the first press asks for
 * one review and stores "reviewed", while a second press asks for none.
 */
using Plugin.StoreReview;
using Xunit;

namespace TalraRio.Tests
{
    public class AboutTests
    {
        [Fact]
        public void RateItAsksForAReviewOnce()
        {
            var run = new GameRun();
            // The counter is static and shared by every run in the process, so the test compares
            // against the count it read before pressing.
            int before = CrossStoreReview.Current.Requests;
            run.Press(4);    // Options
            run.Press(6);    // Help: the Help and Information window holds Rate It
            run.Press(26);
            Assert.Equal(before + 1, CrossStoreReview.Current.Requests);
            Assert.Equal("a", GameRun.ReadStored("reviewed"));
            run.Press(26);
            Assert.Equal(before + 1, CrossStoreReview.Current.Requests);
        }
    }
}
