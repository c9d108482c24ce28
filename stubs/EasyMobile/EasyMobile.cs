// Stand-in for Easy Mobile's ads and game services (EasyMobile): a plain replacement with only the
// members this project calls. No ad network or game service is reached; each call prints what it
// was asked.
using System;

namespace EasyMobile
{
    public enum BannerAdPosition { Bottom }

    public static class AdManager
    {
        public static void ShowBannerAd(BannerAdPosition position) { Console.WriteLine("[ads] banner at " + position); }
    }

    public static class GameServiceManager
    {
        internal static bool initialized;

        public static void Init()
        {
            initialized = true;
            Console.WriteLine("[game services] started");
        }

        public static bool IsInitialized() { return initialized; }
        public static void ReportScore(long score, string leaderboardName) { Console.WriteLine("[game services] score " + score + " to " + leaderboardName); }
        public static void ShowLeaderboardUI() { Console.WriteLine("[game services] leaderboard UI shown"); }
    }
}
