/*
 * Shows this object's CanvasGroup only on the garage and track-selection screens and hides it
 * (alpha 0) on every other screen that AnimatedUIManager opens. The group is made non-interactable
 * on enable. The lock image is switched on and off separately through ShowLock and HideLock.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenInfoChangeLock : MonoBehaviour
	{
		private CanvasGroup canvas;
		public Image lockImage;

		private AnimatedUIManager uiManager;

		private void OnEnable()
		{
			if(uiManager == null)
				uiManager = FindObjectOfType<AnimatedUIManager>();
			
			if(canvas == null)
				canvas = GetComponent<CanvasGroup>();

			// Only alpha changes from screen to screen; this class never turns interactable back
			// on.
			canvas.interactable = false;

			uiManager.OnScreenOpen += ScreenSwitchHandler;
		}

		private void OnDisable()
		{
			if (uiManager != null)
				uiManager.OnScreenOpen -= ScreenSwitchHandler;
		}

		private void ScreenSwitchHandler(ScreenID newID)
		{
			switch (newID)
			{
				case ScreenID.GARAGE:
					canvas.alpha = 1;
					break;
				case ScreenID.SELECT_TRACK:
					canvas.alpha = 1;
					break;
				default:
					canvas.alpha = 0;
					break;
			}
		}

		public void ShowLock()
		{
			lockImage.gameObject.SetActive(true);
		}

		public void HideLock()
		{
			lockImage.gameObject.SetActive(false);
		}

	}
