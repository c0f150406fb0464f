using UnityEngine;
using UnityEngine.SceneManagement;
using System;

[Serializable]
[CreateAssetMenu(menuName = "GameData/TrackData/RaceTrackData")]
public class RaceTrackData : ScriptableObject
{
    [SerializeField]
    public int trackID;
 
    public bool locked;
    public int unlockValue;
    [SerializeField]
    public UnityEngine.Object sceneAsset;

    [SerializeField]
    [HideInInspector]
    public string sceneName;

    [SerializeField]
    public Sprite thumbnail;

    [SerializeField]
    public string trackName = "default_track_name";

    [SerializeField]
    public int totalLapCount = 2;

    [SerializeField]
    public string leaderboardID = string.Empty;

    [SerializeField, HideInInspector]
    public float[] trackTimes = new float[3];

    [SerializeField, HideInInspector]
    public int[] chaseLapLimit = new int[3];


    /// <summary>
    /// Returns the amount of stars earned according to a time.
    /// Ex: Time = 1ms on a 3 star track winning time would return 3 stars.
    /// </summary>
    /// <param name="time">The time to check.</param>
    public int GetTrackStarAmountFromTime(float time)
    {
        int answer = 0;
        for (int i = 0; i < trackTimes.Length; i++)
        {
            if(time < trackTimes[i])
            {
                answer++;
            }
            Debug.Log(time + " star trackTime: " + trackTimes[i]);
        }
        return answer;
    }

}
