// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): no ad network answers here, so no ad ever
// loads; requests keep what they were given.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public enum Gender { Unknown, Male, Female }

    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public static class MobileAds
    {
        public static void Initialize(string appId) { }
        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";
        // Not the Ads API: what the request was given, kept as the ad network would receive it.
        public readonly List<string> testDevices = new List<string>();
        public readonly List<string> keywords = new List<string>();
        public readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        public Gender? gender;
        public DateTime? birthday;
        public bool? childDirected;

        public class Builder
        {
            readonly AdRequest request = new AdRequest();
            public Builder AddTestDevice(string deviceId) { request.testDevices.Add(deviceId); return this; }
            public Builder AddKeyword(string keyword) { request.keywords.Add(keyword); return this; }
            public Builder SetGender(Gender gender) { request.gender = gender; return this; }
            public Builder SetBirthday(DateTime birthday) { request.birthday = birthday; return this; }
            public Builder TagForChildDirectedTreatment(bool tag) { request.childDirected = tag; return this; }
            public Builder AddExtra(string key, string value) { request.extras[key] = value; return this; }
            public AdRequest Build() { return request; }
        }
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }
        public void LoadAd(AdRequest request) { }
        public void Hide() { }
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { }
        /// <summary>
        /// Always false in this stub, whereas the Google Mobile Ads InterstitialAd reports true
        /// once an ad has loaded, so code that shows an ad only when it is loaded never shows one
        /// here.
        /// </summary>
        public bool IsLoaded() { return false; }
        public void Show() { }
        public void Destroy() { }
    }
}
