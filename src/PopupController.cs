/*
 * Singleton that sets up Unity Ads and Google Mobile Ads banner and interstitial ads, and gates
 * interstitials and the rate-us popup behind counters. Callers pass a continuation that runs
 * either at once or after the ad closes or the popup is dismissed. The interstitial is reloaded
 * after each shown ad closes or when none was loaded, and the banner view is rebuilt whenever
 * HideBanner runs.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public class PopupController : MonoBehaviour
{
    Action OnCompleteAction;
    public static PopupController Instance;


    #region BANNERS

    private BannerView banner;

    #endregion

    #region INTERSTITIAL

    private InterstitialAd interAd;
    private Action OnAdComplete;

    #endregion


    [Header("ADS")]
    public int adsCounter = 4;
    public int adsLimit = 6;

    [Header("Rate Us")]
    public int rateCounter = 6;
    public int rateLimit = 10;


    [Header("Share")]
    public int shareCounter = 0;
    public int shareLimit = 10;
    // Use this for initialization
    private void Awake()
    {
        // A second controller destroys its own GameObject at once and returns, so only the first
        // keeps the ads and counters.
        if (Instance != null && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;


        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");


        PrepareAds();
        PrepareInterstitial();

        RequestAndLoadBanner();
    }

    public void IncreaseActionCount(Action OnCompletion)
    {
        // The rate-us check starts only from the ad check's callback, so the popup waits until any
        // ad is done; the final OnCompletion is called without a null check.
        IncreaseAdCount(() =>
        {
            IncreaseRateUs(() =>
            {
                OnCompletion();
            });
        });
    }

    public void IncreaseAdCount(Action OnCompletion)
    {
        // Counted before the share check, so on a shared day the count can pass adsLimit, and the
        // first call once WasSharedToday turns false shows an ad.
        adsCounter++;

        if (PlayerSavedData.WasSharedToday())
        {

            if (OnCompletion != null)
            {
                OnCompletion();
            }
            return;
        }


        // With the defaults 4 and 6, the second call raises the count to 6 and shows an ad, and
        // after that every sixth call does.
        if (adsCounter >= adsLimit)
        {
            OnCompleteAction = OnCompletion;

            ShowInterstitialAd(OnCompleteAction);
            // Reset right after the show request; the callback runs later from the close handler
            // through CallLater.
            adsCounter = 0;
        }
        else
        {
            if (OnCompletion != null)
                OnCompletion();
        }
    }


    void ShowUnityAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;

        Advertisement.Show(options);

    }

    void HandleShowResult(ShowResult result)
    {

        if (OnCompleteAction != null)
        {
            OnCompleteAction();
        }
    }


    public void IncreaseRateUs(Action OnCompletion)
    {
        rateCounter++;

        // With the defaults 6 and 10, the fourth call shows the popup, and only while the game is
        // not marked rated; the counter then resets.
        if (rateCounter >= rateLimit && !PlayerSavedData.GetGameRated())
        {
            OnCompleteAction = OnCompletion;

            // Depends on RateUsPopup.Instance, which that popup sets the first time it is enabled.
            RateUsPopup.Instance.ShowPopup(OnCompleteAction);
            rateCounter = 0;
        }
        else
        {
            if (OnCompletion != null)
                OnCompletion();
        }
    }

    public void IncreaseShare(Action OnCompletion)
    {
        if (OnCompletion != null)
            OnCompletion();
    }


    public void PrepareAds()
    {
        // The SDK is initialized only when no Instance is set yet, and this method then claims
        // Instance.
        if (Instance != null)
        {
            return;
        }
        Instance = this;

        string appId = "YOUR_ADMOB_APP_ID";

        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(appId);
    }

    private void RequestAndLoadBanner()
    {
        string adUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";

        // A smart-size banner anchored at the bottom; the view is created here, but no ad is
        // requested until ShowBanner.
        banner = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

        // Called when an ad request has successfully loaded.
        banner.OnAdLoaded += HandleOnAdLoaded;
        // Called when an ad request failed to load.
        banner.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        // Called when an ad is clicked.
        banner.OnAdOpening += HandleOnAdOpened;
        // Called when the user returned from the app after an ad click.
        banner.OnAdClosed += HandleOnAdClosed;
        // Called when the ad click caused the user to leave the application.
        banner.OnAdLeavingApplication += HandleOnAdLeavingApplication;
    }



    public void ShowBanner()
    {
        if (banner == null)
        {
            return;
        }

        Debug.Log("Banner shown");
        AdRequest request = new AdRequest.Builder().Build();

        banner.LoadAd(request);
    }
    /// <summary>
    /// Destroys the current view and builds a fresh, empty one, so the next ShowBanner loads into a
    /// new view.
    /// </summary>
    public void HideBanner()
    {
        if (banner != null)
        {
            banner.Destroy();
        }


        RequestAndLoadBanner();
    }

    /// <summary>
    /// Shared by the banner and the interstitial; an ad click that leaves the app destroys both.
    /// </summary>
    private void HandleOnAdLeavingApplication(object sender, EventArgs e)
    {
        if (banner != null)
            banner.Destroy();

        if (interAd != null)
            interAd.Destroy();
    }

    private void HandleOnAdClosed(object sender, EventArgs e)
    {

    }

    private void HandleOnAdOpened(object sender, EventArgs e)
    {

    }

    private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
    }

    private void HandleOnAdLoaded(object sender, EventArgs e)
    {
    }


    public void PrepareInterstitial()
    {
        string adUnitId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

        // A single InterstitialAd object is kept, and GetNewInterstitialAd loads each next ad into
        // it.
        interAd = new InterstitialAd(adUnitId);

        // Called when an ad request has successfully loaded.
        interAd.OnAdLoaded += HandleOnInterAdLoaded;
        // Called when an ad request failed to load.
        interAd.OnAdFailedToLoad += HandleOnInterAdFailedToLoad;
        // Called when an ad is clicked.
        interAd.OnAdOpening += HandleOnInterAdOpened;
        // Called when the user returned from the app after an ad click.
        interAd.OnAdClosed += HandleOnInterAdClosed;
        // Called when the ad click caused the user to leave the application.
        interAd.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        GetNewInterstitialAd();
    }
    void GetNewInterstitialAd()
    {

        AdRequest request = new AdRequest.Builder().Build();
        interAd.LoadAd(request);
    }



    public void ShowInterstitialAd(Action onCompleteAction)
    {
        Debug.Log("Show ad requested");
        // Only one pending callback is held, so a second request before the first completes
        // replaces it.
        OnAdComplete = onCompleteAction;

        if (interAd.IsLoaded())
        {
            interAd.Show();
        }
        else
        {
            // With no ad loaded, CallLater runs the callback at once, so callers are not left
            // waiting for a missing ad.
            CallLater();
        }
    }


    public void HandleOnInterAdLoaded(object sender, EventArgs args)
    {

    }

    public void HandleOnInterAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
    }

    public void HandleOnInterAdOpened(object sender, EventArgs args)
    {

    }

    public void HandleOnInterAdClosed(object sender, EventArgs args)
    {
        // The 0.4 second delay follows the close event; Invoke finds CallLater by name, so
        // renaming that method breaks this call.
        Invoke("CallLater", .4f);
    }

    void CallLater()
    {
        if (OnAdComplete != null)
        {
            // Cleared after running so a callback fires only once even if CallLater runs again.
            OnAdComplete();
            OnAdComplete = null;
        }
        // Requests the next ad on every run, whether or not one was shown.
        GetNewInterstitialAd();

    }

}
