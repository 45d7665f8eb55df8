// Stand-in for Plugin.StoreReview (an app-store service, not served): it only counts the review
// requests it is asked for, so a test can read them. It never reports a purchase or payment.
namespace Plugin.StoreReview
{
    public class StoreReview
    {
        public int Requests { get; private set; }
        public void RequestReview() { Requests++; }
    }

    public static class CrossStoreReview
    {
        public static StoreReview Current { get; } = new StoreReview();
    }
}
