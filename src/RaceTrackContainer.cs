/*
 * Asset listing track data; GetTrackDataFromID indexes the list by position, not by trackID, and
 * throws when out of range.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/TrackData/RaceTrackContainer")]
public class RaceTrackContainer : ScriptableObject
{

    public List<RaceTrackData> tracksList = new List<RaceTrackData>();

    public RaceTrackData GetTrackDataFromID(int ID)
    {
        return tracksList[ID];
    }
}
