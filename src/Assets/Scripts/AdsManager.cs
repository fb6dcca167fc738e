using System;
using UnityEngine; 
using GoogleMobileAds.Api; 

public class AdsManager : MonoBehaviour 
{ 
    public static AdsManager instance; 
    BannerView bannerView; 
    InterstitialAd interstitial; 

    [Header("Android")] 
    public string androidAppId; 
    public string androidBannerId;
    public string androidInterstitialId;

    [Header("iOS")]
    public string iosAppId;
    public string iosBannerId;
    public string iosInterstitialId;

    void Awake()
    {
        instance = this; 
    }

    public void Start()
    { 
        #if UNITY_ANDROID
        string appId = androidAppId; 
        #elif UNITY_IPHONE
        string appId = iosAppId; 
        #else 
        string appId = "unexpected_platform";
        #endif

        MobileAds.SetiOSAppPauseOnBackground (true); 

        MobileAds.Initialize(appId); 

        RequestInterstitial(); 
    } 

    AdRequest CreateAdRequest()
    {
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)
            .AddTestDevice("YOUR_TEST_DEVICE_ID")
           // Add keywords to be used in ad targeting.
           .AddKeyword("game")
           // Set the gender.
           .SetGender(Gender.Male)
           // Set the birthday.
           .SetBirthday(new DateTime(1985, 1, 1))
           // Do not tag the request for child-directed treatment.
           .TagForChildDirectedTreatment(false)
                .AddExtra("color_bg", "9B30FF")
                .AddExtra("npa", PlayerPrefs.GetInt("GDPRConsent").ToString())
                .Build();
        return request;
    }
    public void RequestBanner() 
    { 
        #if UNITY_ANDROID
        string bannerId = androidBannerId; 
        #elif UNITY_IPHONE
        string bannerId = iosBannerId; 
        #else 
        string bannerId = "unexpected_platform";
        #endif 

        if (bannerView != null)
        { 
            bannerView.Destroy(); 
        }
        
        bannerView = new BannerView(bannerId, AdSize.Banner, AdPosition.Top);

        bannerView.LoadAd(CreateAdRequest());
    }
  
    public void RequestInterstitial() 
    { 
        #if UNITY_ANDROID 
        string adUnitId = androidInterstitialId;
        #elif UNITY_IPHONE 
        string adUnitId = iosInterstitialId;
        #else 
        string adUnitId = "unexpected_platform";
        #endif 

        if (interstitial != null) 
        { 
            interstitial.Destroy(); 
        }
        interstitial = new InterstitialAd(adUnitId); 

        interstitial.LoadAd(CreateAdRequest());
    } 
    public void ShowInterstitial() 
    { 
        if (interstitial.IsLoaded()) 
        { 
            interstitial.Show();
        } 
        else 
        { 
            print("Interstitial is not ready yet"); 
        } 

        RequestInterstitial();
    }

    public void HideBanner()
    {
        bannerView.Hide();
    }
}
