using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobBanner : MonoBehaviour
{
    private BannerView bannerView;
    void Start()
    {
        this.RequestBanner();
    }

    public void Hide() {
        bannerView.Hide();
    }

    
    void OnDestroy()
    {
        bannerView.Destroy();
    }

    private void RequestBanner()
    {

        #if UNITY_EDITOR
        string adUnitId = "unused";
        #elif UNITY_ANDROID
        string adUnitId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
        #elif UNITY_IPHONE
        string adUnitId = "";
        #else
        string adUnitId = "0";
        #endif

        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);


        // Called when an ad request has successfully loaded.
        bannerView.OnAdLoaded += this.HandleAdLoaded;
        // Called when an ad request failed to load.
        bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        // Called when an ad is clicked.
        bannerView.OnAdOpening += this.HandleAdOpened;
        // Called when the user returned from the app after an ad click.
        bannerView.OnAdClosed += this.HandleAdClosed;
        // Called when the ad click caused the user to leave the application.
        bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;


        AdRequest request = this.CreateAdRequest();

        // Load the banner with the request.
        bannerView.LoadAd(request);
    }




    private void HandleAdLeftApplication(object sender, EventArgs e)
    {
        MonoBehaviour.print("HandleAdLeftApplication");
    }

    private void HandleAdClosed(object sender, EventArgs e)
    {
        MonoBehaviour.print("HandleAdClosed");
    }

    private void HandleAdOpened(object sender, EventArgs e)
    {
        MonoBehaviour.print("HandleAdOpened");
    }

    private void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        MonoBehaviour.print("HandleAdFailedToLoad: " + e.Message);
    }

    private void HandleAdLoaded(object sender, EventArgs e)
    {
        MonoBehaviour.print("HandleAdLoaded");
    }

    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder().Build();
    }
}
