/*
 * Manages AdColony interstitials. Start configures the SDK with event handlers, and one second
 * later it requests an ad, which the request callback stores in Ad for IsLoaded to check.
 * Show(Action) plays a stored ad and keeps the callback. The close handler clears Ad, schedules a
 * new request one second later and invokes that callback. A failed request is retried after fifty
 * seconds, while expiry clears Ad without requesting again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AdColony;


public class UnityAdsComponent : MonoBehaviour, IAdComponent
{
    private string app_id = String.Empty;
    private string zone_id = String.Empty;

	private AdColony.InterstitialAd Ad;
    private Action callbackShow = null;

	private AdOptions adOpt = new AdOptions() { ShowPrePopup = false, ShowPostPopup = false };

	void Start ()
	{
            app_id = "YOUR_ADCOLONY_APP_ID";

        zone_id = "YOUR_ADCOLONY_ZONE_ID";
		Initialize();
        StartCoroutine(Load(1));
    }


	private void Initialize() {

		Ads.OnConfigurationCompleted += (List<Zone> zones) =>
		{
			if (zones == null || zones.Count <= 0)
			{
				Debug.LogError("ConfigFailed");
			}
			else
			{
				Debug.Log("ConfigOk");
			}
		};

		Ads.OnRequestInterstitial += (InterstitialAd ad) =>
		{
			Ad = ad;
			Debug.Log("OnRequestInterstitial. " + Ad.Id + " " + Ad.ZoneId);
		};

		Ads.OnRequestInterstitialFailed += () =>
		{
				Debug.Log("OnRequestInterstitialFailed. Repeat...");
				// Retries after 50 seconds, so repeated failures keep requesting at that interval.
				StartCoroutine (Load(50));
		};

		// Clearing Ad first makes IsLoaded false during the one-second wait before the next
		// request.
		Ads.OnClosed += (ad_) =>
		{
			Ad = null;
			StartCoroutine (Load(1));

            if (callbackShow != null)
                callbackShow();
		};

		Ads.OnExpiring += (InterstitialAd ad_) =>
		{
			Debug.LogWarning("AdColony.Ads.OnExpiring called");
			Ad = null;
		};
            
		Ads.OnRewardGranted += (string zoneId, bool success, string name, int amount) =>
		{	
			Debug.Log(string.Format("AdColony.Ads.OnRewardGranted called\n\tzoneId: {0}\n\tsuccess: {1}\n\tname: {2}\n\tamount: {3}", zoneId, success, name, amount));

			if (success)
			{
			}
			else
			{
				Debug.LogWarning("V4VC FAILED!");
			}
		};

		AppOptions appOptions = new AppOptions()
		{
			UserId = MainSettings.DeviceUID,
			AdOrientation = AdOrientationType.AdColonyOrientationLandscape
		};

		Debug.Log(app_id + " " + zone_id);

		Ads.Configure(app_id, appOptions, zone_id);
	}
	/// <summary>
	/// Delay is in seconds, e.g. 1 after start or close.
	/// </summary>
	IEnumerator Load(float delay) {

        Debug.Log("Wait for load adColony: " + delay);
        yield return new WaitForSeconds(delay);

        Load();
	}

	public void Load()
	{
		Debug.Log ("AdColony.Load...");
		Ads.RequestInterstitialAd(zone_id, adOpt);
	}

    public bool IsLoaded
    {
			get { return Ad != null; }
    }

    public event Action OnFail;
    public event Action OnLoaded;

    public void Show()
    {
    }

    public void Show( Action callback)
    {
    
        Debug.Log("AdColony.Show " + IsLoaded);

				// Without a stored ad nothing plays, and the callback is neither kept nor called.
				if (!IsLoaded) {
					return;
				}
            // Kept for the OnClosed handler; a later Show replaces it.
            callbackShow = callback;
            Ads.ShowAd(Ad);
        
    }
}
