/*
 * Keeps one shared instance holding the player, garage and track-score records and moves them
 * between memory, PlayerPrefs and a single bundled JSON string. LoadData or LoadGPGData must run
 * first, since nearly every static helper reads the loaded records. Loading parses each record or
 * falls back to defaults, reconciles cars and tracks against the supplied ID lists, raises the
 * load events and saves. Most other helpers change one value, raise their event where one exists
 * and write all three records back with SaveData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerSavedData
{
    #region Static ACTIONS
    public static Action<PlayerData> OnPlayerDataLoadComplete;
    public static Action<GarageData> OnGarageDataLoadComplete;
    public static Action<TrackHighscores> OnHighscoresLoadComplete;
    public static Action OnNewDataCreated;
    public static Action OnCoinsRemove;
    public static Action OnCoinsAdd;
    public static Action OnHasNoCoins;
    public static Action<string> OnNameChanged;
    public static Action OnNameIncorrect;
    public static Action OnCarChanged;
    public static Action OnCarLocked;
    public static Action OnCarUpgraded;
    #endregion

    /// <summary>
    /// Created on first access to Instance and reused after that.
    /// </summary>
    private static PlayerSavedData _instance;

    [SerializeField]
    public PlayerData currentPlayerData;
    [SerializeField]
    public GarageData currentGarageData;
    [SerializeField]
    public TrackHighscores trackHighscores;

    public const string playerKey = "playerData";
    public const string garageKey = "garageData";
    public const string highscoreKey = "highscoreData";


    public static PlayerSavedData Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new PlayerSavedData();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Clears the records both in memory and in PlayerPrefs; SaveData and the helpers throw until
    /// data is loaded again.
    /// </summary>
    public static void EraseData()
    {
        Instance.currentPlayerData = null;
        Instance.currentGarageData = null;
        Instance.trackHighscores = null;

        PlayerPrefs.DeleteKey(playerKey);
        PlayerPrefs.DeleteKey(garageKey);
        PlayerPrefs.DeleteKey(highscoreKey);
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Needs all three records to be non-null, and sets them in PlayerPrefs under playerKey,
    /// garageKey and highscoreKey.
    /// </summary>
    public static void SaveData()
    {
        PlayerPrefs.SetString(playerKey, Instance.currentPlayerData.ToJson());
        PlayerPrefs.SetString(garageKey, Instance.currentGarageData.ToJson());
        PlayerPrefs.SetString(highscoreKey, Instance.trackHighscores.ToJson());
    }

    /// <summary>
    /// Nests the three records' JSON strings inside one GPGSaveData JSON string, and LoadGPGData
    /// reverses this.
    /// </summary>
    public static string SaveGPGData()
    {
        GPGSaveData data= new GPGSaveData();
        data.playerData = Instance.currentPlayerData.ToJson();
        data.garageData = Instance.currentGarageData.ToJson();
        data.trackData = Instance.trackHighscores.ToJson();
        return data.ToJson();
    }

    public static void LoadGPGData(string GPGdata, List<int> carIDs = null, List<int> trackIDs = null)
    {
        // An empty string yields an empty GPGSaveData whose null fields make each record below
        // fall back to a fresh default.
        GPGSaveData gpgData = GPGSaveData.FromJson(new GPGSaveData(), GPGdata);

        // Only the player record reports fresh creation through OnNewDataCreated.
        Instance.currentPlayerData = PlayerData.FromJson(new PlayerData(), gpgData.playerData, OnNewDataCreated);
        Instance.currentGarageData = GarageData.FromJson(new GarageData(), gpgData.garageData);
        Instance.trackHighscores = TrackHighscores.FromJson(new TrackHighscores(), gpgData.trackData);

        Debug.Log(Instance.trackHighscores.GetTotalArcadeStars());

        // This must come after all three records are set, because CheckForNewTracks calls
        // SaveData, which reads every record.
        Instance.currentGarageData.CheckForNewCars(carIDs);
        Instance.trackHighscores.CheckForNewTracks(trackIDs);

        // Listeners hear the garage data first, then the highscores, then the player data.
        if (OnGarageDataLoadComplete != null) OnGarageDataLoadComplete(Instance.currentGarageData);
        if (OnHighscoresLoadComplete != null) OnHighscoresLoadComplete(Instance.trackHighscores);
        if (OnPlayerDataLoadComplete != null) OnPlayerDataLoadComplete(Instance.currentPlayerData);
    }

    public static void LoadData(List<int> carIDs = null, List<int> trackIDs = null)
    {
        // A missing key returns an empty string, which FromJson turns into defaults.
        string playerData = PlayerPrefs.GetString(playerKey);
        string garageData = PlayerPrefs.GetString(garageKey);
        string highscoreData = PlayerPrefs.GetString(highscoreKey);

        Instance.currentPlayerData = PlayerData.FromJson(new PlayerData(), playerData, OnNewDataCreated);
        Instance.currentGarageData = GarageData.FromJson(new GarageData(), garageData);
        Instance.trackHighscores = TrackHighscores.FromJson(new TrackHighscores(), highscoreData);

        
        Instance.currentGarageData.CheckForNewCars(carIDs);
        Instance.trackHighscores.CheckForNewTracks(trackIDs);

        if (OnGarageDataLoadComplete != null) OnGarageDataLoadComplete(Instance.currentGarageData);
        if (OnHighscoresLoadComplete != null) OnHighscoresLoadComplete(Instance.trackHighscores);
        if (OnPlayerDataLoadComplete != null) OnPlayerDataLoadComplete(Instance.currentPlayerData);

        // Writing back makes the defaults and the reconciled IDs persist at once.
        SaveData();
    }

    #region Checkers and Informators
    #region Coin Checkers and Informators
    /// <summary>
    /// Returns true only when the balance exceeds the amount, so a balance of 100 fails a check for
    /// 100; a failed check raises OnHasNoCoins.
    /// </summary>
    public static bool HasCoins(int amount)
    {
        if (Instance.currentPlayerData.coinAmmount > amount) return true;
        if (OnHasNoCoins != null) OnHasNoCoins();
        return false;
    }

    public static int AddCoins(int value)
    {
        Instance.currentPlayerData.AddCoins(value);
        if (OnCoinsAdd != null) OnCoinsAdd();
        SaveData();
        return Instance.currentPlayerData.coinAmmount;
    }

    public static int RemoveCoins(int value)
    {
        // Subtracts by adding the negated value, and no balance check happens here.
        Instance.currentPlayerData.AddCoins(-value);
        if (OnCoinsRemove != null) OnCoinsRemove();
        SaveData();
        return Instance.currentPlayerData.coinAmmount;
    }
    #endregion

    /// <summary>
    /// Both sides are midnight ticks, so a share stored by SaveShareData matches for the rest of
    /// that calendar day.
    /// </summary>
    public static bool WasSharedToday()
    {
        if (Instance.currentPlayerData.lastShareDate == DateTime.Today.Ticks) return true;
        return false;
    }

    public static void SaveShareData()
    {
        Instance.currentPlayerData.lastShareDate = DateTime.Today.Ticks;
        SaveData();
    }

    public static bool GetGameRated()
    {
        return Instance.currentPlayerData.ratedApp;
    }

    public static void SetGameRated(bool value)
    {
        Instance.currentPlayerData.ratedApp = value;
        SaveData();
    }

    /// <summary>
    /// Sets the flag in memory only; it persists with the next SaveData.
    /// </summary>
    public static void NameSet()
    {
        Instance.currentPlayerData.nameSet = true;
    }

    #region Name Checkers and Informators
    public static void ChangeName(string newName)
    {
        // OnNameIncorrect fires on a failed check, and the name is still applied and saved below.
        if(!CheckIfNameCorrect(newName))if (OnNameIncorrect != null) OnNameIncorrect();
        Instance.currentPlayerData.ChangeName(newName);
        if (OnNameChanged != null) OnNameChanged(newName);
        SaveData();
    }

    static bool CheckIfNameCorrect(string newName)
    {
        return true;
    }
    #endregion

    #region Car Informators
    public static void ChangeCar(int newID)
    {
        Instance.currentPlayerData.carID = newID;
        if(OnCarChanged != null) OnCarChanged();
        SaveData();
    }

    /// <summary>
    /// IDs missing from the garage count as unlocked.
    /// </summary>
    public bool IsCarLocked(int id)
    {
        SavedCarData data = currentGarageData.GetCar(id);
        if (data == null) return false;
        return data.locked;
    }
    #endregion
    #endregion

    #region Track Informators
    public static string GetLapTimeString(int id)
    {
        float lapTime = Instance.trackHighscores.GetTrackScore(id).lapTime;
        // Unrecorded tracks keep lapTime at infinity, and this cutoff shows them as No data.
        // Example: 75.5 seconds gives 1 minute, 15 seconds and 50 hundredths, formatted as
        // 1:15:50.
        if (lapTime > 10000) return "No data";
        TimeSpan t = TimeSpan.FromSeconds(lapTime);
        return string.Format("{0:0}:{1:00}:{2:00}", Mathf.Floor((float)t.TotalMinutes), Mathf.Floor(t.Seconds), Mathf.Floor(t.Milliseconds / 10f));
    }

    public static void SaveTrackScoreData(int trackID, TrackScoreData newData)
    {
        Instance.trackHighscores.SaveTrackScoreData(trackID, newData);
    }

    public static TrackScoreData GetTrackScoreData()
    {
        // Indexes trackTimes directly, so a track ID absent from the records throws
        // KeyNotFoundException; the two overloads below do the same.
        return Instance.trackHighscores.trackTimes[AppController.currentTrackData.trackID];
    }

    public static TrackScoreData GetBaseTrackScore()
    {
        // Resolves GetTrackDataFromID(0) to its trackID and uses that as the key.
        return Instance.trackHighscores.trackTimes[AppController.Instance.trackContainer.GetTrackDataFromID(0).trackID];
    }

    public static TrackScoreData GetTrackScoreData(int ID)
    {
        return Instance.trackHighscores.trackTimes[AppController.Instance.trackContainer.GetTrackDataFromID(ID).trackID];
    }

    public static int GetTotalArcadeStars()
    {
        // Sums arcadeStarRating over every track record, giving the same total as
        // TrackHighscores.GetTotalArcadeStars.
        List<TrackScoreData> trackData = Instance.trackHighscores.trackTimes.Values.ToList();
        int stars = 0;
        for (int i = 0; i < trackData.Count; i++)
        {
            stars += trackData[i].arcadeStarRating;
        }
        return stars;
    }
    #endregion


    public static List<UpgradableCarData> GetLockedCars()
    {
        List<UpgradableCarData> cars = new List<UpgradableCarData>();
        for (int i = 0; i < AppController.Instance.playerCars.Length; i++)
        {
            // GetCar returns null for an ID missing from the garage, so every car in
            // AppController.Instance.playerCars must already have an entry from CheckForNewCars.
            if(Instance.currentGarageData.GetCar(AppController.Instance.playerCars[i].id).locked)
            cars.Add(AppController.Instance.playerCars[i]);
        }
        return cars;
    }

    public static List<RaceTrackData> GetLockedTracks()
    {
        List<RaceTrackData> tracks = new List<RaceTrackData>();
        for (int i = 0; i < AppController.Instance.trackContainer.tracksList.Count; i++)
        {
            // Walks tracksList by index through GetTrackDataFromID and keeps the tracks whose
            // score record is flagged locked; a track with no record makes GetTrackScore return
            // null.
            if (Instance.trackHighscores.GetTrackScore(AppController.Instance.trackContainer.GetTrackDataFromID(i).trackID).trackLocked)
                tracks.Add(AppController.Instance.trackContainer.GetTrackDataFromID(i));
        }
        return tracks;
    }

    public static void UnlockCar(int id)
    {
        // Indexes the dictionary directly, so an unknown ID throws KeyNotFoundException.
        Instance.currentGarageData.savedCarData[id].locked = false;
        SaveData();
    }

    public static void UnlockTrack(int id)
    {
        // GetTrackScore returns null for an unknown ID, which makes this line throw
        // NullReferenceException.
        Instance.trackHighscores.GetTrackScore(id).trackLocked = false;
        SaveData();
    }
}
