/*
 * A button opens a Twitter share intent for the store link and records the share in
 * PlayerSavedData; the listener is attached only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialController : MonoBehaviour
{
    public Button twitter;

	// Use this for initialization
	void Awake ()
    {
	}
    private void OnEnable()
    {
        twitter.onClick.AddListener(OnTwitterClick);
    }
    private void OnDisable()
    {
        twitter.onClick.RemoveListener(OnTwitterClick);
    }



	void OnTwitterClick ()
    {
        string appUrl = "https://play.google.com/store/apps/details?id=com.RalreVex.SlotRace";
        // The link is percent-encoded so it stays a single query value; the share is saved as soon
        // as the page opens, with no confirmation that anything was posted.
        Application.OpenURL("https://twitter.com/intent/tweet?url=" + System.Uri.EscapeDataString(appUrl));
        OnTwitterShared();
    }
    void OnTwitterShared()
    {
        PlayerSavedData.SaveShareData();
    }
    void OnTwitterCancelled()
    {
       
    }
}
