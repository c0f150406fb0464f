/*
 * Connects the SFX and music sliders to static volume values, the player's saved data and two
 * static change events. When AppController reports that data was collected, Init loads the saved
 * volumes into the statics and the sliders. Moving a slider updates all three, and closing the
 * screen of the AnimatedElement on the same object writes the data to storage.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsControl : MonoBehaviour 
{
	public static float sfxVolume = 1;
	public static float musicVolume = 1;

	public Slider SFXslider;
	public Slider MusicSlider;

	public static System.Action<float> OnSFXVolumeChanged;
	public static System.Action<float> OnMusicVolumeChanged;

	void Awake()
	{
		// An AnimatedElement must be on the same object; hiding it raises OnScreenClose, and that
		// is when the volumes are saved.
		GetComponent<AnimatedElement>().OnScreenClose += SaveVolumeData;
	}

	void OnEnable()
	{
		AppController.OnDataCollected += Init;

		SFXslider.onValueChanged.AddListener(SetSFX);
		MusicSlider.onValueChanged.AddListener(SetMusic);
	}

	void OnDisable () 
	{
		AppController.OnDataCollected -= Init;

		SFXslider.onValueChanged.RemoveAllListeners();
		MusicSlider.onValueChanged.RemoveAllListeners();
	}

	private void Init()
	{
		PlayerData datahandler = PlayerSavedData.Instance.currentPlayerData;

		SetSFX(datahandler.sfxVolume);
		SetMusic(datahandler.musicVolume);
		
		// Setting the slider value may raise onValueChanged and call SetSFX again with the same
		// value.
		SFXslider.value = sfxVolume;
		MusicSlider.value = musicVolume;
	}

	private void SetSFX(float value)
	{
		sfxVolume = value;

		if (OnSFXVolumeChanged != null)
			OnSFXVolumeChanged(value);

		// This only changes the data in memory; it is written out in SaveVolumeData.
		PlayerSavedData.Instance.currentPlayerData.sfxVolume = value;
	}
	private void SetMusic(float value)
	{
		musicVolume = value;

		if (OnMusicVolumeChanged != null)
			OnMusicVolumeChanged(value);

		PlayerSavedData.Instance.currentPlayerData.musicVolume = value;
	}

	private void SaveVolumeData()
	{
		PlayerSavedData.SaveData();
		Debug.Log("Data Saved");
	}		
}
