// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): a banner keeps whether it
// is loaded and shown; an interstitial is loaded after LoadAd, and Show prints that it was
// shown and uses it up, as Destroy does. No ad is fetched.
#if UNITY_5_3 || UNITY_5_3_OR_NEWER
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView
    {
        readonly AdPosition position;

        public bool IsLoaded { get; private set; }
        public bool IsShown { get; private set; }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            IsLoaded = true;
            IsShown = true;
            Debug.Log("ad: " + position + " banner loaded");
        }

        public void Show()
        {
            IsShown = true;
            Debug.Log("ad: " + position + " banner shown");
        }

        public void Hide()
        {
            IsShown = false;
            Debug.Log("ad: " + position + " banner hidden");
        }
    }

    public class InterstitialAd
    {
        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Debug.Log("ad: interstitial loaded");
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("ad: interstitial shown");
        }

        public void Destroy() => loaded = false;
    }
}
#endif
