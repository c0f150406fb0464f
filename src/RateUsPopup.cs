/*
 * Rate-us popup with two panels: firstBox asks, and secondBox appears after rating and closes
 * through the continue button. Showing blocks input at once and enables interaction only after
 * firstBox finishes scaling up. Hiding cuts input first, shrinks secondBox, then runs the base
 * fade and firstBox shrink, which finally calls the callback stored by ShowPopup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RateUsPopup : PopupBase
{
    public Button neverAskButton;
    public Button rateButton;
    public Button laterButton;
    public Button continueButton;
    public Transform secondBox;
    public static RateUsPopup Instance;

    public override void SetListeners()
    {
        // Set here, on enable, so Instance stays null until the popup object has been enabled
        // once.
        Instance = this;
        neverAskButton.onClick.AddListener(OnNeverAskClick);
        rateButton.onClick.AddListener(OnRateClick);
        laterButton.onClick.AddListener(OnLaterClick);
        continueButton.onClick.AddListener(OnContinueClick);
    }

    public override void RemoveListeners()
    {
        neverAskButton.onClick.RemoveListener(OnNeverAskClick);
        rateButton.onClick.RemoveListener(OnRateClick);
        laterButton.onClick.RemoveListener(OnLaterClick);
        continueButton.onClick.RemoveListener(OnContinueClick);
    }

    public override void ShowPopup(Action OnCompleteAction)
    {
        base.ShowPopup(OnCompleteAction);
        myCG.blocksRaycasts = true;

        myCG.DOFade(1, .45f).Play();

        firstBox.DOScale(1, .45f).Play().OnComplete(() =>
        {
            myCG.interactable = true;
        });
    }

    public override void HidePopup()
    {
        myCG.interactable = false;
        myCG.blocksRaycasts = false;

        secondBox.DOScale(0, .45f).Play().OnComplete(() =>
        {
            base.HidePopup();
        });
    }

    void OnNeverAskClick()
    {
        // Never-ask stores the same rated flag as rating, which keeps PopupController from showing
        // the popup again.
        PlayerSavedData.SetGameRated(true);
        HidePopup();
    }

    void OnRateClick()
    {
        string storeUrl = "https://play.google.com/store/apps/details?id=com.RalreVex.SlotRace";
        Application.OpenURL(storeUrl);
        PlayerSavedData.SetGameRated(true);

        firstBox.DOScale(0, .45f).Play().OnComplete(() =>
        {
            // firstBox shrinks fully before secondBox grows, 0.45 seconds each.
            secondBox.DOScale(1, .45f).Play();
        });
    }

    void OnLaterClick()
    {
        // Marks the game as not rated, so the popup can return once the counter reaches its limit
        // again.
        PlayerSavedData.SetGameRated(false);
        HidePopup();
    }

    void OnContinueClick()
    {
        HidePopup();
    }
}
