// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): no ad service is reachable here, so every LoadAd fails and no ad shows.
// AdPosition, Gender, NativeAdType and the Common client interfaces live in src/GoogleMobileAds.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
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

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    // Shared part of BannerView and InterstitialAd: the ad events; a load always fails.
    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad service is reachable" });
        }

        public void Destroy()
        {
        }
    }

    public class BannerView : AdBase
    {
        // position is src's AdPosition (src/GoogleMobileAds), which this assembly cannot name.
        public BannerView(string adUnitId, AdSize adSize, Enum position)
        {
        }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId)
        {
        }

        public bool IsLoaded()
        {
            return false;
        }

        public void Show()
        {
        }
    }
}
