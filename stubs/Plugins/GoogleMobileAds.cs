// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api, AdMob): a banner request loads a blank
// ad at once (OnAdLoaded); hiding or destroying it only says so on the console.
using System;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom,
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        /// <summary>
        /// The ad unit id, size and position are ignored here, while the real BannerView creates a
        /// native banner with them.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;
#pragma warning disable 67 // a blank ad never fails, is never opened, closed or left
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore 67

        public void LoadAd(AdRequest request)
        {
            if (OnAdLoaded != null)
                OnAdLoaded(this, EventArgs.Empty);
        }

        public void Hide()
        {
            UnityEngine.Debug.Log("AdMob banner hidden");
        }

        public void Destroy()
        {
            UnityEngine.Debug.Log("AdMob banner destroyed");
        }
    }
}
