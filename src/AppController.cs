/*
 * A persistent singleton holds the session's car, track and game-mode choice, loads saved player
 * data and race or menu scenes, and plays sound effects from a pool of child AudioSources. Awake
 * keeps the first instance across scene loads. MenuIntro then loads saved data from the car and
 * track ID lists and raises OnDataCollected and then OnDataDistributed, and the load-complete
 * event sets the current car. After a mode and track are chosen, StartGame raises OnGameStart and
 * loads the track scene behind a fade curtain. Each loaded scene resets the time scale, then
 * either builds the race through GameCreator or reruns the menu intro.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(GameCreator))]
public class AppController : MonoBehaviour
{
    public static AppController Instance;

    public static readonly string GameCompletedEvent = "gamecompleted";
    public static readonly string PlayerWinEvent = "playerwin";
    public static readonly string PlayerLoseEvent = "playerlost";
    public static readonly string PlayerLapChangedEvent = "playerlapchanged";

    public static System.Action OnDataCollected;
    public static System.Action OnDataDistributed;
    public static System.Action<GameType> OnGameChosen;
    public static System.Action OnGameStart;

    public CarDataContainer playerCars;
    public RaceTrackContainer trackContainer;
    public GameModesContainer gamesContainer;
    public SocialPopupManager popup;
    public ConfigurableJoinData defaultConfigurableJointData;

    private int _currentCarID = -1;
    private GameCreator creator;
    [HideInInspector]
    public UpgradableCarData currentCar;

    public bool eraseDataOnAwake;

    public List<AudioSource> audioList;

    public AudioClip buttonPress;
    public AudioClip starGain;
    public AudioClip threeStarGain;
    public AudioClip unlockableShow;
    public AudioClip unlockableHide;
    public AudioClip countdownBase;
    public AudioClip countdownEnd;
    public AudioClip getReady;
    public AudioClip three;
    public AudioClip two;
    public AudioClip one;
    public AudioClip go;
    public AudioClip ohYeah;
    public AudioClip ohNo;
    public AudioClip wow;
    public AudioClip ok;
    public AudioClip achievement;
    public AudioClip youWin;
    public AudioClip youLose;
    public AudioClip highscore;

    public static void ApplyDefaultJoint(ConfigurableJoint joint)
    {
        Instance.defaultConfigurableJointData.Apply(joint);
    }

    public int currentCarID
    {
        get
        {
            return _currentCarID;
        }
        set
        {
            // Setting the same ID is ignored, so currentCar is re-read only when the ID changes.
            // The value is used directly as the container's indexer key.
            if (value == _currentCarID)
                return;

            _currentCarID = value;
            currentCar = playerCars[_currentCarID];
        }
    }

    public static RaceTrackData currentTrackData;
    public static GameType currentGameType;
    public static GameData currentGameData;
    public static int currentTrackID;

    private void Awake()
    {
        // A second copy destroys its whole GameObject, so Instance and the audio pool keep
        // pointing at the first one.
        if (Instance != null && Instance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        Instance = this;
        // This replaces any inspector list with every AudioSource under this object. That set is
        // the pool PlayAudio and PlayAudioQueue draw from.
        audioList = new List<AudioSource>(GetComponentsInChildren<AudioSource>());
        creator = GetComponent<GameCreator>();

        if (eraseDataOnAwake)
            PlayerPrefs.DeleteAll();

        DontDestroyOnLoad(this.gameObject);

        PlayerSavedData.OnPlayerDataLoadComplete += OnDataLoaded;

        StartCoroutine(MenuIntro());
    }

    private void OnLevelWasLoaded(int level)
    {
        Time.timeScale = 1f;

        // Time scale is reset first so no scene starts with the previous one's scale. Build index
        // 0 reruns the intro; any higher index is built by GameCreator.
        if (level > 0)
            creator.CreateGame();
        else
            StartCoroutine(MenuIntro());
    }

    IEnumerator MenuIntro()
    {
        // The short wait lets other objects in the new scene subscribe to the data events before
        // they fire.
        yield return new WaitForSeconds(.1f);
        PlayerSavedData.LoadData(GetCarsIDList(), GetMapIDList());
        OnDataCollected?.Invoke();
        OnDataDistributed?.Invoke();
    }

    private void OnDataLoaded(PlayerData playerData)
    {
        currentCarID = playerData.carID;
    }

    List<int> GetCarsIDList()
    {
        List<int> l = new List<int>();

        for (int i = 0; i < playerCars.Length; i++)
        {
            l.Add(playerCars[i].id);
        }

        return l;
    }

    List<int> GetMapIDList()
    {
        List<int> l = new List<int>();

        for (int i = 0; i < trackContainer.tracksList.Count; i++)
        {
            l.Add(trackContainer.tracksList[i].trackID);
        }

        return l;
    }

    #region SocialComponents

    public static void AskToRate(System.Action onComplete)
    {
        if (Instance.popup == null)
            Instance.popup = FindObjectOfType<SocialPopupManager>();

        Instance.popup.ShowRatePopup(onComplete);
    }

    #endregion

    #region Car and map Data Controll
    public static UpgradableCarData GetCarData(int ID)
    {
        for (int i = 0; i < Instance.playerCars.Length; i++)
        {
            if (Instance.playerCars[i].id == ID)
                return Instance.playerCars[i];
        }

        // With no matching id, this falls back to currentCar, which stays null until a car ID has
        // been set.
        return Instance.currentCar;
    }

    public static UpgradableCarData GetCurrentCarData()
    {
        // -1 means no saved car has been applied yet. This asks for the car whose id is 0, not the
        // first entry.
        if (Instance.currentCarID == -1)
            return GetCarData(0);

        return GetCarData(Instance.currentCarID);
    }

    public static GameData GetGameFromContainer(GameType type)
    {
        List<GameData> l = Instance.gamesContainer.gameModesList;

        for (int i = 0; i < l.Count; i++)
        {
            if (l[i].gameType == type)
                return l[i];
        }

        // Returns null when the container has no mode of that type, so callers must check.
        return null;
    }

    #endregion

    #region GameLaunching

    public static void SetGameMode(GameType type)
    {
        currentGameData = Instance.gamesContainer.GetGameDataFromID(type);
        currentGameType = type;
        OnGameChosen?.Invoke(type);
    }

    static void LaunchGameAfterLogo(int targetTrackID)
    {
        string sceneName = string.Empty;

        List<RaceTrackData> l = Instance.trackContainer.tracksList;

        // The loop has no break, so if two tracks share an ID the last one wins. A matching track
        // with an empty scene name is treated as not found, yet currentTrackData has already been
        // set to it. This path loads synchronously.
        for (int i = 0; i < l.Count; i++)
        {
            if (targetTrackID == l[i].trackID)
            {
                currentTrackData = l[i];
                sceneName = l[i].sceneName;
            }
        }

        if (sceneName != string.Empty)
        {
            currentTrackID = targetTrackID;
            SceneManager.LoadScene(sceneName);
        }
        else
        {
            Debug.Log("There is no scene with id: " + targetTrackID);
        }
    }

    public static void StartGame()
    {
        // currentTrackData must already be set. The load waits for the curtain callback, but
        // OnGameStart below fires right away, before the load begins.
        FindObjectOfType<FadeCurtainGUI>().ShowCurtain(delegate ()
        {
            LoadAsync(currentTrackData.sceneName);
        }, 0f, false);

        OnGameStart?.Invoke();
    }

    private static void LoadAsync(string sceneName)
    {
        // This runs on the singleton because it survives scene loads, so the coroutine is not cut
        // off when the old scene unloads.
        Instance.StartCoroutine(AsyncSceneLoader(sceneName));
    }

    static IEnumerator AsyncSceneLoader(string sceneName)
    {
        AsyncOperation sceneLoad = SceneManager.LoadSceneAsync(sceneName);
        WaitForSeconds waitTime = new WaitForSeconds(.1f);

        // Polls every 0.1 s until the load reports done. The log is the only completion signal.
        yield return waitTime;

        while (!sceneLoad.isDone)
        {
            yield return waitTime;
        }

        Debug.Log("Scene Loaded");

    }

    public static void GoToMenu()
    {
        // The menu is loaded by name. OnLevelWasLoaded reruns MenuIntro only if that scene has
        // build index 0.
        LoadAsync("UITest");
    }



    #endregion

    public static void PlayAudio(AudioClip clip, float volume = 1f, bool forceFirst = false)
    {
        // Uses the first idle source; if every source is busy, the clip is dropped. Button presses
        // always play at 0.3 times the effects volume and ignore the volume argument. For other
        // clips, volume 0.5 with sfxVolume 0.8 gives 0.4.
        for (int i = 0; i < Instance.audioList.Count; i++)
        {
            if (!Instance.audioList[i].isPlaying)
            {
                if (clip == Instance.buttonPress)
                {
                    Instance.audioList[i].volume = .3f * OptionsControl.sfxVolume;
                }
                else
                {
                    Instance.audioList[i].volume = volume * OptionsControl.sfxVolume;
                }

                Instance.audioList[i].clip = clip;
                Instance.audioList[i].Play();

                return;
            }
        }
    }

    public static void PlayAudioQueue(List<AudioClip> clips, float volume = 1f)
    {
        for (int i = 0; i < Instance.audioList.Count; i++)
        {
            if (!Instance.audioList[i].isPlaying)
            {
                // Unlike PlayAudio, this volume is not scaled by OptionsControl.sfxVolume.
                Instance.audioList[i].volume = volume;
                Instance.StartCoroutine(Instance.PlayQueue(clips, Instance.audioList[i]));

                return;
            }
        }
    }

    public IEnumerator PlayQueue(List<AudioClip> clips, AudioSource source)
    {
        for (int i = 0; i < clips.Count; i++)
        {
            source.clip = clips[i];
            source.Play();

            // Each clip starts once the previous one stops playing, and the coroutine ends after
            // the last clip.
            while (source.isPlaying)
                yield return null;
        }
    }
}
