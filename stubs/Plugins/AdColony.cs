// Stand-in for the AdColony SDK (AdColony namespace): configuring answers every zone at once, a
// request loads a blank interstitial at once, and showing it closes it at once with the reward and
// close events.
using System;
using System.Collections.Generic;

namespace AdColony
{
    public enum AdOrientationType
    {
        AdColonyOrientationLandscape,
    }

    public class AppOptions
    {
        public string UserId { get; set; }
        public AdOrientationType AdOrientation { get; set; }
    }

    public class AdOptions
    {
        public bool ShowPrePopup { get; set; }
        public bool ShowPostPopup { get; set; }
    }

    public class Zone
    {
    }

    public class InterstitialAd
    {
        public string Id { get; internal set; }
        public string ZoneId { get; internal set; }
    }

    public static class Ads
    {
        public static event Action<List<Zone>> OnConfigurationCompleted;
        public static event Action<InterstitialAd> OnRequestInterstitial;
#pragma warning disable 67 // a blank ad request never fails and a blank ad never expires
        public static event Action OnRequestInterstitialFailed;
        public static event Action<InterstitialAd> OnExpiring;
#pragma warning restore 67
        public static event Action<InterstitialAd> OnClosed;
        public static event Action<string, bool, string, int> OnRewardGranted;

        public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
        {
            List<Zone> zones = new List<Zone>();
            foreach (string zoneId in zoneIds)
                zones.Add(new Zone());
            if (OnConfigurationCompleted != null)
                OnConfigurationCompleted(zones);
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
        {
            if (OnRequestInterstitial != null)
                OnRequestInterstitial(new InterstitialAd { Id = "blank", ZoneId = zoneId });
        }

        public static void ShowAd(InterstitialAd ad)
        {
            // The reward always comes with success, an empty name and an amount of zero, for any
            // zone. AdColony itself passes the zone's reward name and amount, and grants rewards
            // only for rewarded zones.
            if (OnRewardGranted != null)
                OnRewardGranted(ad.ZoneId, true, string.Empty, 0);
            if (OnClosed != null)
                OnClosed(ad);
        }
    }
}
