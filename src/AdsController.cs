/*
 * Both counters are static, so they carry across scenes. Every call takes a continuation: it runs
 * at once, or is passed on to the ad result handler or to the rate popup.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsController : MonoBehaviour
{
    private static int rateLimit = 10;
    private static int rateCounter = 6;

    private void Awake()
    {
        // Until this runs, the limit is 2. After that the inspector value applies, which is 6 by
        // default.
        adsCountLimit = adsLimit;
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
    }

    private static int adsCountLimit = 2;
    private static int adCount = 4;

    public int adsLimit = 6;

    private static System.Action OnAdCompleteAction;

    public static void IncreaseAdCount(System.Action OnCompletion)
    {
        adCount++;

        // With adCount starting at 4 and a limit of 6, the second call shows an ad. The counter
        // resets as soon as Show is called, not when the ad ends.
        if (adCount >= adsCountLimit)
        {
            OnAdCompleteAction = OnCompletion;
            ShowUnityAd();
            adCount = 0;
        }
        else
        {
            OnCompletion?.Invoke();
        }
    }

    static void ShowUnityAd()
    {
        Advertisement.Show(new ShowOptions() { resultCallback = HandleShowResult });
    }

    static void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            Debug.Log("Video completed - Offer a reward to the player");
        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("Video was skipped - Do NOT reward the player");
        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");
        }

        OnAdCompleteAction?.Invoke();
    }

    public static void IncreaseRateCount(System.Action OnCompletion)
    {
        if (PlayerSavedData.GetGameRated())
        {
            OnCompletion?.Invoke();
            return;
        }

        rateCounter++;

        // The test is strictly greater. Starting from 6, the fifth call reaches 11 and prompts;
        // after the reset, every eleventh call prompts.
        if (rateCounter > rateLimit)
        {
            AppController.AskToRate(OnCompletion);
            rateCounter = 0;
        }
        else
        {
            OnCompletion?.Invoke();
        }
    }
}
