// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): accepts every event and sends nothing.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Start()
        {
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
        }
    }
}
