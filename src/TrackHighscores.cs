/*
 * Stores each track's score record by track ID, sums arcade stars, and keeps the set of records in
 * step with a list of current track IDs, saving through PlayerSavedData after every change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TrackHighscores : BaseDataClass<TrackHighscores>
{
    [Serializable]
    public class TrackHighscoresSerializable : SerializableDictionary<int, TrackScoreData>
    {

    }

    public int totalStarAmmount;
    public TrackHighscoresSerializable trackTimes = new TrackHighscoresSerializable();


    public int GetTotalArcadeStars()
    {
        int stars = 0;

        foreach (TrackScoreData score in trackTimes.Values)
        {
            stars += score.arcadeStarRating;
        }

        return stars;
    }

    public void CheckForNewTracks(List<int> ids)
    {
        for (int i = 0; i < ids.Count; i++)
        {
            if (!trackTimes.ContainsKey(ids[i]))
            {
                // A new record takes its lock state from the entry in tracksList at the same
                // position i as the ID.
                trackTimes.Add(ids[i], new TrackScoreData(AppController.Instance.trackContainer.tracksList[i].locked));
            }
        }

        // The keys are copied first because removing from a dictionary while enumerating it
        // throws.
        foreach (int key in new List<int>(trackTimes.Keys))
        {
            if(!ids.Contains(key))
            {
                trackTimes.Remove(key);
            }
        }
        PlayerSavedData.SaveData();
    }

    public TrackScoreData GetTrackScore(int trackID)
    {
        if(trackTimes.ContainsKey(trackID))
        {
            return trackTimes[trackID];
        }
        else
        {
            return null;
        }
    }

    public void SaveTrackScoreData(int trackID, TrackScoreData newData)
    {
        // Replaces the record for this track, or adds it if none exists.
        trackTimes[trackID] = newData;
        PlayerSavedData.SaveData();
    }
}
