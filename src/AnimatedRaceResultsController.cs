/*
 * Drives the end-of-race results panel: it takes a baseline of the saved track scores, compares a
 * finished race against it and then animates the outcome. Initialize, run from OnEnable, or
 * OnReset prepares the labels and builds two tween sequences. A caller then passes the race info
 * to UpdateShowValues, which sets the record flags through CheckScores, and to AnimateResults,
 * which starts two TypeScore coroutines in parallel. Only the lap coroutine continues into
 * ShowOtherResults, which types the motivational line and runs CheckUnlockables. The static
 * unlockablePaused flag is shared with UnlockedPopupController, so each unlock pop-up must close
 * before the next one shows and before the result buttons come back.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedRaceResultsController : MonoBehaviour
{
    private AnimatedRaceInfoController raceInfo;
    private GameType currentGameType;
    public UnlockedPopupController unlockedController;

    public GameObject modeParent;
    public TextMeshProUGUI modeInfoText, modeInfoValue;
    public Image modeCrossImage;
    public Image modeMedalImage;

    private GameObject lapParent;
    public TextMeshProUGUI lapInfoText, lapInfoValue;
    public Image lapCrossImage;
    public Image lapMedalImage;

    public TextMeshProUGUI resultsText;
    public Image resultsImage;
    public Sprite resultsWin;
    public Sprite resultsLoss;

    public Image modeTypeImage;
    public GameObject starsObject;
    public PlayerStars starsController;
    public TextMeshProUGUI motivationalText;

    public List<Button> resultsButtons = new List<Button>();

    public Sprite ArcadeImg;
    public Sprite ChaseImg;
    public Sprite EndlessImg;

    /// <summary>
    /// Saved scores read on enable and on restart; CheckScores compares against this baseline, and
    /// the record labels show its old values.
    /// </summary>
    private TrackScoreData originalScores;
    public bool playerWon;
    /// <summary>
    /// Record flags are only ever set to true by CheckScores and cleared only by OnReset;
    /// AnimateResults reads them to choose between the record and the plain animation.
    /// </summary>
    bool modeRecord;
    bool lapRecord;

    /// <summary>
    /// Cross-and-text tween sequences, rebuilt by CreateSequence in Initialize and OnReset;
    /// TypeScore plays one only when its row holds a new record.
    /// </summary>
    Sequence modeSequence;
    Sequence lapSequence;

    /// <summary>
    /// Call for a delay in displaying unlocks pop up
    /// After pop up is closed its going back to false
    /// </summary>
    public static bool unlockablePaused = false;

    private void Awake()
    {
        modeSequence = DOTween.Sequence();
        lapSequence = DOTween.Sequence();
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so restarts reach the panel only while it is
        // enabled.
        AnimatedGUIController.OnRestart += OnReset;

        originalScores = new TrackScoreData(PlayerSavedData.GetTrackScoreData());
        currentGameType = AppController.currentGameType;
        Initialize(currentGameType);
    }

    private void OnDisable()
    {
        AnimatedGUIController.OnRestart -= OnReset;
    }

    /// <summary>
    /// Returns the panel to its pre-animation state for another race of the same game type: new
    /// score baseline, hidden images, crosses back at 2x, results image at zero scale, cleared
    /// record flags and new sequences.
    /// </summary>
    void OnReset()
    {
        originalScores = new TrackScoreData(PlayerSavedData.GetTrackScoreData());

        //Turn images to 0
        SetResultsImagesAlpha(0);

        //Set Sizes to 2x
        lapCrossImage.transform.localScale = Vector3.one * 2;
        modeCrossImage.transform.localScale = Vector3.one * 2;
        resultsImage.transform.localScale = Vector3.zero;

        starsController.Reset();

        motivationalText.text = string.Empty;

        lapRecord = false;
        modeRecord = false;

        // Endless always shows the win result; every other mode starts as a loss until playerWon
        // is set to true.
        if (currentGameType == GameType.ENDLESS)
            playerWon = true;
        else
            playerWon = false;

        lapSequence = CreateSequence(lapCrossImage, lapInfoText, lapInfoValue, string.Empty, "0:00:00");

        modeSequence = CreateSequence(modeCrossImage, modeInfoText, modeInfoValue, string.Empty
            , currentGameType == GameType.ARCADE ? "0:00:00" : "0");
    }

    /// <summary>
    /// Initialize this pop up to show fitting results
    /// </summary>
    /// <param name="type"></param>
    public void Initialize(GameType type)
    {
        // Overwrites the public unlockedController field with a scene search on each call, so any
        // value assigned beforehand is replaced.
        currentGameType = type;
        unlockedController = FindObjectOfType<UnlockedPopupController>();

        //Turn images to 0
        SetResultsImagesAlpha(0);
        //Set image size to 0
        resultsImage.transform.localScale = Vector3.zero;

        // ARCADE shows a race time, CHASE shows a lap count, and ENDLESS hides the mode row and
        // stars and is marked as won.
        switch (currentGameType)
        {
            case GameType.ARCADE:
                SetResults("Race Time: ", "0:00:00", true, true, string.Empty);
                modeTypeImage.sprite = ArcadeImg;
                break;

            case GameType.CHASE:
                SetResults("Lap Count: ", "0", true, true, string.Empty);
                modeTypeImage.sprite = ChaseImg;
                break;

            case GameType.ENDLESS:
                SetResults(string.Empty, string.Empty, false, false, string.Empty);
                modeTypeImage.sprite = EndlessImg;
                playerWon = true;
                break;
        }

        // Both sequences end by clearing the label and zeroing the value, a time for ARCADE and 0
        // for other modes, ready for TypeScore to retype them.
        lapSequence = CreateSequence(lapCrossImage, lapInfoText, lapInfoValue, string.Empty, "0:00:00");

        modeSequence = CreateSequence(modeCrossImage, modeInfoText, modeInfoValue, string.Empty
            , currentGameType == GameType.ARCADE ? "0:00:00" : "0");
    }

    void SetButtonsInteractable(bool value)
    {
        for (int i = 0; i < resultsButtons.Count; i++)
        {
            resultsButtons[i].interactable = value;
        }
    }

    public void SetImageAlpha(Image target, float value)
    {
        Color newColor = target.color;
        newColor.a = value;
        target.color = newColor;
    }

    void SetResultsImagesAlpha(float value)
    {
        SetImageAlpha(modeCrossImage, value);
        SetImageAlpha(modeMedalImage, value);
        SetImageAlpha(lapCrossImage, value);
        SetImageAlpha(lapMedalImage, value);
        SetImageAlpha(resultsImage, value);
    }

    /// <summary>
    /// Only hides the mode row or the stars when asked; nothing in this method activates them
    /// again. When the stars stay visible they are reset.
    /// </summary>
    public void SetResults(string modeInfoNewText = "", string modeInfoNewValue = "", bool starsScore = true, bool modeScore = true, string motivationalNewText = "")
    {
        if (!modeScore)
        {
            modeParent.SetActive(false);
        }
        if (!starsScore)
        {
            starsObject.SetActive(false);
        }
        else
        {
            starsController.Reset();
        }

        // The win or loss text stays empty until UpdateShowValues fills it.
        resultsText.text = string.Empty;
        modeInfoText.text = modeInfoNewText;
        modeInfoValue.text = modeInfoNewValue;
        motivationalText.text = motivationalNewText;
    }

    /// <summary>
    /// Check whether we have scored a new best result on our track
    /// </summary>
    /// <param name="newInfo">new info</param>
    public void CheckScores(AnimatedRaceInfoController newInfo)
    {
        // Lower is better in every comparison: a shorter best lap, a shorter arcade total or fewer
        // chase laps count as records. Equal values are not records, and ENDLESS only checks the
        // lap time.
        raceInfo = newInfo;

        //Laptime
        if (raceInfo.bestLapTime < originalScores.lapTime)
            lapRecord = true;

        //Mode
        switch (currentGameType)
        {
            case GameType.ARCADE:
                if (raceInfo.totalTime < originalScores.totalArcadeTime)
                    modeRecord = true;
                break;
            case GameType.CHASE:
                if (raceInfo.currentLap < originalScores.chaseLapRecord)
                    modeRecord = true;
                break;
        }
    }

    /// <summary>
    /// Update all values from new race info
    /// </summary>
    /// <param name="newInfo"></param>
    public void UpdateShowValues(AnimatedRaceInfoController newInfo)
    {
        // On a new record, a row first shows the old record under a Last Record label, so the
        // count-up in AnimateResults visibly replaces it; otherwise the row starts from zero.
        raceInfo = newInfo;
        //Reset start display
        lapInfoValue.text = "0:00:00";
        starsController.Reset();

        //Check for new and current scores
        CheckScores(raceInfo);

        //Show/Hide record info
        lapInfoText.text = lapRecord ? "Last Record: " : "Top Lap: ";
        lapInfoValue.text = lapRecord ? GetStringFromTime(originalScores.lapTime) : "0:00:00";

        //Show mode display
        switch (currentGameType)
        {
            case GameType.ARCADE:
                modeInfoText.text = modeRecord ? "Last Record: " : "Race Time: ";
                modeInfoValue.text = modeRecord ? GetStringFromTime(originalScores.totalArcadeTime) : "0:00:00";
                break;

            case GameType.CHASE:
                modeInfoText.text = modeRecord ? "Last Record" : "Lap Count: ";
                // Saved chase records above 100 display as -||- instead of a number.
                string previousChaseRecord = originalScores.chaseLapRecord > 100 ? "-||-" : originalScores.chaseLapRecord.ToString();
                modeInfoValue.text = modeRecord ? previousChaseRecord : "0";
                break;
        }

        //End result text
        if (playerWon)
        {
            resultsText.text = "Winner!";
            resultsImage.sprite = resultsWin;
        }
        else
        {
            resultsText.text = "You Lost!";
            resultsImage.sprite = resultsLoss;
        }
    }

    /// <summary>
    /// Must run after UpdateShowValues or CheckScores, because the record flags decide whether each
    /// row plays its cross sequence and types a New Record label. The buttons stay disabled until
    /// CheckUnlockables finishes.
    /// </summary>
    public void AnimateResults(AnimatedRaceInfoController info)
    {
        SetButtonsInteractable(false);

        raceInfo = info;

        //Stars and times countup
        if (modeRecord)
        {
            StartCoroutine(TypeScore(modeInfoText, currentGameType == GameType.ARCADE ? "New Record: " : "New Lap Count: ", modeInfoValue, true, modeSequence));
        }
        else
        {
            StartCoroutine(TypeScore(modeInfoText, currentGameType == GameType.ARCADE ? "Race Time: " : "Lap Count: ", modeInfoValue, true));
        }

        if (lapRecord)
        {
            StartCoroutine(TypeScore(lapInfoText, "New Lap Record: ", lapInfoValue, false, lapSequence));
        }
        else
        {
            // Without a sequence the label is not retyped, so the text passed here only shows on
            // the record path.
            StartCoroutine(TypeScore(lapInfoText, "Lap Time: ", lapInfoValue));
        }
    }

    /// <summary>
    /// The cross fades in over 0.2 s while shrinking from 2x to 1x over 0.7 s. The sequence then
    /// waits 0.7 s and fades the value, cross and label out together over 0.3 s, about 1.7 s in
    /// all. The completion callback writes newText and newValue into the now invisible texts, so
    /// TypeScore can fade them back in with fresh content.
    /// </summary>
    Sequence CreateSequence(Image crossTarget, TextMeshProUGUI infoText, TextMeshProUGUI valueText, string newText, string newValue)
    {
        SetImageAlpha(crossTarget, 0);
        crossTarget.transform.localScale = Vector3.one * 2;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(crossTarget.DOFade(1, 0.2f))
                    .Join(crossTarget.transform.DOScale(1, 0.7f).SetEase(Ease.InQuart))
                    .AppendInterval(0.7f)
                    .Append(valueText.DOFade(0, 0.3f))
                    .Join(crossTarget.DOFade(0, 0.3f))
                    .Join(infoText.DOFade(0, 0.3f))
                    .OnComplete(() =>
                    {
                        infoText.text = newText;
                        valueText.text = newValue;
                    });

        return sequence;
    }

    /// <summary>
    /// Waits 1.5 s; on the record path it then plays the sequence, fades the label in, types it and
    /// fades the value in. Mode rows (isGameMode) count up, set the stars and stop; lap rows count
    /// up to the best lap time and then call ShowOtherResults, so only the lap coroutine reaches
    /// the rest of the results.
    /// </summary>
    IEnumerator TypeScore(TextMeshProUGUI targetText, string textToType, TextMeshProUGUI targetValue, bool isGameMode = false, Sequence toPlay = null)
    {
        yield return new WaitForSeconds(1.5f);

        //If theres a medal, start typing when sequence is ended
        if (toPlay != null)
        {
            yield return toPlay.Play().WaitForCompletion();
            targetText.text = string.Empty;
            yield return targetText.DOFade(1, 0.4f).Play().WaitForCompletion();
            yield return null;

            // Substring(0, i) with i running from 1 to Length reveals the label one character at a
            // time; "New Record: " takes 12 steps of 0.05 s, about 0.6 s.
            for (int i = 1; i <= textToType.Length; i++)
            {
                string newStr = textToType.Substring(0, i);

                targetText.text = newStr;
                yield return new WaitForSeconds(0.05f);
            }

            yield return targetValue.DOFade(1, 0.4f).Play().WaitForCompletion();
        }

        //Countup for stars
        if (isGameMode)
        {
            if (currentGameType == GameType.ARCADE)
            {
                // The tween drives a local float from 0 to the race total over 1.6 s, and OnUpdate
                // reformats it on each update.
                float currentValue = 0;
                //Start from 0 and count up
                yield return DOTween.To(() => currentValue, (x) => currentValue = x, raceInfo.totalTime, 1.6f)
                    .Play().OnUpdate(() =>
                    {
                        targetValue.text = GetStringFromTime(currentValue);
                    }).WaitForCompletion();
                yield return new WaitForSeconds(0.12f);

                //Set stars to final value
                starsController.SetStars(raceInfo.currentStarRating);
            }
            else
            {
                // Starting at -1 makes the first shown value 0; with currentLap 5 the loop shows 0
                // through 5 in six 0.2 s steps. Every mode other than ARCADE takes this integer
                // path.
                int currentInt = -1;
                int targetInt = raceInfo.currentLap;

                while (currentInt < targetInt)
                {
                    currentInt++;

                    targetValue.text = currentInt.ToString();

                    yield return new WaitForSeconds(0.2f);
                }
                starsController.SetStars(raceInfo.currentStarRating);
            }

            //Set Arcade total Time and Chase Lap count
            if (modeRecord)
                ShowMedal(modeMedalImage);

            yield break;
        }

        //Countup for records      
        float currentFloatValue = 0;
        //Start from 0 and count up
        yield return DOTween.To(() => currentFloatValue, (x) => currentFloatValue = x, raceInfo.bestLapTime, 2.2f)
            .Play().OnUpdate(() =>
            {
                targetValue.text = GetStringFromTime(currentFloatValue);
            }).WaitForCompletion();

        yield return new WaitForSeconds(0.25f);

        //Set lap medal stuff
        if (lapRecord)
            ShowMedal(lapMedalImage);

        // The 0.25 s and 0.5 s waits add up to 0.75 s, longer than the 0.55 s medal scale, so the
        // medal has landed before the win or loss image appears.
        yield return new WaitForSeconds(0.5f);

        //Start showing rest
        ShowOtherResults();
    }

    /// <summary>
    /// The results image pops in from zero scale with an overshoot, while a 30 degree rotation
    /// plays out and back (Yoyo over 2 loops returns it to its start angle). Typing and the unlock
    /// check then run as separate coroutines.
    /// </summary>
    void ShowOtherResults()
    {
        //Other stuff
        resultsImage.transform.localScale = Vector3.zero;
        resultsImage.DOFade(1, 0.2f).Play();
        resultsImage.transform.DOScale(1, 0.6f).SetEase(Ease.OutBack).Play();
        resultsImage.transform.DORotate(Vector3.back * 30, 0.5f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine).Play();

        StartCoroutine(TypeMotivational(motivationalText));

        StartCoroutine(CheckUnlockables());
    }

    /// <summary>
    /// Check if theres anything new to unlock, show pop-up if yes
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckUnlockables()
    {
        // The star total is read once before any unlock, and both lists are copied into new lists,
        // so the loops iterate over those copies while items are unlocked.
        int arcadeStars = PlayerSavedData.GetTotalArcadeStars();

        List<UpgradableCarData> lockedCars = new List<UpgradableCarData>(PlayerSavedData.GetLockedCars());

        //Wait a bit
        yield return new WaitForSeconds(0.1f);

        //First do cars unlocking
        for (int i = 0; i < lockedCars.Count; i++)
        {
            //If currently an unlock is paused, wait for it
            while (unlockablePaused)
                yield return null;

            // Waiting at the top of each iteration means a pop-up shown for one item must close,
            // with HidePopup clearing the flag, before the next item is checked. An item unlocks
            // when the star count is at or above its unlockValue, so 30 stars unlocks an item that
            // needs 30.
            if (arcadeStars >= lockedCars[i].unlockValue)
            {
                PlayerSavedData.UnlockCar(lockedCars[i].id); //Unlock here

                //Show popup
                unlockablePaused = true;
                // The flag is set before showing, so the next iteration blocks until this pop-up
                // is closed.
                unlockedController.ShowPopup("car", lockedCars[i].carName, lockedCars[i].thumbnail);
            }
        }

        //Then do track unlocking
        List<RaceTrackData> lockedTracks = new List<RaceTrackData>(PlayerSavedData.GetLockedTracks());

        for (int i = 0; i < lockedTracks.Count; i++)
        {
            //If currently an unlock is paused, wait for it
            while (unlockablePaused)
                yield return null;

            if (arcadeStars >= lockedTracks[i].unlockValue)
            {
                PlayerSavedData.UnlockTrack(lockedTracks[i].trackID); //Unlock here

                //Show popup
                unlockablePaused = true;
                unlockedController.ShowPopup("track", lockedTracks[i].trackName, lockedTracks[i].thumbnail);
            }
        }

        // The last pop-up must also close before the result buttons become usable again.
        while (unlockablePaused)
            yield return null;
        SetButtonsInteractable(true);
    }

    /// <summary>
    /// Show medal image on target
    /// </summary>
    /// <param name="targetMedal"></param>
    void ShowMedal(Image targetMedal)
    {
        // Starts at 2.75x and shrinks to 1x with an accelerating ease over 0.55 s while fading in
        // over 0.3 s.
        targetMedal.transform.localScale = Vector3.one * 2.75f;

        targetMedal.transform.DOScale(1, 0.55f).SetEase(Ease.InQuart).Play();
        targetMedal.DOFade(1, 0.3f).Play();
    }

    /// <summary>
    /// Same effect as SetImageAlpha with a value of 0.
    /// </summary>
    void HideImage(Image targetMedal)
    {
        Color newCol = targetMedal.color;
        newCol.a = 0;
        targetMedal.color = newCol;
    }

    /// <summary>
    /// Get new Motivational text based on game mode
    /// </summary>
    string GetMotivationalText()
    {
        // The star rating is used directly as an index into the track's thresholds, and ratings
        // below 3 report the gap to that entry. For example, trackTimes[1] = 60 and a total of
        // 62.5 give |60 - 62.5| = 2.5 seconds.
        string value = string.Empty;

        switch (currentGameType)
        {
            case GameType.ARCADE:
                if (raceInfo.currentStarRating < 3)
                {
                    value = "Only " + Math.Abs(
                        Math.Round((AppController.currentTrackData.trackTimes[raceInfo.currentStarRating]
                        - raceInfo.totalTime),2))
                        + " seconds less for next star! Go get 'em!";
                }
                else
                {
                    value = "Wow, congrats on maxing out this track in Arcade! Can you achieve even better time?";
                }
                break;

            case GameType.CHASE:
                if (raceInfo.currentStarRating < 3)
                {
                    // With chaseLapLimit[1] = 8 and 10 laps driven, |8 - 10| gives "You only need
                    // 2 less laps for next star!".
                    value = "You only need " + Math.Abs(AppController.currentTrackData.chaseLapLimit[raceInfo.currentStarRating]
                        - raceInfo.currentLap) + " less laps for next star!";
                }
                else if (raceInfo.currentLap < 2)
                {
                    value = "Wow, guess you can't get any faster than that, huh? Good job!";
                }
                else
                {
                    value = "Wow, congrats on maxing out this track in Chase! Can you beat your own record now?";
                }
                break;

            case GameType.ENDLESS:
                if (lapRecord)
                {
                    value = "Wow, a new record? Daaaayum!";
                }
                else if (raceInfo.bestLapTime > 10000)
                {
                    value = "Well... that's way too slow...";
                }
                else
                {
                    // Reads the saved lap time for the current track at call time, not the
                    // originalScores baseline.
                    value = "You were " + Math.Abs(Math.Round((raceInfo.bestLapTime -
                        PlayerSavedData.GetTrackScoreData(AppController.currentTrackID).lapTime),2)) + " seconds slower than Your previous record";
                }
                break;
        }

        return value;
    }

    IEnumerator TypeMotivational(TextMeshProUGUI target)
    {
        // The text is built once up front; one frame later it is revealed one character every 0.02
        // s, so a 60-character message takes about 1.2 s.
        string toType = GetMotivationalText();

        yield return null;
        for (int i = 1; i <= toType.Length; i++)
        {
            string newStr = toType.Substring(0, i);

            target.text = newStr;
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Values above 10000 show as -||-. Otherwise the format is minutes:seconds:hundredths; for
    /// example, 83.456 s gives 1 minute, 23 seconds and 456 ms, so the result is "1:23:45".
    /// </summary>
    private string GetStringFromTime(float time)
    {
        if (time > 10000)
        {
            return "-||-";
        }

        TimeSpan timeSpan = TimeSpan.FromSeconds(time);
        return string.Format("{0:0}:{1:00}:{2:00}", Mathf.Floor((float)timeSpan.TotalMinutes), Mathf.Floor(timeSpan.Seconds), Mathf.Floor(timeSpan.Milliseconds / 10f));
    }
}
