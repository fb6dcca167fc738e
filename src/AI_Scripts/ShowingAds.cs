/*
 * Forwards calls to the AdsManager singleton, so UI events can request, show or hide banner and
 * interstitial ads.
 */
using UnityEngine;

public class ShowingAds : MonoBehaviour {

    public void RequestBanner(){
        AdsManager.instance.RequestBanner();
    }

    public void RequestInterstitial(){
        AdsManager.instance.RequestInterstitial();
    }
 
    public void ShowInterstitial(){
        AdsManager.instance.ShowInterstitial();
    }

    public void HideBanner(){
        AdsManager.instance.HideBanner();
    }
}
