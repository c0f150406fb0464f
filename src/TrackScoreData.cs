/*
 * Holds one track's lock state, star ratings and best results, where lower values are better, and
 * updates each best only when a new result beats it.
 */
using System;
using UnityEngine;

[Serializable]
public class TrackScoreData
{
    public bool trackLocked;
    public int arcadeStarRating;
    public int chaseStarRating;

    /// <summary>
    /// The bests start at infinity or int.MaxValue, so the first finished result always counts as a
    /// record.
    /// </summary>
    public float lapTime = Mathf.Infinity;
    public float totalArcadeTime = Mathf.Infinity;
    public int chaseLapRecord = int.MaxValue;
    public float totalChaseTime = Mathf.Infinity;

    public TrackScoreData(bool locked = false)
    {
        trackLocked = locked;
    }

    public TrackScoreData(TrackScoreData data)
    {
        trackLocked = data.trackLocked;
        lapTime = data.lapTime;
        totalArcadeTime = data.totalArcadeTime;
        arcadeStarRating = data.arcadeStarRating;
        chaseLapRecord = data.chaseLapRecord;
        chaseStarRating = data.chaseStarRating;
        totalChaseTime = data.totalChaseTime;
    }

    public bool CheckForArcadeRecord(float newTime)
    {
        if(newTime < totalArcadeTime)
        {
            totalArcadeTime = newTime;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The out flag reports a faster total chase time, and the return value reports fewer laps.
    /// Example: with a record of 5 laps, a new count of 3 stores 3 and returns true, while an equal
    /// count returns false.
    /// </summary>
    public bool CheckForChaseRecord(int newLapCount, float newChaseTime, out bool totalChaseRecord)
    {
        if (newChaseTime < totalChaseTime)
        {
            totalChaseTime = newChaseTime;
            totalChaseRecord = true;
        }
        else
        {
            totalChaseRecord = false;
        }

        if (newLapCount < chaseLapRecord)
        {
            chaseLapRecord = newLapCount;
            return true;
        }
        return false;
    }

    public bool CheckForLapRecord(float newLapTime)
    {
        if(newLapTime < lapTime)
        {
            lapTime = newLapTime;
            return true;
        }
        return false;
    }
}
