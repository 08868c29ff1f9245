// Stand-in for the GameAnalytics SDK, with no analytics server: Initialize only says so.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize() => System.Console.WriteLine("GameAnalytics: initialized");
    }
}
