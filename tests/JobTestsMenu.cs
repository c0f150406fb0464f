// Job tests of the menu (J1-J5, J15-J17, J19): the host's menu scene played with its touches, waits and back key.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

/// <summary>
/// Every test begins with Reset, because the tests share PlayerPrefs, the loaded scenes and static
/// singletons such as AppController.Instance and PlayerSavedData.Instance. The assembly turns off
/// parallel test runs, so two tests never touch that state at once.
/// </summary>
public class JobTestsMenu
{
    /// <summary>
    /// Reads the player record straight from PlayerPrefs under playerKey instead of from
    /// PlayerSavedData.Instance. Asserts built on it therefore check what was actually written to
    /// the save.
    /// </summary>
    static PlayerData SavedPlayer()
    {
        return PlayerData.FromJson(null, PlayerPrefs.GetString(PlayerSavedData.playerKey));
    }

    /// <summary>
    /// Keeps the order of the names, so the result can be compared with an expected array position
    /// by position.
    /// </summary>
    static string[] Texts(params string[] names)
    {
        return names.Select(Text).ToArray();
    }

    [Fact]
    public void J1_StartReadsTheSaveAndOpensTheMainMenu()
    {
        // Unlike Reset(), this call is followed by the test registering and loading scene 0
        // itself. That order lets the saves below sit in PlayerPrefs before the first scene
        // starts.
        Reset(false);
        PlayerPrefs.SetString(PlayerSavedData.playerKey, new PlayerData(7, 1, "Ann") { sfxVolume = 0.3f, musicVolume = 0.6f }.ToJson());
        // The older garage holds only cars 0 and 1. After start-up the garage read back has three
        // entries, so the third was added with its locked flag.
        GarageData older = new GarageData();
        older.savedCarData.Add(0, new SavedCarData());
        older.savedCarData.Add(1, new SavedCarData());
        PlayerPrefs.SetString(PlayerSavedData.garageKey, older.ToJson());
        Scenes.Register();
        Engine.LoadScene(0);
        Play("wait 2.5");

        Assert.Equal(("MAIN_MENU", "Racer", "Ann", "7"), (Program.ScreenName(), AppController.Instance.currentCar.carName, Text("PlayerName"), Text("Coins")));
        Assert.Equal((0.3f, 0.6f), (Find<Slider>("EffectsVolume").value, Find<Slider>("MusicVolume").value));
        AudioSource music = Find<AudioSource>("MenuMusic");
        Assert.Equal(("title", true), (music.clip.name, music.isPlaying));
        // The menu music plays at a tenth of the saved music level: 0.6 here gives 0.06, and in
        // J16 a slider value of 0.5 gives 0.05.
        Assert.Equal(0.06f, music.volume, 4);
        // the car and track added since that save are in it now, locked as their assets say
        GarageData garage = GarageData.FromJson(null, PlayerPrefs.GetString(PlayerSavedData.garageKey));
        TrackHighscores tracks = TrackHighscores.FromJson(null, PlayerPrefs.GetString(PlayerSavedData.highscoreKey));
        Assert.Equal(new[] { false, false, true }, garage.savedCarData.Values.Select(c => c.locked));
        Assert.Equal(new[] { false, true }, tracks.trackTimes.Values.Select(t => t.trackLocked));
        // Curtain alpha 0 and an inactive Blackout show the opening fade has finished by 2.5
        // seconds.
        Assert.Equal((0f, false), (Find<CanvasGroup>("Curtain").alpha, Find<Blackout>("Blackout").gameObject.activeSelf));
        Assert.Equal(Color.green, Find<MeshRenderer>("Cube2").material.color);
    }

    [Fact]
    public void J2_ButtonsMoveBetweenScreensAndTheBackKeyReturnsThenQuits()
    {
        Reset();
        Play("wait 1");
        // On each screen the Title text and the TitleImage sprite name carry the same string.
        Assert.Equal(("MAIN_MENU", "Main menu", "Main menu"), (Program.ScreenName(), Text("Title"), Find<Image>("TitleImage").sprite.name));
        Play("Play", "wait 2");
        Assert.Equal(("SELECT_GAME", "Choose a mode", "Choose a mode"), (Program.ScreenName(), Text("Title"), Find<Image>("TitleImage").sprite.name));
        Assert.Equal((false, 1f), (Find<AnimatedElement>("MainElement").objectsToAnimate[0].gameObject.activeSelf, Find<AnimatedElement>("ModeElement").objectsToAnimate[0].localScale.x));
        Play("Arcade", "wait 3", "NextCar", "wait 1");
        // A fresh save starts on Rookie, and NextCar turns to Racer, whose Lock image is shown.
        Assert.Equal(("GARAGE", "Garage", "Racer", 1f, true), (Program.ScreenName(), Text("Title"), Text("InfoName"), Find<CanvasGroup>("CarTrackInfo").alpha, Find<Image>("Lock").gameObject.activeSelf));
        Play("back", "wait 2");
        // Going back clears the info name and hides the car panel again.
        Assert.Equal(("SELECT_GAME", "", 0f, false), (Program.ScreenName(), Text("InfoName"), Find<CanvasGroup>("CarTrackInfo").alpha, Find<Image>("Lock").gameObject.activeSelf));
        Play("back", "wait 2");
        Assert.Equal("MAIN_MENU", Program.ScreenName());
        // The back key on the main menu leaves the app, which shows as Engine.quit.
        Play("back");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void J3_TheChosenModeShowsItsRecordAndStarGoals()
    {
        Reset();
        // Saves a two-lap Chase record with two stars and a 9.25-second lap on track 0. The Chase
        // and Endless garages below read these values.
        PlayerSavedData.SaveTrackScoreData(0, new TrackScoreData { chaseLapRecord = 2, chaseStarRating = 2, lapTime = 9.25f });
        Play("wait 1", "Play", "wait 2", "Chase", "wait 3");
        PlayerStars stars = Find<PlayerStars>("TrackStars");
        Assert.Equal((GameType.CHASE, "GARAGE"), (AppController.currentGameData.gameType, Program.ScreenName()));
        // The record comes first, then the three star goals in lap counts 3, 2 and 1.
        Assert.Equal(new[] { "2", "3", "2", "1" }, Texts("TrackRecord", "StarGoal1", "StarGoal2", "StarGoal3"));
        Assert.True(stars.starsList.TrueForAll(s => s.transform.parent.gameObject.activeSelf));
        Play("back", "wait 2", "Endless", "wait 3");
        // Endless shows the lap time as m:ss:ff, so 9.25 seconds reads 0:09:25.
        Assert.Equal((GameType.ENDLESS, "Lap Record: \n0:09:25"), (AppController.currentGameData.gameType, Text("TrackRecord")));
        Assert.False(stars.starsList.Exists(s => s.transform.parent.gameObject.activeSelf));
    }

    [Fact]
    public void J4_TheGaragesTurnThroughTheCarsAndTheNewOneChoosesOnlyAnUnlockedCar()
    {
        Reset(false);
        Scenes.Register();
        Engine.LoadScene(0);
        GameObject older = new GameObject("OlderGarage");
        // The extra garage is built inactive so its three buttons are assigned before Unity's
        // Awake and OnEnable run on SetActive(true).
        older.SetActive(false);
        GarageController olderGarage = older.AddComponent<GarageController>();
        // Names each button so the Play steps below can press it by that name.
        Button Press(string name) => new GameObject(name, typeof(Button)).GetComponent<Button>();
        (olderGarage.next, olderGarage.previous, olderGarage.select) = (Press("OlderNext"), Press("OlderPrevious"), Press("OlderSelect"));
        older.SetActive(true);
        Play("wait 1", "Play", "wait 2", "Arcade", "wait 3");
        // Unlocks car 1 only after the garage is open, so the on-screen garage has to notice a
        // change made behind it.
        PlayerSavedData.UnlockCar(1);
        Transform circle = Find<PlayerGarage>("Garage").transform;
        Image speedBar = Find<PlayerGarageSlider>("MAX_SPEEDBar").fillImage;
        float angle = circle.eulerAngles.y;
        // The speed bar fill times five, rounded, gives the bar count: 2 for Rookie and 4 for
        // Rocket.
        Assert.Equal(("Rookie", 2f, false), (Text("InfoName"), System.MathF.Round(speedBar.fillAmount * 5), Find<Image>("Lock").gameObject.activeSelf));
        Play("PreviousCar", "wait 1");
        Assert.Equal(("Rocket", 4f, true), (Text("InfoName"), System.MathF.Round(speedBar.fillAmount * 5), Find<Image>("Lock").gameObject.activeSelf));
        // Three cars sit on the circle, so one turn is 120 degrees, checked within 1 degree.
        Assert.Equal(120f, Quaternion.Angle(Quaternion.Euler(0, angle, 0), circle.rotation), 1f);
        // Touch reports false here: the select button of the locked Rocket can't be pressed.
        Assert.False(Program.Touch("SelectCar"));

        Transform chosen = null;
        // OnCarSelected is static, so it is set to null again after use to keep it from firing in
        // later tests.
        GarageController.OnCarSelected = car => chosen = car;
        // the older garage turns on after it was closed mid-turn
        Play("OlderNext", "back", "wait 2", "Arcade", "wait 3", "OlderNext", "OlderSelect");
        GarageController.OnCarSelected = null;
        // The older garage's choice is saved as carID 2 and becomes the current car.
        Assert.Equal(("Rocket", 2, "Rocket"), (chosen.name, SavedPlayer().carID, AppController.Instance.currentCar.carName));

        // From Rocket, NextCar wraps round to Rookie (2 to 0). Selecting it saves carID 0 and
        // opens track choice.
        Play("NextCar", "wait 1", "SelectCar", "wait 3");
        Assert.Equal(("SELECT_TRACK", "Rookie", 0), (Program.ScreenName(), AppController.Instance.currentCar.carName, SavedPlayer().carID));
    }

    [Fact]
    public void J5_TrackChoiceShowsRecordsRefusesALockedTrackAndLoadsTheRace()
    {
        Reset();
        // Gives track 0 an arcade total of 14.5 seconds and two stars, which the track screen
        // shows as "0:14:50" and two marked stars.
        PlayerSavedData.SaveTrackScoreData(0, new TrackScoreData { totalArcadeTime = 14.5f, arcadeStarRating = 2 });
        ToTracks("Arcade");
        Assert.Equal(new[] { "Kidney", "Top Time: \n0:14:50", "0:20:00", "0:15:00", "0:12:50" }, Texts("InfoName", "TrackRecord", "StarGoal1", "StarGoal2", "StarGoal3"));
        Assert.Equal(2, Find<PlayerStars>("TrackStars").starsList.Count(s => s.isMarked));
        Image thumbnail = Find<GifFaker>("Thumbnail0").GetComponentInChildren<Image>();
        string frame = thumbnail.sprite.name;
        // Within 0.15 seconds the thumbnail moves on to another sprite frame.
        Play("wait 0.15");
        Assert.NotEqual(frame, thumbnail.sprite.name);
        Play("NextTrack", "wait 2");
        Assert.Equal(("Long Kidney", true), (Text("InfoName"), Find<Image>("Lock").gameObject.activeSelf));
        // Long Kidney is locked, so its select touch is refused.
        Assert.False(Program.Touch("SelectTrack"));
        Play("PreviousTrack", "wait 2", "SelectTrack");
        // The curtain is fully shown right after the select, before the race scene loads.
        Assert.Equal(1f, Find<CanvasGroup>("Curtain").alpha);
        Play("wait 2");
        Assert.Equal(("Race0", 0), (SceneManager.GetActiveScene().name, AppController.currentTrackID));
        Assert.NotNull(Object.FindObjectOfType<AnimatedGUIController>());
    }

    [Fact]
    public void J15_SharingOnTwitterSkipsTodaysInterstitials()
    {
        Reset();
        // Play returns the log it collected. The share opens a tweet link and marks today as
        // shared.
        Assert.Contains("OpenURL: https://twitter.com/intent/tweet?url=https%3A%2F%2Fplay.google.com%2F", Play("wait 1", "Twitter"));
        Assert.True(PlayerSavedData.WasSharedToday());
        int done = 0;
        string log = Output(() =>
        {
            // Three ad counts in a row all run their callbacks and log nothing, because of the
            // share.
            for (int i = 0; i < 3; i++) PopupController.Instance.IncreaseAdCount(() => done++);
        });
        Assert.Equal((3, ""), (done, log));
        // the share day is saved: a menu visit reads it back, and the next race asks for no interstitial
        Race(GameType.ARCADE);
        // Going to the menu from the pause screen reloads the save. The second race then checks
        // that the share day survived that reload.
        Play("Pause", "wait 1", "PauseMenu", "wait 4");
        Race(GameType.ARCADE);
        Assert.DoesNotContain("Show ad requested", Play("Pause", "wait 1", "Resume", "wait 4"));
    }

    [Fact]
    public void J16_OptionsSlidersChangeVolumesAtOnceAndAreSavedOnClose()
    {
        Reset();
        // Slider steps set a value directly: effects 0.2, music 0.5.
        Play("wait 1", "Play", "wait 2", "Options", "wait 2", "EffectsVolume 0.2", "MusicVolume 0.5");
        Assert.Equal(0.05f, Find<AudioSource>("MenuMusic").volume, 4);
        // While Options is still open the save keeps the old effects level of 0.75. The new levels
        // are written only when the screen closes.
        Assert.Equal(0.75f, SavedPlayer().sfxVolume);
        Play("Back", "wait 2");
        // The pool's first source now plays at 0.3 scaled by the new effects level: 0.3 × 0.2 =
        // 0.06.
        Assert.Equal(0.3f * 0.2f, AppController.Instance.audioList[0].volume, 4);
        Assert.Equal(("SELECT_GAME", 0.2f, 0.5f), (Program.ScreenName(), SavedPlayer().sfxVolume, SavedPlayer().musicVolume));
    }

    [Fact]
    public void J17_EraseDataWipesTheSaveAndQuitsSoTheNextStartIsAFirstRun()
    {
        Reset();
        // Coins and an unlocked track give EraseData something to remove.
        PlayerSavedData.AddCoins(30);
        PlayerSavedData.UnlockTrack(1);
        Play("wait 1", "Play", "wait 2", "Options", "wait 2", "EraseData");
        Assert.True(Engine.quit);

        bool firstRun = false;
        // The handler is attached before the restart and removed after it, since OnNewDataCreated
        // is a static event that would otherwise outlive this test.
        System.Action mark = () => firstRun = true;
        PlayerSavedData.OnNewDataCreated += mark;
        Engine.Reset();
        // Engine.Reset clears the world, so PlayerPrefs is pointed back at this test's prefs file
        // before the restart reads it.
        PlayerPrefs.filePath = prefsPath;
        Scenes.Register();
        Engine.LoadScene(0);
        Play("wait 1");
        PlayerSavedData.OnNewDataCreated -= mark;
        // A first run shows 0 coins and Long Kidney locked again.
        Assert.Equal((true, "0", true), (firstRun, Text("Coins"), PlayerSavedData.Instance.trackHighscores.GetTrackScore(1).trackLocked));
    }

    [Fact]
    public void J19_PlayerDataCallsKeepCoinsNameRatingStarsAndTheCloudSave()
    {
        Reset();
        Find<UICoins>("Coins").AddCoins();
        // The 3.5-second waits give the coin text time to reach its new value before it is read.
        Play("wait 3.5");
        // RemoveCoins returns the balance left: 30 − 5 = 25.
        Assert.Equal(("30", 25), (Text("Coins"), PlayerSavedData.RemoveCoins(5)));
        // With 25 coins, HasCoins(24) is true but HasCoins(25) is false.
        Assert.Equal((true, false), (PlayerSavedData.HasCoins(24), PlayerSavedData.HasCoins(25)));
        PlayerSavedData.AddCoins(40);
        Play("wait 3.5");
        string added = Text("Coins");
        PlayerSavedData.RemoveCoins(15);
        Play("wait 3.5");
        // 25 + 40 = 65 is shown, then 65 − 15 = 50.
        Assert.Equal(("65", "50"), (added, Text("Coins")));
        PlayerSavedData.ChangeName("Ann");
        PlayerSavedData.SetGameRated(true);
        PlayerSavedData.SaveTrackScoreData(1, new TrackScoreData { arcadeStarRating = 2, lapTime = 9.25f });
        // A 9.25-second lap formats as "0:09:25", and track 1's two stars make the arcade star
        // total 2.
        Assert.Equal(("Ann", true, 2, "0:09:25"), (Text("PlayerName"), PlayerSavedData.GetGameRated(), PlayerSavedData.GetTotalArcadeStars(), PlayerSavedData.GetLapTimeString(1)));
        Assert.Equal(new[] { "Racer", "Rocket" }, PlayerSavedData.GetLockedCars().Select(c => c.carName));

        // The cloud string is taken before the changes below. Loading it brings back 50 coins, two
        // stars and car 1 locked, which undoes the added coins, the unlock and track 0's three
        // stars.
        string cloud = PlayerSavedData.SaveGPGData();
        PlayerSavedData.AddCoins(100);
        PlayerSavedData.UnlockCar(1);
        PlayerSavedData.SaveTrackScoreData(0, new TrackScoreData { arcadeStarRating = 3 });
        PlayerSavedData.LoadGPGData(cloud, new List<int> { 0, 1, 2 }, new List<int> { 0, 1 });
        PlayerSavedData save = PlayerSavedData.Instance;
        Assert.Equal((50, "Ann", true, 2), (save.currentPlayerData.coinAmmount, save.currentPlayerData.playerName, save.currentPlayerData.ratedApp, save.trackHighscores.GetTotalArcadeStars()));
        Assert.True(save.IsCarLocked(1));

        Assert.Equal(("Rocket", "Rookie", GameType.CHASE), (AppController.GetCarData(2).carName, AppController.GetCurrentCarData().carName, AppController.GetGameFromContainer(GameType.CHASE).gameType));
        // Track 0's goals are 20, 15 and 12.5 seconds. A 14-second time beats the first two only,
        // so it earns 2 stars.
        Assert.Equal(2, AppController.Instance.trackContainer.GetTrackDataFromID(0).GetTrackStarAmountFromTime(14f));
    }
}
