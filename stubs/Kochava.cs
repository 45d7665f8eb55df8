// Stand-in for the Kochava analytics SDK (not served): configuring and sending events do nothing.
namespace Kochava.Tracker
{
    public class Configuration
    {
        public string AndroidAppGuid;
        public string IosAppGuid;
    }

    public static class Client
    {
        public static void Configure(Configuration configuration) { }
        public static void SendEventString(string name, string data) { }
    }
}
