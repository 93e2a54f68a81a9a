// Plain stand-ins for the two ad services, Unity Ads and admob: no ad network is here. Each call
// writes one console line of what it would show or remove, so a user sees the ads the game asks for.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady()
        {
            Console.WriteLine("[Unity Ads] no video ad is ready");
            return false;
        }

        public static void Show() => Console.WriteLine("[Unity Ads] show a video ad");
    }
}

namespace admob
{
    public enum AdSize { Banner, MediumRectangle }
    public enum AdPosition { TOP_LEFT, BOTTOM_LEFT }

    public class Admob
    {
        static readonly Admob instance = new Admob();
        public static Admob Instance() => instance;

        public void showBannerRelative(AdSize size, AdPosition position, int marginY, string instanceName) =>
            Console.WriteLine($"[admob] show {size} {instanceName} at {position}, margin {marginY}");

        public void removeBanner(string instanceName) => Console.WriteLine($"[admob] remove {instanceName}");

        public bool isInterstitialReady()
        {
            Console.WriteLine("[admob] no interstitial is ready");
            return false;
        }

        public void showInterstitial() => Console.WriteLine("[admob] show an interstitial");
        public void loadInterstitial() => Console.WriteLine("[admob] load an interstitial");
    }
}
