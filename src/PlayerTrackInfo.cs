/*
 * Fills the track-info panel with the saved record, star rating and star goals for the current
 * game mode and track. Choosing a game mode makes OnGameSelected write everything at once, using
 * the base track score and the goals of track 0. Moving the track selector makes OnTrackChanged
 * retype the same fields for the new track with coroutines. The record line is erased back to its
 * label and retyped, and each goal label fades out and is typed one character at a time. Values
 * past a cutoff show the placeholder "-||-".
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerTrackInfo : MonoBehaviour
{
    public PlayerStars starsController;
    public PlayerTrackSelect trackSelect;
    public TextMeshProUGUI textMesh;
    public TextMeshProUGUI[] starGoals;

    private void Awake()
    {

        if (trackSelect == null)
        {
            // Both references fall back to a scene search when left unassigned; OnEnable
            // subscribes to trackSelect without a null check, so it must be found here.
            trackSelect = FindObjectOfType<PlayerTrackSelect>();
        }

        if (starsController == null)
        {
            starsController = FindObjectOfType<PlayerStars>();
        }
    }

    private void OnEnable()
    {

        AppController.OnGameChosen += OnGameSelected;
        trackSelect.OnTrackChanged += OnTrackChanged;
    }

    private void OnDisable()
    {

        AppController.OnGameChosen -= OnGameSelected;

        if (trackSelect != null)
        {
            trackSelect.OnTrackChanged -= OnTrackChanged;
        }
    }

    private void SetText(string newText)
    {

        textMesh.gameObject.SetActive(true);
        textMesh.text = newText;
    }

    private void ShowStars(int amount)
    {

        starsController.EnableStars(true);
        starsController.SetStars(amount);
    }

    private void StarsOff()
    {

        starsController.EnableStars(false);
    }

    private void OnGameSelected(GameType type)
    {

        // The chosen-mode view uses the base track score, and the goals always come from the track
        // with ID 0.
        TrackScoreData baseData = PlayerSavedData.GetBaseTrackScore();

        switch (type)
        {

            case GameType.ARCADE:
                SetText(GetLapRecord(baseData.totalArcadeTime));
                ShowStars(baseData.arcadeStarRating);
                var starsData = AppController.Instance.trackContainer.GetTrackDataFromID(0).trackTimes;
                for (int i = 0; i < starsData.Length; i++)
                {

                    starGoals[i].text = GetLapRecord(starsData[i]);
                }

                break;
            case GameType.CHASE:
                SetText(GetChaseString(baseData.chaseLapRecord));
                var chaseCountData = AppController.Instance.trackContainer.GetTrackDataFromID(0).chaseLapLimit;
                for (int i = 0; i < chaseCountData.Length; i++)
                {

                    starGoals[i].text = GetChaseString(chaseCountData[i]);
                }

                ShowStars(baseData.chaseStarRating);

                break;

            case GameType.ENDLESS:

                // Endless mode has no star goals, so the star row is hidden and only the lap
                // record shows.
                StarsOff();
                SetText("Lap Record: \n" + GetLapRecord(baseData.lapTime));
                break;
        }
    }

    private string GetChaseString(int lapCount)
    {

        // Counts above 100 count as no record, so 5 shows "5" but 101 shows "-||-".
        if (lapCount > 100)
        {

            return "-||-";
        }

        return lapCount.ToString();
    }

    private string GetLapRecord(float time)
    {
        // Times above 10000 seconds count as no record. For example, 75.5 s gives TotalMinutes
        // 1.258, floored to 1, Seconds 15 and Milliseconds 500 / 10 = 50, so "1:15:50"; minutes do
        // not wrap at 60.
        if (time > 10000f)
        {

            return "-||-";
        }

        TimeSpan ts = TimeSpan.FromSeconds(time);
        string timeInString = string.Format("{0:0}:{1:00}:{2:00}", Mathf.Floor((float)ts.TotalMinutes), Mathf.Floor(ts.Seconds), Mathf.Floor(ts.Milliseconds / 10f));

        return timeInString;
    }

    private void OnTrackChanged(int id)
    {

        switch (AppController.currentGameData.gameType)
        {

            case GameType.ARCADE:
                // Cancels typing coroutines left from the previous track change; fade tweens
                // already started are not coroutines, so they still finish and start their own
                // typing.
                StopAllCoroutines();
                SetBaseText(textMesh, "Top Time: \n", GetLapRecord(PlayerSavedData.GetTrackScoreData(id).totalArcadeTime));
                starsController.SetStars(PlayerSavedData.GetTrackScoreData(id).arcadeStarRating);

                var starsData = AppController.Instance.trackContainer.GetTrackDataFromID(id).trackTimes;
                for (int i = 0; i < starsData.Length; i++)
                {

                    // Goals are filled from the last index back: i = 0 writes label 2 with no
                    // delay, then labels 1 and 0 start 0.15 s and 0.30 s later.
                    SetText(starGoals[2 - i], GetLapRecord(starsData[2 - i]), i * 0.15f);
                }

                break;
            case GameType.CHASE:
                StopAllCoroutines();
                SetBaseText(textMesh, "Chase Record: \n", GetChaseString(PlayerSavedData.GetTrackScoreData(id).chaseLapRecord));

                starsController.SetStars(PlayerSavedData.GetTrackScoreData(id).chaseStarRating);

                var chaseCountData = AppController.Instance.trackContainer.GetTrackDataFromID(id).chaseLapLimit;
                for (int i = 0; i < chaseCountData.Length; i++)
                {

                    SetText(starGoals[2 - i], GetChaseString(chaseCountData[2 - i]), i * 0.15f);
                }

                break;
            case GameType.ENDLESS:
                StopAllCoroutines();
                SetBaseText(textMesh, "Lap Record: \n", GetLapRecord(PlayerSavedData.GetTrackScoreData(id).lapTime));
                break;
        }
    }

    private void SetBaseText(TextMeshProUGUI target, string baseText, string addedText)
    {

        StartCoroutine(ClearTypeScore(target, baseText, addedText));
    }

    private void SetText(TextMeshProUGUI target, string newText, float delay = 0)
    {

        // Needs a CanvasGroup on the target. The label fades out over 0.15 s, and typing starts
        // only when the fade ends, so the delay counts from then.
        target.GetComponent<CanvasGroup>().DOFade(0, 0.15f).Play().OnComplete(() =>
        {
            StartCoroutine(TypeScore(target, newText, delay));
        });
    }

    private IEnumerator TypeScore(TextMeshProUGUI target, string toType, float delay = 0)
    {

        target.text = string.Empty;
        target.GetComponent<CanvasGroup>().alpha = 1;
        // Waits one frame, then the delay, then adds one character every 0.05 s, so "1:15:50"
        // takes about 0.35 s.
        yield return null;
        yield return new WaitForSeconds(delay);

        for (int i = 1; i <= toType.Length; i++)
        {

            string newStr = toType.Substring(0, i);
            target.text = newStr;
            yield return new WaitForSeconds(0.05f);
        }
    }

    private IEnumerator ClearTypeScore(TextMeshProUGUI target, string baseText, string addedText)
    {

        yield return null;

        string originalString = target.text;

        // Removes one character every 0.05 s while the length is above baseText.Length + 1. With
        // "Top Time: \n" (11 characters) the last erased state has 13 characters, and then the
        // label jumps to the label plus the first new character.
        for (int i = originalString.Length; i > baseText.Length + 1; i--)
        {

            target.text = originalString.Substring(0, i);
            yield return new WaitForSeconds(0.05f);
        }

        for (int i = 1; i <= addedText.Length; i++)
        {

            target.text = baseText + addedText.Substring(0, i);
            yield return new WaitForSeconds(0.05f);
        }
    }
}
