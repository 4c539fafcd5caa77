/*
 * Implements IAdComponent by always reporting loaded, doing nothing on Load and passing Show to
 * AdMediator.showInterstitial.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdmobComponent : MonoBehaviour, IAdComponent
{
	void Start()
    {
	}

    public bool IsLoaded
    {
        get { return true; }
    }

    public event Action OnFail;
    public event Action OnLoaded;

    public void Load()
    {
    }

    public void Show()
    {
            AdMediator.showInterstitial();
    }
}
