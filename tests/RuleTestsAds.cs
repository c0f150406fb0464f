// Rules of the ad and rate counters: an interstitial asked for every Nth action (none loads here, so the game goes
// on), none on a day the game was shared, and the rate prompt every Nth action holding the action until answered.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class RuleTestsAds
{
    [Fact]
    public void PopupControllerAsksForAnAdAndARatingEveryNthAction()
    {
        TestWorld.Reset();
        PopupController popups = PopupController.Instance;
        CanvasGroup rate = RateUsPopup.Instance.myCG;
        int done = 0;
        int Act()
        {
            popups.IncreaseActionCount(() => done++);
            return popups.adsCounter;
        }
        // starts at 4 of 6 ads and 6 of 10 rates: the 2nd action asks for an ad, the 4th for a rating
        Assert.Equal(new[] { 5, 0, 1, 2 }, new[] { Act(), Act(), Act(), Act() });
        Assert.Equal((3, true), (done, rate.blocksRaycasts));
        Engine.RunFor(0.5f);
        Assert.True(Program.Touch("RateLater"));
        Engine.RunFor(1f);
        Assert.Equal((4, false, 0), (done, rate.blocksRaycasts, popups.rateCounter));

        PlayerSavedData.SaveShareData();
        Assert.Equal(new[] { 3, 4, 5, 6, 7, 8 }, new[] { Act(), Act(), Act(), Act(), Act(), Act() });
        Assert.Equal(10, done);
    }

    [Fact]
    public void RatePromptStopsAfterNever()
    {
        TestWorld.Reset();
        int done = 0;
        for (int i = 0; i < 4; i++) PopupController.Instance.IncreaseActionCount(() => done++);
        Engine.RunFor(0.5f);
        Assert.True(Program.Touch("RateNever"));
        Engine.RunFor(1f);
        for (int i = 0; i < 12; i++) PopupController.Instance.IncreaseActionCount(() => done++);
        Assert.Equal((16, false), (done, RateUsPopup.Instance.myCG.blocksRaycasts));
    }

    [Fact]
    public void AdsControllerCountsAdsAndRatesAcrossScenes()
    {
        TestWorld.Reset();
        new GameObject("Ads").AddComponent<AdsController>();
        CanvasGroup rate = AppController.Instance.popup.cg;
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        int done = 0, calls = 0, ads = 0;
        bool AdShown()
        {
            int seen = ads;
            ads = log.ToString().Split("Video failed to show").Length - 1;
            return ads > seen;
        }
        int CallsTo(Func<bool> shown, Action call)
        {
            for (int i = 1; i <= 30; i++)
            {
                calls++;
                call();
                if (shown()) return i;
            }
            return 0;
        }
        Action ad = () => AdsController.IncreaseAdCount(() => done++);
        Action ask = () => AdsController.IncreaseRateCount(() => done++);
        Console.SetOut(log);
        try
        {
            // the ad stand-in reports Failed at once, so every call goes on
            Assert.InRange(CallsTo(AdShown, ad), 1, 6);
            Assert.Equal((6, 6), (CallsTo(AdShown, ad), CallsTo(AdShown, ad)));
            Assert.Equal(calls, done);
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.InRange(CallsTo(() => rate.blocksRaycasts, ask), 1, 11);
        Assert.Equal(calls - 1, done);
        Engine.RunFor(0.5f);
        Assert.True(Program.Touch("SocialLater"));
        Engine.RunFor(1f);
        Assert.Equal((calls, false), (done, rate.blocksRaycasts));
        PlayerSavedData.SetGameRated(true);
        Assert.Equal(0, CallsTo(() => rate.blocksRaycasts, ask));
        PlayerSavedData.SetGameRated(false);
        Assert.Equal(11, CallsTo(() => rate.blocksRaycasts, ask));
    }
}
