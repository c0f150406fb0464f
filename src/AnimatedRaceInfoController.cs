/*
 * Drives the race HUD for the three game types: it times laps, shows the mode value, and for
 * arcade and chase steps a star rating down as limits are passed. Lap time accumulates in
 * FixedUpdate only while unpaused. Update turns it into text and, in arcade, checks the running
 * total against the current time limit. OnLapCompleted, called by the GUI controller, records best
 * laps and saves lap records into the shared highscores; in chase it also checks the lap count
 * against its limit. Each drop in stars tweens the remaining-limit text toward the next limit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class AnimatedRaceInfoController : MonoBehaviour
{
    [HeaderAttribute("Current lap")]
    public TMPro.TextMeshProUGUI currentLapValue;
    public TMPro.TextMeshProUGUI maxLapValue;
    public bool lapRecord = false;

    [HeaderAttribute("Game Mode")]
    public TMPro.TextMeshProUGUI gameModeInfo;
    public TMPro.TextMeshProUGUI gameModeValue;
    public bool modeRecord = false;

    [HeaderAttribute("Remaining")]
    public TMPro.TextMeshProUGUI remainingInfo;
    public TMPro.TextMeshProUGUI remainingValue;

    public GameObject remainingParent;
    public GameObject LapParent;
    public PlayerStars starsController;


    private GameType currentGameType;
    private List<float> arcadeRecords;
    private float currentArcadeLimit;
    private List<int> chaseRecords;
    private int currentChaseLimit;

    private float lapTime;
    [HideInInspector]
    public float totalTime;

    private int _currentLap;

    /// <summary>
    /// The setter also writes the lap to gameModeValue, so in chase the mode value doubles as the
    /// lap counter; the Prepare methods overwrite what Initialize's assignment writes.
    /// </summary>
    public int currentLap
    {
        get
        {
            return _currentLap;
        }
        set
        {
            _currentLap = value;
            gameModeValue.text = value.ToString();
        }
    }

    private int _currentStarRating;
    /// <summary>
    /// The setter pushes each new rating straight to starsController.
    /// </summary>
    public int currentStarRating
    {
        get
        {
            return _currentStarRating;
        }
        set
        {
            _currentStarRating = value;
            starsController.SetStars(value);
        }
    }

    public float bestLapTime = float.MaxValue;

    private void OnEnable()
    {
        Initialize(AppController.currentGameData.gameType);
    }

    private void OnDisable()
    {
    }

    void Initialize(GameType type)
    {
        currentLapValue.text = "0";
        maxLapValue.text = AppController.currentTrackData.totalLapCount.ToString();
        currentGameType = type;
        lapTime = 0;
        totalTime = 0;
        currentLap = 1;
        bestLapTime = float.MaxValue;
        lapRecord = false;
        modeRecord = false;

        switch (type)
        {
            case GameType.ARCADE:
                // A copy of the track's list, indexed by star rating in UpdateInfo.
                arcadeRecords = new List<float>(AppController.currentTrackData.trackTimes);
                PrepareArcade();
                break;
            case GameType.CHASE:
                chaseRecords = new List<int>(AppController.currentTrackData.chaseLapLimit);
                PrepareChase();
                break;
            case GameType.ENDLESS:
                PrepareEndless();
                break;
        }
    }

    void PrepareArcade()
    {
        gameModeInfo.text = "Race Time:";
        gameModeValue.text = "0:00:00";

        remainingInfo.text = "Time Limit:";
        // The last entry is the limit that keeps the starting three stars.
        currentArcadeLimit = arcadeRecords[arcadeRecords.Count - 1];
        remainingValue.text = GetStringFromTime(currentArcadeLimit);

        EnableStarRating(true);
    }
    void PrepareChase()
    {
        gameModeInfo.text = "Current Lap:";
        gameModeValue.text = "0";

        remainingInfo.text = "Lap Limit:";
        currentChaseLimit = chaseRecords[chaseRecords.Count - 1];
        remainingValue.text = currentChaseLimit.ToString();

        EnableStarRating(true);
        // Chase shows laps in the mode value, so the lap panel stays active but invisible.
        LapParent.GetComponent<CanvasGroup>().alpha = 0;
    }

    void PrepareEndless()
    {
        Debug.Log("Prepare endless");
        gameModeInfo.text = "Lap time:";
        gameModeValue.text = PlayerSavedData.GetLapTimeString(AppController.currentTrackID);
        EnableStarRating(false);
    }

    void EnableStarRating(bool value)
    {
        // Every mode starts at three stars, endless included, though its panels are hidden.
        currentStarRating = 3;
        LapParent.SetActive(value);
        remainingParent.SetActive(value);
    }

    public void StartRace()
    {
        paused = false;
        currentLapValue.text = "1";
    }

    private void FixedUpdate()
    {
        if (paused)
        {
            return;
        }
        // Fixed-step accumulation keeps lap time independent of frame rate; paused starts true, so
        // nothing counts until StartRace.
        lapTime += Time.fixedDeltaTime;
    }

    private void Update()
    {
        UpdateInfo();
    }

    void UpdateInfo()
    {
        if (currentGameType == GameType.ARCADE)
        {

            gameModeValue.text = GetStringFromTime(totalTime + lapTime);

            if (currentStarRating < 1)
            {
                return;
            }

            // With three records such as [90, 75, 60], the limit starts at 60. Passing it sets 75
            // and two stars, passing 75 sets 90 and one star, and passing 90 sets 0 and no stars,
            // after which the check above stops further drops.
            if (totalTime + lapTime > currentArcadeLimit)
            {
                float nextLimit = 0;
                if (currentStarRating > 1)
                {
                    nextLimit = arcadeRecords[currentStarRating - 2];
                }
                else
                {
                    nextLimit = 0;
                }

                float changingValue = currentArcadeLimit;
                currentArcadeLimit = nextLimit;

                // Tweens a local copy so the shown limit counts over 1.5 s while
                // currentArcadeLimit already holds the new value; the tween is kept so Restart can
                // kill it.
                limitTween = DOTween.To(() => changingValue, x =>
                {
                    changingValue = x;
                },
                nextLimit, 1.5f).SetEase(Ease.OutSine).OnUpdate(() =>
                {
                    remainingValue.text = GetStringFromTime(changingValue);
                }).Play();

                currentStarRating--;
            }
        }

        if (currentGameType == GameType.ENDLESS)
        {
            if (!lapCountPaused)
            {
                gameModeValue.text = GetStringFromTime(lapTime);
            }
            else
            {
                // Holds the text left by OnLapCompleted for 2 s after each endless lap before live
                // timing resumes.
                counter += Time.deltaTime;
                if (counter > 2)
                {
                    lapCountPaused = false;
                }
            }
        }
    }

    bool paused = true;
    public void Pause()
    {
        paused = true;
    }

    public void Resume()
    {
        paused = false;
    }

    public void Restart()
    {
        // Kills a running limit tween so it cannot overwrite the freshly reset limit text.
        limitTween?.Kill();
        Initialize(currentGameType);
    }

    float counter;
    bool lapCountPaused;
    Tween limitTween;

    public void OnLapCompleted(int lapCount)
    {
        // bestLapTime starts at float.MaxValue, so the first lap always becomes the best.
        if (lapTime <= bestLapTime)
        {
            bestLapTime = lapTime;
            gameModeValue.text = GetStringFromTime(bestLapTime);
        }
        // Compares against the track's saved lap record; a new record plays a sound and is saved
        // immediately, mid-race.
        if (AnimatedGUIController.trackHighscores.lapTime > bestLapTime)
        {
            AnimatedGUIController.trackHighscores.lapTime = bestLapTime;
            AppController.PlayAudio(AppController.Instance.highscore, 0.3f);
            AnimatedGUIController.SaveTrackScore();
            lapRecord = true;
        }

        switch (currentGameType)
        {
            case GameType.ARCADE:
                // The shown lap number is capped at 4.
                currentLapValue.text = Mathf.Min(lapCount + 1, 4).ToString();
                totalTime += lapTime;
                break;
            case GameType.CHASE:
                currentLap = lapCount + 1;
                if (currentStarRating < 1)
                {
                    break;
                }
                // With chase records such as [8, 6, 4], three stars last until lapCount reaches 4.
                // The limit then moves to 6 with two stars, then 8 with one, then 0 with none.
                if (lapCount >= chaseRecords[currentStarRating - 1])
                {
                    int nextLimit = 0;

                    if (currentStarRating > 1)
                    {
                        nextLimit = chaseRecords[currentStarRating - 2];
                    }
                    else
                    {
                        nextLimit = 0;
                    }

                    int changingValue = currentChaseLimit;
                    currentChaseLimit = nextLimit;

                    limitTween = DOTween.To(() => changingValue, x =>
                    {
                        changingValue = x;
                    }
                    , nextLimit, 1.5f).SetEase(Ease.OutSine).OnUpdate(() =>
                    {
                        remainingValue.text = changingValue.ToString();
                    }).Play();

                    currentStarRating--;
                }
                break;
            case GameType.ENDLESS:
                lapCountPaused = true;
                counter = 0;
                break;
        }
        // Reset after every branch so the next lap is timed from zero.
        lapTime = 0;
    }

    public void OnGameCompleted()
    {
        paused = true;
        switch (currentGameType)
        {
            case GameType.ARCADE:
                // Arcade adds the unfinished lap so totalTime, which the GUI controller reads
                // right after, covers the whole race.
                totalTime += lapTime;
                break;
            case GameType.CHASE:
                break;
        }
    }

    string GetStringFromTime(float time)
    {
        System.TimeSpan curTime = System.TimeSpan.FromSeconds(time);
        // Minutes:seconds:hundredths. For example, 75.5 s gives TotalMinutes 1.26 floored to 1,
        // Seconds 15, and 500 ms / 10 = 50, so "1:15:50".
        return string.Format("{0:0}:{1:00}:{2:00}", Mathf.Floor((float)curTime.TotalMinutes), Mathf.Floor(curTime.Seconds), Mathf.Floor(curTime.Milliseconds / 10f));
    }
}
