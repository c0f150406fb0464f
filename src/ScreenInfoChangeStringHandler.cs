/*
 * Shows the name of the selected car or track in one text area. On the garage screen it shows the
 * current car's name, on track selection the first track's name, and on other screens it clears
 * the text. While enabled, it also follows the car and track change events of PlayerGarage and
 * PlayerTrackSelect.
 */
using UnityEngine;
using TMPro;

public class ScreenInfoChangeStringHandler : MonoBehaviour
	{
		public TextMeshProUGUI textArea;

		private PlayerGarage garage;
		private PlayerTrackSelect trackSelect;
		private AnimatedUIManager uiManager;

		/// <summary>
		/// References are found here, before OnEnable subscribes, so the scene must contain a
		/// PlayerGarage, a PlayerTrackSelect and an AnimatedUIManager.
		/// </summary>
		private void Awake()
		{
			if(garage == null)
				garage = FindObjectOfType<PlayerGarage>();
			
			if(trackSelect == null)
				trackSelect = FindObjectOfType<PlayerTrackSelect>();

			if(uiManager == null)
				uiManager = FindObjectOfType<AnimatedUIManager>();
		}

		private void OnEnable()
		{
			garage.onCarChanged += OnCarChange;
			trackSelect.OnTrackChanged += OnTrackChange;

			uiManager.OnScreenOpen += ScreenSwitchHandler;
		}

		private void OnDisable()
		{
			if (garage != null)
				garage.onCarChanged -= OnCarChange;

			if (trackSelect != null)
				trackSelect.OnTrackChanged -= OnTrackChange;

			if (uiManager != null)
				uiManager.OnScreenOpen -= ScreenSwitchHandler;
		}

		private void OnCarChange(int ID)
		{
			textArea.text = AppController.GetCarData(ID).carName;
		}

		private void OnTrackChange(int ID)
		{
			// The ID is used directly as an index into tracksList.
			textArea.text = AppController.Instance.trackContainer.tracksList[ID].trackName;
		}

		private void ScreenSwitchHandler(ScreenID ID)
		{
			switch (ID)
			{
				case ScreenID.SELECT_TRACK:
					// Opening track selection always shows the track at index 0, not a remembered
					// choice.
					OnTrackChange(0);
					break;
				case ScreenID.GARAGE:
					OnCarChange(AppController.GetCurrentCarData().id);
					break;
				default:
					textArea.text = string.Empty;
					break;
			}
		}
	}
