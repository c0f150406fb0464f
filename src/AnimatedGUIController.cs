/*
 * Connects the running game to the race HUD, countdown and results screen. ApplyGame must supply
 * an IGame before a race starts, since countdown completion, pause, resume and restart all call
 * into that game. The camera's StartRaceEvent runs the countdown, which then starts the game and
 * the HUD timers. Completion compares the HUD's result with the static per-track highscores, saves
 * any record and switches to the results screen. The inGame flag limits application-pause handling
 * to the stretch between a countdown finishing and the next screen opening.
 */
using UnityEngine;


public class AnimatedGUIController : MonoBehaviour
{
    public System.Action<bool> OnPause;
    public System.Action<bool> OnPlayerGameCompleted;
    public System.Action OnLapCompleted;
    public System.Action OnGameCompleted;

    public static System.Action OnRestart;

    //Handle from game
    public IGame game;
    //Handle GUI
    public AnimatedUIManager uiManager;
    public AnimatedCountdown countdown;
    public AnimatedRaceInfoController raceInfo;
    public AnimatedRaceResultsController raceResults;

    public TMPro.TextMeshProUGUI resultText;
    /// <summary>
    /// Shared with AnimatedRaceInfoController, which writes lapTime into it and saves through
    /// SaveTrackScore.
    /// </summary>
    public static TrackScoreData trackHighscores;

    private bool inGame;
    private FadeCurtainGUI curtain;

    // Use this for initialization
    void Awake()
    {
        Initialize();
    }

    private void OnEnable()
    {
        EventManager.StartListening(AppController.GameCompletedEvent, GameCompleted);
        EventManager.StartListening(AppController.PlayerWinEvent, SetWinText);
        EventManager.StartListening(AppController.PlayerLoseEvent, SetLoseText);
        CameraCarFollow.StartRaceEvent += Countdown;

        uiManager.OnScreenOpen += ShowResults;
        uiManager.OnScreenSwitch += UpdateInitResults;
    }

    private void OnDisable()
    {
        EventManager.StopListening(AppController.GameCompletedEvent, GameCompleted);
        EventManager.StopListening(AppController.PlayerWinEvent, SetWinText);
        EventManager.StopListening(AppController.PlayerLoseEvent, SetLoseText);
        CameraCarFollow.StartRaceEvent -= Countdown;


        if (uiManager != null)
        {
            uiManager.OnScreenOpen -= ShowResults;
        }
        if (uiManager != null)
        {
            uiManager.OnScreenSwitch -= UpdateInitResults;
        }
    }

    void SetWinText()
    {
        resultText.text = "You won!";
        raceResults.playerWon = true;
    }

    void SetLoseText()
    {
        resultText.text = "You lost";
        raceResults.playerWon = false;
    }

    void Initialize()
    {
        // Scene lookups replace any inspector references; Awake runs before OnEnable, so uiManager
        // is already set when its events are hooked.
        raceInfo = FindObjectOfType<AnimatedRaceInfoController>();
        raceResults = FindObjectOfType<AnimatedRaceResultsController>();
        uiManager = FindObjectOfType<AnimatedUIManager>();

        trackHighscores = PlayerSavedData.GetTrackScoreData();
    }

    public static void SaveTrackScore()
    {
        PlayerSavedData.SaveTrackScoreData(AppController.currentTrackID, trackHighscores);
    }

    public void ApplyGame(IGame newGame)
    {
        game = newGame;
        SetupEvents();
    }

    void SetupEvents()
    {
        game.CompleteEvent += GameCompleted;
        game.OnLapChanged += LapCompleted;
    }

    void Countdown()
    {
        countdown.Countdown(RaceStart);
    }

    void RaceStart()
    {
        game.OnRaceStart();
        raceInfo.StartRace();
        inGame = true;
    }

    void LapCompleted(int lapCount)
    {
        raceInfo.OnLapCompleted(lapCount);
        if (OnLapCompleted != null)
        {
            OnLapCompleted();
        }
    }

    void GameCompleted()
    {
        raceInfo.OnGameCompleted();
        switch (AppController.currentGameType)
        {
            case GameType.ARCADE:
                // Arcade keeps the lowest total race time and the star rating earned with it.
                if (raceInfo.totalTime < trackHighscores.totalArcadeTime)
                {
                    trackHighscores.totalArcadeTime = raceInfo.totalTime;
                    trackHighscores.arcadeStarRating = raceInfo.currentStarRating;
                    raceInfo.modeRecord = true;
                    SaveTrackScore();
                }
                break;
            case GameType.CHASE:
                // Chase keeps the lowest lap count reached, so finishing on lap 5 beats a stored
                // 7.
                if (raceInfo.currentLap < trackHighscores.chaseLapRecord)
                {
                    trackHighscores.chaseLapRecord = raceInfo.currentLap;
                    trackHighscores.chaseStarRating = raceInfo.currentStarRating;
                    raceInfo.modeRecord = true;
                    SaveTrackScore();
                }
                break;
        }
        AnimatedUIManager.ChangeScreen(ScreenID.END_RESULTS);
    }

    void UpdateInitResults(ScreenID ID)
    {
        // Fills the result values as the switch to END_RESULTS begins; ShowResults animates them
        // once that screen has opened.
        if (ID == ScreenID.END_RESULTS)
        {
            raceResults.UpdateShowValues(raceInfo);
        }
    }

    void ShowResults(ScreenID ID)
    {
        if (ID == ScreenID.END_RESULTS)
        {
            raceResults.AnimateResults(raceInfo);
        }
        // Any screen opening ends the in-game state, so application pause stops pausing the race
        // until a countdown sets it again.
        inGame = false;
    }

    private void OnApplicationPause(bool pause)
    {
        if (!inGame)
        {
            return;
        }
        // Going to background pauses at once; returning runs a full countdown before the game
        // resumes.
        if (pause)
        {
            Pause();
        }
        else
        {
            Resume();
        }
    }

    /// <summary>
    /// Leaves inGame set, so a later application resume also goes through the countdown path.
    /// </summary>
    public void Pause()
    {
        game.Pause();
        raceInfo.Pause();
        PopupController.Instance.ShowBanner();
    }

    public void Resume()
    {
        countdown.Countdown(() =>
        {
            game.Resume();
            raceInfo.Resume();
            inGame = true;
        });
    }

    public void Restart()
    {
        if (curtain == null)
        {
            curtain = FindObjectOfType<FadeCurtainGUI>();
        }
        // RestartGame runs only after the curtain has covered the screen and the 0.75 s hold has
        // passed.
        curtain.ShowCurtain(RestartGame, 0.75f);
    }

    void RestartGame()
    {
        game.Restart();
        raceInfo.Restart();
        AnimatedUIManager.ChangeScreen(ScreenID.GAME);
        if (OnRestart != null)
        {
            OnRestart();
        }
        // The countdown starts only once the curtain has cleared, and its callback repeats
        // RaceStart's steps against the restarted game.
        curtain.HideCurtain(() => countdown.Countdown(() =>
         {
             game.OnRaceStart();
             raceInfo.StartRace();
             inGame = true;
         }));
    }
}
