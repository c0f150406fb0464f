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
        
    }
    void OnTwitterShared()
    {
       
    }
    void OnTwitterCancelled()
    {
       
    }
}
