/*
 * Sets a text area to the message mapped to a screen ID when AnimatedUIManager opens that screen;
 * IDs without an entry keep the previous text. The manager is found once and kept across enable
 * cycles, and the handler is unsubscribed on disable.
 */
using UnityEngine;
using TMPro;

public class ScreenChangeStringHandler : MonoBehaviour
{
	public TextMeshProUGUI textArea;

	[System.Serializable]
	public class ScreenMessagesSerializable : SerializableDictionary<ScreenID, string> { }
	public ScreenMessagesSerializable screenMessages = new ScreenMessagesSerializable();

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

	private void ScreenSwitchHandler(ScreenID ID)
	{
		if(screenMessages.ContainsKey(ID))
		{
			textArea.text = screenMessages[ID];
		}
	}
}
