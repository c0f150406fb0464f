// Job tests of the races (J6-J14, J18): the host's race scenes reached from the menu or loaded at once, driven by
// the touch held and released, with the game's own buttons.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

/// <summary>
/// Races start either through the menu (ToTracks, then SelectTrack) or at once through Race. A
/// Random.InitState call before the race makes its random draws repeat, so timings and AI behaviour
/// match from run to run.
/// </summary>
public class JobTestsRace
{
    /// <summary>
    /// Returns null until a race scene with the race GUI is loaded.
    /// </summary>
    static AnimatedGUIController Gui()
    {
        return Object.FindObjectOfType<AnimatedGUIController>();
    }

    /// <summary>
    /// The human car comes from game.GetHumanPlayer. The computer car comes through a cast to Game
    /// and GetAIPlayer.
    /// </summary>
    static Car Car(AnimatedGUIController gui, bool human = true)
    {
        return (human ? gui.game.GetHumanPlayer() : ((Game)gui.game).GetAIPlayer()).car;
    }

    [Fact]
    public void J6_TheRaceSceneJoinsBothCarsCirclesTheCameraAndCountsDown()
    {
        Reset();
        ToTracks("Arcade");
        // The seed is set before SelectTrack so the race scene's draws start from it.
        Random.InitState(6);
        Play("SelectTrack", "wait 3");
        AnimatedGUIController gui = Gui();
        Car human = Car(gui), ai = Car(gui, false);
        Transform camera = Camera.main.transform;
        // During the countdown the camera hangs under Camera Anchor and follows the human motor.
        // Each car drives its own polyline.
        Assert.Equal(("PlayerCar", "AiCar", "Camera Anchor"), (human.name, ai.name, camera.parent.name));
        Assert.Same(human.motor, camera.GetComponent<CameraCarFollow>().vc);
        Assert.NotSame(human.motor.polyline, ai.motor.polyline);
        foreach (Car car in new[] { human, ai })
        {
            // In each car the body's joint is tied to the motor's Rigidbody.
            Assert.Same(car.motor.GetComponent<Rigidbody>(), car.body.GetComponent<ConfigurableJoint>().connectedBody);
        }

        List<string> seen = new List<string>();
        // Runs one frame at a time until the lap text reads 1. The 30-second cap of game time
        // makes a stuck countdown fail instead of looping forever.
        while (Text("Lap") != "1" && Time.time < 30)
        {
            Engine.RunFrame();
            IEnumerable<string> sounds = AppController.Instance.audioList.Where(a => a.isPlaying).Select(a => a.clip.name);
            // Adds each countdown sprite and playing clip name the first time it appears. The
            // sprite is placed ahead of the sounds, so each number image comes before its spoken
            // count.
            seen.AddRange(sounds.Prepend(gui.countdown.countdownImage.sprite?.name).Where(s => s != null && !seen.Contains(s)).Distinct());
        }
        Assert.Equal(new[] { "3", "three", "2", "two", "1", "one", "Go", "go" }, seen);
        Assert.True(Find<Button>("Pause").IsInteractable());
        Play("wait 2");
        // After the countdown the camera leaves the anchor and stays 5 to 8 units from the human
        // car, while the computer car has already driven more than 5.
        Assert.Null(camera.parent);
        Assert.InRange(Vector3.Distance(camera.position, human.motor.transform.position), 5f, 8f);
        Assert.True(ai.motor.distance > 5);
    }

    [Fact]
    public void J7_AnArcadeRaceWithTheTouchHeldEndsInResultsARecordAndStars()
    {
        Reset();
        ToTracks("Arcade");
        Random.InitState(7);
        // The touch is held from 10 seconds in, after the countdown, until the race ends.
        Play("SelectTrack", "wait 10", "hold");
        AnimatedGUIController gui = Gui();
        AnimatedRaceInfoController info = gui.raceInfo;
        MotorController_2 ai = Car(gui, false).motor;
        HashSet<string> seen = new HashSet<string>();
        // The 60-second cap stops the loop if the race never leaves the GAME screen.
        while (Program.ScreenName() == "GAME" && Time.time < 60)
        {
            Engine.RunFrame();
            string lap = Text("Lap");
            seen.Add("lap " + lap);
            seen.Add("stars " + info.currentStarRating);
            // AI braking counts only on laps 1 and 2, when it is not accelerating yet moves faster
            // than 10.
            if ((lap == "1" || lap == "2") && !ai.isAccelerating && ai.velocity > 10) seen.Add("ai brakes");
        }
        Play("wait 8");
        Assert.Superset(new HashSet<string> { "lap 1", "lap 2", "stars 3", "stars 2", "ai brakes" }, seen);
        // The computer car wins, but the human's time is still a new record.
        Assert.Equal(("END_RESULTS", "You Lost!", "New Record: "), (Program.ScreenName(), Text("ResultsText"), Text("ModeResultInfo")));
        // The result shows total time as m:ss:ff, so 14.5 seconds would read 0:14:50.
        Assert.Equal(System.TimeSpan.FromSeconds(info.totalTime).ToString(@"m\:ss\:ff"), Text("ModeResultValue"));
        Assert.Equal(2, gui.raceResults.starsController.starsList.Count(s => s.isMarked));
        Assert.StartsWith("Only ", Text("Motivation"));
        TrackScoreData saved = TrackHighscores.FromJson(null, PlayerPrefs.GetString(PlayerSavedData.highscoreKey)).GetTrackScore(0);
        Assert.Equal((info.totalTime, 2), (saved.totalArcadeTime, saved.arcadeStarRating));
    }

    [Fact]
    public void J8_AChaseIsWonByCatchingTheComputerCarThatStartedEarly()
    {
        Reset();
        ToTracks("Chase");
        Random.InitState(8);
        Play("SelectTrack", "wait 10");
        AnimatedGUIController gui = Gui();
        MotorController_2 motor = Car(gui).motor;
        // The human starts at distance 0, while the computer car is already 20 to 50 along.
        Assert.Equal(0f, motor.distance);
        Assert.InRange(Car(gui, false).motor.distance, 20f, 50f);
        // a careful driver: holds the touch but lets go for the crest when faster than 12
        Output(() =>
        {
            while (Program.ScreenName() == "GAME" && Time.time < 90)
            {
                Polyline lane = motor.polyline;
                // Looks 5 units ahead on the lane. The lookup is capped just below totalLength so
                // it stays on the lane near the end of a lap.
                RouteFlag ahead = lane.GetSegmentAtDistance(Mathf.Min(motor.polylineSegmentPosition.distance + 5, lane.totalLength - 0.01f)).flag;
                bool crest = motor.flag == RouteFlag.ElevationUp || ahead == RouteFlag.ElevationUp;
                // One Run call per loop pass either holds the touch or releases it. The Output
                // wrapper keeps the loop's log out of the test output.
                Program.Run(crest && motor.velocity > 12 ? "release" : "hold");
            }
        });
        Play("wait 6");
        AnimatedRaceInfoController info = gui.raceInfo;
        TrackScoreData saved = PlayerSavedData.GetTrackScoreData(0);
        Assert.Equal(("You won!", "Winner!", "New Lap Count: "), (gui.resultText.text, Text("ResultsText"), Text("ModeResultInfo")));
        Assert.InRange(info.currentLap, 2, 3);
        // The laps driven and the star rating are saved as the Chase record.
        Assert.Equal((info.currentLap, info.currentStarRating), (saved.chaseLapRecord, saved.chaseStarRating));
        Assert.Equal(info.currentStarRating, gui.raceResults.starsController.starsList.Count(s => s.isMarked));
    }

    [Fact]
    public void J9_EndlessTimesLapsReplaysTheBestAsAGhostAndFinishes()
    {
        Reset();
        ToTracks("Endless");
        Random.InitState(9);
        Play("SelectTrack", "wait 10", "hold", "wait 12");
        AnimatedGUIController gui = Gui();
        // The replay of the best lap runs as a cloned ghost car. It is active and keeps moving
        // half a second later.
        Transform ghost = Find<Transform>("CarGhost(Clone)");
        Vector3 at = ghost.position;
        Play("wait 0.5");
        Assert.True(ghost.gameObject.activeSelf);
        Assert.NotEqual(at, ghost.position);
        // The best lap shown in the race is the lap time that was saved.
        Assert.Equal(gui.raceInfo.bestLapTime, PlayerSavedData.GetTrackScoreData(0).lapTime);
        Play("Finish", "wait 10");
        Assert.Equal(new[] { "END_RESULTS", "Winner!", "New Lap Record: ", "Wow, a new record? Daaaayum!" }, new[] { Program.ScreenName(), Text("ResultsText"), Text("LapResultInfo"), Text("Motivation") });
    }

    [Fact]
    public void J10_TooFastOverTheCrestTheBodyFliesOffAndComesBackAsAGhost()
    {
        Reset();
        Random.InitState(10);
        Car car = Car(Race(GameType.ARCADE));
        Play("hold");
        while (!car.body.offTrack && Time.time < 60) Engine.RunFrame();
        // At the moment the body leaves, the car is on a rising crest, the motor is stopped, the
        // body falls under gravity and its joint is gone.
        Assert.Equal((RouteFlag.ElevationUp, 0f, true), (car.motor.flag, car.motor.velocity, car.body.myRigid.useGravity));
        Assert.Null(car.body.GetComponent<ConfigurableJoint>());
        Play("wait 0.5");
        Assert.True(Vector3.Distance(car.body.transform.position, car.motor.transform.position) > 0.5f);
        Assert.Equal(0f, car.motor.velocity);
        Play("wait 1");
        // One and a half seconds after leaving, the body is back as a ghost on the Ghost layer,
        // joined to the motor again and moving. 2.5 seconds later it is a normal car once more.
        Assert.Equal((false, true, Layers.Ghost), (car.body.offTrack, car.body.GetGhostStatus(), car.body.gameObject.layer));
        Assert.Same(car.motor.GetComponent<Rigidbody>(), car.body.GetComponent<ConfigurableJoint>().connectedBody);
        Assert.True(car.motor.velocity > 0);
        Play("wait 2.5");
        Assert.Equal((false, Layers.Car), (car.body.GetGhostStatus(), car.body.gameObject.layer));
    }

    [Fact]
    public void J11_PauseResumeRestartAndTheAppGoingToTheBackground()
    {
        Reset();
        Random.InitState(11);
        AnimatedGUIController gui = Race(GameType.ARCADE);
        MotorController_2 motor = Car(gui).motor;
        Play("hold", "wait 1");
        // In the background no distance is gained.
        Play("background");
        float distance = motor.distance;
        Play("wait 1");
        // Distance stays the same while the app is in the background.
        Assert.Equal(distance, motor.distance);
        Play("foreground");
        Play("wait 4.5");
        // After foreground plus 4.5 seconds the car has moved on.
        Assert.True(motor.distance > distance);

        Play("Pause", "wait 1");
        string time = Text("ModeValue");
        distance = motor.distance;
        Play("wait 1");
        // While paused, both the mode value text and the distance stay put.
        Assert.Equal(("PAUSE", time, distance), (Program.ScreenName(), Text("ModeValue"), motor.distance));
        Play("Resume", "wait 2");
        // Two seconds after Resume the car still hasn't moved. Three seconds after that it has.
        Assert.Equal(("GAME", distance), (Program.ScreenName(), motor.distance));
        Play("wait 3");
        Assert.True(motor.distance > distance);
        // the app going to the background after a resume
        Play("background");
        distance = motor.distance;
        Play("wait 1");
        Assert.Equal(distance, motor.distance);
        Play("foreground");
        Play("wait 4.5", "release", "Pause", "wait 1", "PauseRestart", "wait 8");
        // Restart puts the motor back at segment distance 0 on lap 1, and holding the touch drives
        // it again.
        Assert.Equal(("GAME", 0f, "1"), (Program.ScreenName(), motor.polylineSegmentPosition.distance, Text("Lap")));
        Play("hold", "wait 1");
        Assert.True(motor.velocity > 0);
    }

    [Fact]
    public void J12_ThePauseMenuLeadsBackToTheMenuWhichReadsTheSaveAgain()
    {
        Reset();
        AppController app = AppController.Instance;
        Race(GameType.ARCADE);
        PlayerSavedData.AddCoins(5);
        PlayerData before = PlayerSavedData.Instance.currentPlayerData;
        Play("Pause", "wait 1", "PauseMenu", "wait 4");
        Assert.Equal(("UITest", "MAIN_MENU", "5"), (SceneManager.GetActiveScene().name, Program.ScreenName(), Text("Coins")));
        // Loading the menu keeps the same single AppController, yet the player data object is
        // replaced, so the save was read again and shows the 5 coins.
        Assert.Same(app, Object.FindObjectsOfType<AppController>().Single());
        Assert.NotSame(before, PlayerSavedData.Instance.currentPlayerData);
        Play("Play", "wait 2");
        Assert.Equal("SELECT_GAME", Program.ScreenName());
    }

    [Fact]
    public void J13_AStarTotalAtAPriceUnlocksSavesAndShowsEachInTurn()
    {
        Reset();
        // Three stars on track 0 set up the star total that the two laps below complete.
        PlayerSavedData.SaveTrackScoreData(0, new TrackScoreData { totalArcadeTime = 5f, arcadeStarRating = 3 });
        AnimatedGUIController gui = Race(GameType.ARCADE);
        Lap(gui.game.GetHumanPlayer());
        Lap(gui.game.GetHumanPlayer());
        Play("wait 10");
        GarageData Garage() => GarageData.FromJson(null, PlayerPrefs.GetString(PlayerSavedData.garageKey));
        Assert.Equal(("You've just unlocked a new car", "Racer"), (Text("UnlockInfo"), Text("UnlockName")));
        // Each unlock is saved as its popup is shown. Racer is unlocked while Rocket waits for the
        // next close.
        Assert.Equal((false, true), (Garage().GetCar(1).locked, Garage().GetCar(2).locked));
        // The results menu can't be pressed while an unlock popup is up. It can be pressed once
        // all three are closed.
        Assert.False(Program.Touch("ResultsMenu"));
        Play("CloseUnlock", "wait 2");
        Assert.Equal(("Rocket", false), (Text("UnlockName"), Garage().GetCar(2).locked));
        Play("CloseUnlock", "wait 2");
        Assert.Equal(("You've just unlocked a new track", "Long Kidney"), (Text("UnlockInfo"), Text("UnlockName")));
        Assert.False(TrackHighscores.FromJson(null, PlayerPrefs.GetString(PlayerSavedData.highscoreKey)).GetTrackScore(1).trackLocked);
        Play("CloseUnlock", "wait 2");
        Assert.False(gui.raceResults.unlockedController.background.gameObject.activeSelf);
        Assert.True(Program.Touch("ResultsMenu"));
    }

    [Fact]
    public void J14_EveryFewActionsAnAdIsAskedForAndTheRatePromptHoldsTheGameUntilAnswered()
    {
        Reset();
        Random.InitState(14);
        MotorController_2 motor = Car(Race(GameType.ARCADE)).motor;
        // One action is a pause and resume. The three logs show an ad asked for on the second
        // action only, and a banner on the first.
        string[] action = { "Pause", "wait 1", "Resume", "wait 5" };
        string[] logs = { Play(action), Play(action), Play(action) };
        Assert.Equal(new[] { false, true, false }, logs.Select(log => log.Contains("Show ad requested")));
        Assert.Contains("Banner shown", logs[0]);
        Assert.False(motor.paused);
        Play(action);
        // The fourth action brings up the rate prompt. It blocks raycasts and keeps the car paused
        // until answered.
        Assert.Equal((true, true), (RateUsPopup.Instance.myCG.blocksRaycasts, motor.paused));
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", Play("RateNow", "wait 1", "RateContinue", "wait 6"));
        // Answering saves the game as rated, frees the screen and lets the car go.
        Assert.Equal((true, false, false), (PlayerSavedData.GetGameRated(), RateUsPopup.Instance.myCG.blocksRaycasts, motor.paused));
    }

    [Fact]
    public void J18_SoundsTakeAFreeSourceQueuesPlayInTurnAndEnginesFollowTheSpeed()
    {
        Reset();
        List<AudioSource> pool = AppController.Instance.audioList;
        // 4000 samples at 8000 Hz make each clip last 0.5 seconds.
        AudioClip a = AudioClip.Create("a", 4000, 1, 8000, false), b = AudioClip.Create("b", 4000, 1, 8000, false);
        for (int i = 0; i < 6; i++) AppController.PlayAudio(i < 5 ? a : b, 0.5f);
        // Every pool source is busy with a, so the sixth call, with b, gets no source.
        Assert.True(pool.TrueForAll(s => s.isPlaying && s.clip == a));
        Assert.Equal(0.5f * OptionsControl.sfxVolume, pool[4].volume);
        // 0.6 seconds outlasts the 0.5-second clips, so every source is free again.
        Play("wait 0.6");
        AppController.PlayAudioQueue(new List<AudioClip> { a, b }, 0.4f);
        Play("wait 0.3");
        // The queue plays a on source 0 and then b on the same source at the queue's volume of
        // 0.4.
        Assert.Equal((a, true), (pool[0].clip, pool[0].isPlaying));
        Play("wait 0.5");
        Assert.Equal((b, true, 0.4f), (pool[0].clip, pool[0].isPlaying, pool[0].volume));

        AudioPlay jingle = new GameObject("Jingle", typeof(AudioPlay)).GetComponent<AudioPlay>();
        AudioSource source = jingle.GetComponent<AudioSource>();
        jingle.clipList.AddRange(new[] { a, b });
        jingle.iterate = true;
        // With iterate set, the single source plays a first, then b once a has ended.
        jingle.PlayAudio();
        Play("wait 0.3");
        Assert.Same(a, source.clip);
        Play("wait 0.9");
        Assert.Equal((b, true), (source.clip, source.isPlaying));

        Random.InitState(18);
        Car car = Car(Race(GameType.ARCADE));
        Play("hold", "wait 3");
        Assert.Equal(0f, car.motorIdleAudio.volume);
        // Holding the touch silences the idle sound and raises the working engine's volume and
        // pitch. Releasing it reverses this.
        Assert.True(car.motorWorkAudio.volume > 0.03f && car.motorWorkAudio.pitch > 1.1f);
        Play("release", "wait 3");
        Assert.Equal(0f, car.motorWorkAudio.volume);
        Assert.True(car.motorIdleAudio.volume > 0.03f);
    }
}
