// Rules of the saved data: stars for a time, record checks, and highscores and the garage kept through
// JsonUtility and PlayerPrefs across starts.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RuleTestsSave
{
    [Fact]
    public void StarsAndRecordsCountOnlyWhenStrictlyBetter()
    {
        RaceTrackData track = ScriptableObject.CreateInstance<RaceTrackData>();
        track.trackTimes = new[] { 30f, 22f, 16f };
        // Stars come only for a time strictly under a limit: 16 equals a limit and gets 2, and 30
        // equals a limit and gets 0.
        Assert.Equal(new[] { 3, 2, 2, 1, 0 }, System.Array.ConvertAll(new[] { 15.9f, 16f, 21.9f, 29.9f, 30f }, track.GetTrackStarAmountFromTime));

        TrackScoreData score = new TrackScoreData();
        // A fresh score takes its first time as a record. An equal or slower time is not a record;
        // a faster one is. Laps follow the same rule.
        Assert.Equal(new[] { true, false, false, true }, System.Array.ConvertAll(new[] { 20f, 20f, 25f, 19f }, score.CheckForArcadeRecord));
        Assert.Equal(new[] { true, false, false, true }, System.Array.ConvertAll(new[] { 9f, 9f, 10f, 8f }, score.CheckForLapRecord));
        // The kept values are the last records, 19 and 8.
        Assert.Equal((19f, 8f), (score.totalArcadeTime, score.lapTime));

        // The first chase sets both records. The same laps with a faster time give only a time
        // record. Fewer laps with an equal time give a lap record but no time record.
        Assert.Equal((true, true), (score.CheckForChaseRecord(3, 40f, out bool timeRecord), timeRecord));
        Assert.Equal((false, true), (score.CheckForChaseRecord(3, 35f, out timeRecord), timeRecord));
        Assert.Equal((true, false), (score.CheckForChaseRecord(2, 35f, out timeRecord), timeRecord));
        Assert.Equal((2, 35f), (score.chaseLapRecord, score.totalChaseTime));
    }

    [Fact]
    public void HighscoresAndGarageSurviveTheNextStart()
    {
        TestWorld.Reset();
        PlayerSavedData.UnlockCar(1);
        PlayerSavedData.UnlockTrack(1);
        PlayerSavedData.SaveTrackScoreData(0, new TrackScoreData { totalArcadeTime = 20.5f, arcadeStarRating = 2, lapTime = 9.25f, chaseLapRecord = 3, chaseStarRating = 1 });
        PlayerSavedData.AddCoins(40);
        PlayerSavedData.ChangeCar(1);
        // PlayerPrefs.Save writes the prefs file before the reload.
        PlayerPrefs.Save();

        // the next start reads the file; an older save without car 2 and track 1 gets them as their assets say
        PlayerPrefs.filePath = TestWorld.prefsPath;
        // The first load knows only cars 0 and 1 and track 0; the second also lists car 2 and
        // track 1, which the save lacks.
        PlayerSavedData.LoadData(new List<int> { 0, 1 }, new List<int> { 0 });
        PlayerSavedData.LoadData(new List<int> { 0, 1, 2 }, new List<int> { 0, 1 });
        PlayerSavedData save = PlayerSavedData.Instance;
        TrackScoreData kept = save.trackHighscores.GetTrackScore(0), added = save.trackHighscores.GetTrackScore(1);
        Assert.Equal((20.5f, 2, 9.25f, 3, 1), (kept.totalArcadeTime, kept.arcadeStarRating, kept.lapTime, kept.chaseLapRecord, kept.chaseStarRating));
        // A track new to the save starts locked, with an infinite lap time and int.MaxValue as its
        // chase record.
        Assert.Equal((true, float.PositiveInfinity, int.MaxValue), (added.trackLocked, added.lapTime, added.chaseLapRecord));
        Assert.Equal((false, false, true), (save.currentGarageData.GetCar(0).locked, save.currentGarageData.GetCar(1).locked, save.currentGarageData.GetCar(2).locked));
        Assert.Equal((40, 1), (save.currentPlayerData.coinAmmount, save.currentPlayerData.carID));
        // Only track 0's two stars count.
        Assert.Equal(2, PlayerSavedData.GetTotalArcadeStars());

        // look-ups go by id, whatever ids the assets use, and a copied score keeps its lock
        GarageData garage = new GarageData();
        // The id is 5, with no lower ids present.
        garage.savedCarData.Add(5, new SavedCarData(true));
        TrackHighscores highscores = new TrackHighscores();
        highscores.trackTimes.Add(1, new TrackScoreData(true) { arcadeStarRating = 2 });
        highscores.trackTimes.Add(2, new TrackScoreData { arcadeStarRating = 1 });
        // Locked tracks' stars count too, so 2 + 1 = 3, and the copy keeps the lock.
        Assert.Equal((true, 3, true), (garage.GetCar(5).locked, highscores.GetTotalArcadeStars(), new TrackScoreData(highscores.GetTrackScore(1)).trackLocked));
    }
}
