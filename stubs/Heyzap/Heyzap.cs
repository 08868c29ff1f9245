// Stand-in for the Heyzap ad SDK, with no network: it prints what it shows, an interstitial is
// always loaded after Start, Fetch loads a rewarded video at once and a shown one is watched through.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        internal static bool started;

        public static void Start(string publisherId, int flags)
        {
            started = true;
            HZIncentivizedAd.loaded = false;
        }

        public static void SetGdprConsent(bool consent) => Console.WriteLine("Ads: GDPR consent " + consent);
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        /// <summary>
        /// The listener is dropped, so no interstitial event ever reaches the game, unlike the SDK,
        /// which reports shows and closes to it.
        /// </summary>
        public static void SetDisplayListener(AdDisplayListener l)
        {
        }

        public static bool IsAvailable() => HeyzapAds.started;

        public static void Show() => Console.WriteLine("Ads: interstitial shown");
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        static AdDisplayListener listener;
        internal static bool loaded;

        public static void SetDisplayListener(AdDisplayListener l) => listener = l;

        public static bool IsAvailable() => loaded;

        public static void Fetch()
        {
            loaded = true;
            listener("available", null);
        }

        public static void Show()
        {
            loaded = false;
            Console.WriteLine("Ads: rewarded video shown and watched");
            listener("incentivized_result_complete", null);
        }
    }

    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions options) => Console.WriteLine("Ads: banner at the " + options.Position);
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";
        public string Position;
    }
}
