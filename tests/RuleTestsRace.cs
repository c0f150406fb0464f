// Rules of a race in the host's race scene: star limits running down with time and laps, records kept only
// when better, and the unlocks after the results.
using UnityEngine;
using Xunit;
using static TestWorld;

public class RuleTestsRace
{
    static TrackScoreData Saved()
    {
        // Track 0's score as saved.
        return PlayerSavedData.GetTrackScoreData(0);
    }

    [Fact]
    public void ArcadeStarsRunDownWithRaceTimeAndOnlyAFasterRaceIsKept()
    {
        Reset();
        // Star limits are 3, 2 and 1 s: under 1 s gives three stars, under 2 gives two, under 3
        // gives one, and anything else none.
        AppController.Instance.trackContainer.tracksList[0].trackTimes = new[] { 3f, 2f, 1f };
        AnimatedGUIController gui = Race(GameType.ARCADE);
        AnimatedRaceInfoController info = gui.raceInfo;
        Engine.RunFor(0.9f);
        Assert.Equal(3, info.currentStarRating);
        // The first lap does not stop the clock: 1.2 s gives two stars, 2.2 gives one, 3.7 none.
        Lap(gui.game.GetHumanPlayer());
        Engine.RunFor(0.3f);
        Assert.Equal(2, info.currentStarRating);
        Engine.RunFor(1f);
        Assert.Equal(1, info.currentStarRating);
        Engine.RunFor(1.5f);
        Assert.Equal(0, info.currentStarRating);
        Lap(gui.game.GetHumanPlayer());
        // The second lap ends the race, saving the total of 3.7 with 0 stars.
        Near((3.7f, 0), Saved());

        gui = Race(GameType.ARCADE);
        Engine.RunFor(0.4f);
        Lap(gui.game.GetHumanPlayer());
        Engine.RunFor(0.4f);
        Lap(gui.game.GetHumanPlayer());
        // A race of 0.8 earns three stars and replaces the record.
        Near((0.8f, 3), Saved());
        Assert.True(gui.raceInfo.modeRecord);

        gui = Race(GameType.ARCADE);
        Engine.RunFor(0.7f);
        Lap(gui.game.GetHumanPlayer());
        Engine.RunFor(0.7f);
        Lap(gui.game.GetHumanPlayer());
        // 1.4 is slower, so 0.8 and three stars stay and modeRecord is false.
        Near((0.8f, 3), Saved());
        Assert.False(gui.raceInfo.modeRecord);
    }

    [Fact]
    public void ChaseStarsRunDownWithLapsAndOnlyFewerLapsAreKept()
    {
        Reset();
        int[] Chase(params bool[] humanLaps)
        {
            AnimatedGUIController gui = Race(GameType.CHASE);
            // The cast to Game gives access to GetAIPlayer.
            foreach (bool human in humanLaps) Lap(human ? gui.game.GetHumanPlayer() : ((Game)gui.game).GetAIPlayer());
            // Returns the live stars, the saved lap record, the saved chase stars, and 1 when this
            // race set a mode record.
            return new[] { gui.raceInfo.currentStarRating, Saved().chaseLapRecord, Saved().chaseStarRating, gui.raceInfo.modeRecord ? 1 : 0 };
        }
        // chaseLapLimit { 3, 2, 1 }: one star lost at the first, second and third lap; the enemy ends it at lap 4
        Assert.Equal(new[] { 1, 3, 1, 1 }, Chase(false, true, false, true, true));
        // The same laps again set no record.
        Assert.Equal(new[] { 1, 3, 1, 0 }, Chase(false, true, false, true, true));
        // The enemy's fourth lap ends the race with no stars, and the saved 3 laps and 1 star
        // stay.
        Assert.Equal(new[] { 0, 3, 1, 0 }, Chase(false, true, false, true, false, true, false));
        // Two human laps against one enemy lap give 2 stars and a new record of 2 laps.
        Assert.Equal(new[] { 2, 2, 2, 1 }, Chase(false, true, true));
    }

    [Fact]
    public void LapRecordIsKeptOnlyWhenFaster()
    {
        Reset();
        AnimatedGUIController gui = Race(GameType.ENDLESS);
        float[] laps = { 1f, 1.5f, 0.5f };
        float[] kept = { 1f, 1f, 0.5f };
        for (int i = 0; i < laps.Length; i++)
        {
            Engine.RunFor(laps[i]);
            Lap(gui.game.GetHumanPlayer());
            // The 1.5 lap is slower, so 1 stays; 0.05 allows for frame steps.
            Assert.Equal(kept[i], Saved().lapTime, 0.05f);
        }

        gui = Race(GameType.ENDLESS);
        Engine.RunFor(0.7f);
        Lap(gui.game.GetHumanPlayer());
        Assert.Equal(0.5f, Saved().lapTime, 0.05f);
        // 0.7 is slower than the saved 0.5, so it sets no lap record.
        Assert.False(gui.raceInfo.lapRecord);
    }

    [Fact]
    public void EnemyReachingTheChaseLimitLosesTheChase()
    {
        Reset();
        AnimatedGUIController gui = Race(GameType.CHASE);
        for (int i = 0; i < 4; i++) Lap(((Game)gui.game).GetAIPlayer());
        Assert.Equal("You lost", gui.resultText.text);
    }

    [Fact]
    public void UnlocksComeCarsFirstOneAtATimeUpToTheStarTotal()
    {
        Reset();
        // A race of about 0.1 s is under 22 but not under 0.001, so it earns two stars.
        AppController.Instance.trackContainer.tracksList[0].trackTimes = new[] { 30f, 22f, 0.001f };
        AppController.Instance.playerCars[1].unlockValue = 3;
        AppController.Instance.playerCars[2].unlockValue = 1;
        AnimatedGUIController gui = Race(GameType.ARCADE);
        Engine.RunFor(0.1f);
        Lap(gui.game.GetHumanPlayer());
        Lap(gui.game.GetHumanPlayer());
        UnlockedPopupController popup = Object.FindObjectOfType<UnlockedPopupController>();
        PlayerSavedData save = PlayerSavedData.Instance;
        string Shown()
        {
            // The 12 s give the popup time to show before it is checked.
            Engine.RunFor(12f);
            return popup.background.gameObject.activeSelf ? popup.nameText.text : "none";
        }
        // two arcade stars: car 2 (price 1) and then track 1 (price 2) unlock, car 1 (price 3) stays locked
        Assert.Equal("Rocket", Shown());
        Assert.Equal((false, true), (save.currentGarageData.GetCar(2).locked, save.trackHighscores.GetTrackScore(1).trackLocked));
        Assert.True(Program.Touch("CloseUnlock"));
        Assert.Equal("Long Kidney", Shown());
        Assert.False(save.trackHighscores.GetTrackScore(1).trackLocked);
        Assert.True(Program.Touch("CloseUnlock"));
        Assert.Equal("none", Shown());
        // Car 1 costs 3, more than the two stars, so it stays locked.
        Assert.True(save.currentGarageData.GetCar(1).locked);
        Assert.True(gui.raceResults.resultsButtons.TrueForAll(b => b.interactable));
    }

    static void Near((float time, int stars) expected, TrackScoreData saved)
    {
        // The time must match to within 0.1 and the stars exactly.
        Assert.Equal(expected.time, saved.totalArcadeTime, 0.1f);
        Assert.Equal(expected.stars, saved.arcadeStarRating);
    }
}
