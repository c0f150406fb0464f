using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Fades blackoutImage out over 0.6 seconds after a one second delay, then disables this object.
/// </summary>
public class Blackout : MonoBehaviour {
    public Image blackoutImage;
    public Ease easing = Ease.Linear;

    /// <summary>
    /// Static, so it is shared by every instance for the session: only the first fade to finish
    /// skips PopupController.HideBanner, and every later one calls it.
    /// </summary>
    static bool first = true;
	// Use this for initialization
	void Awake ()
    {
        blackoutImage.gameObject.SetActive(true);


        blackoutImage.DOFade(0, .6f).SetDelay(1f).SetEase(easing).Play().OnComplete(() =>
        {

            this.gameObject.SetActive(false);

            if (!first)
            {
                PopupController.Instance.HideBanner();
            }
            first = false;

        });
	}
}
