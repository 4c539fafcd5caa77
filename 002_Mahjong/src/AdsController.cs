/*
 * Holds both ad components and exposes this instance through static Main, kept across scene loads
 * from Start on.
 */
using UnityEngine;
using AdColony;


    public class AdsController : MonoBehaviour
    {
    public static AdsController Main;
        public AdmobComponent adMob;
        public UnityAdsComponent unityAds;

        
        void Start()
        {
            DontDestroyOnLoad(this);
            Main = this;
    }
}
