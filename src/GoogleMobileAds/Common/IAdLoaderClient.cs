/*
 * LoadAd takes a request, and the result arrives later through one of two events: a loaded custom
 * template ad or a load failure.
 */
using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines an interface for an AdLoader client.
    public interface IAdLoaderClient
    {
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Start Ad loading.
        void LoadAd(AdRequest request);
    }
}
