/*
 * Runs a rate-the-app popup. ShowRatePopup fades in the canvas group, scales up the first box and
 * stores a callback. Rate opens the store page, marks the game as rated and swaps to a second box,
 * whose continue button closes the popup. No marks the game as rated and closes; later marks it as
 * not rated and closes. Every way of closing fades out, stops blocking raycasts and then calls the
 * stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SocialPopupManager : MonoBehaviour
{
	public CanvasGroup cg;
	public Transform box;
	public Transform box2;
	public Button noButton;
	public Button rateButton;
	public Button laterButton;
	public Button continueButton;

	System.Action onComplete;

	private void OnEnable()
	{
		noButton.onClick.AddListener(OnNoClick);
		rateButton.onClick.AddListener(OnRateClick);
		laterButton.onClick.AddListener(OnLaterClick);
		continueButton.onClick.AddListener(OnContinueClick);
	}

	private void OnDisable()
	{
		noButton.onClick.RemoveListener(OnNoClick);
		rateButton.onClick.RemoveListener(OnRateClick);
		laterButton.onClick.RemoveListener(OnLaterClick);
		continueButton.onClick.RemoveListener(OnContinueClick);
	}

	public void ShowRatePopup(System.Action newOnComplete)
	{
		// Raycasts are blocked at once, before the fade finishes, so nothing behind the popup can
		// be clicked.
		cg.blocksRaycasts = true;
		cg.DOFade(1, 0.45f).Play();
		// The popup becomes interactable only after the scale-in completes, so clicks during the
		// animation are ignored.
		box.DOScale(1f, 0.45f).Play().OnComplete(()=> { cg.interactable = true; });

		onComplete = newOnComplete;
	}

	private void OpenPopup2()
	{
		box2.DOScale(1f, 0.45f).Play();
	}
	
	private void OnContinueClick()
	{
		cg.interactable = false;
		cg.DOFade(0, 0.45f).Play();
		box2.DOScale(0f, 0.45f).Play().OnComplete(()=> 
		{ 
			cg.blocksRaycasts = false;
			if(onComplete != null)
				onComplete(); 
		});
	}

	private void OnRateClick()
	{
		string appUrl = "https://play.google.com/store/apps/details?id=com.RalreVex.SlotRace";
		Application.OpenURL(appUrl);
		PlayerSavedData.SetGameRated(true);
		// The first box shrinks first, and the second box grows only after that tween completes.
		box.DOScale(0f, 0.45f).Play().OnComplete(() => { OpenPopup2(); });
	}

	private void OnNoClick()
	{
		PlayerSavedData.SetGameRated(true);
		ClosePopup();
	}

	private void OnLaterClick()
	{
		PlayerSavedData.SetGameRated(false);
		ClosePopup();
	}
	
	private void ClosePopup()
	{
		cg.interactable = false;
		cg.DOFade(0, 0.45f).Play();
		box.DOScale(0f, 0.45f).Play().OnComplete(()=> 
		{ 
			// Raycasts are released only after the scale-out ends, just before the callback runs.
			cg.blocksRaycasts = false;
			if(onComplete != null)
				onComplete(); 
		});
	}
}
