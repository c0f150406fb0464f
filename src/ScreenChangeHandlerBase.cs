/*
 * Abstract base for components that react when AnimatedUIManager opens a screen. It finds the
 * manager on enable, subscribes the derived class's ScreenSwitchHandler to OnScreenOpen and
 * unsubscribes it on disable. Sprites for each screen are kept in screenData.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public abstract class ScreenChangeHandlerBase<T> : MonoBehaviour
	{
		[System.Serializable]
		public class MessageSerializable : SerializableDictionary<ScreenID, Sprite> { }
		public MessageSerializable screenData = new MessageSerializable();

		private AnimatedUIManager uiManager;

		private void OnEnable()
		{
			if(uiManager == null)
				uiManager = FindObjectOfType<AnimatedUIManager>();
			uiManager.OnScreenOpen += ScreenSwitchHandler;
		}

		private void OnDisable()
		{
			if (uiManager != null)
				uiManager.OnScreenOpen -= ScreenSwitchHandler;
		}

		protected abstract void ScreenSwitchHandler(ScreenID ID);

	}
