/*
 * Shows and hides a single unlock pop-up with scale tweens and sounds. ShowPopup fills in the
 * texts and the optional image and scales the panel up. The close button runs HidePopup, which
 * scales the panel down and, once it is hidden, clears
 * AnimatedRaceResultsController.unlockablePaused so the waiting unlock loop can show the next
 * item.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnlockedPopupController : MonoBehaviour
{
    public Transform background;
    public TextMeshProUGUI unlockInfo, nameText;
    public Image unlockImage;
    public Button closeButton;

    public float soundLevel = 0.75f;

    /// <summary>
    /// The listener added here is removed in OnDisable, so each enable adds it once; the panel and
    /// the close button start hidden.
    /// </summary>
    private void OnEnable()
    {
        closeButton.onClick.AddListener(HidePopup);

        closeButton.gameObject.SetActive(false);
        background.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        closeButton.onClick.RemoveListener(HidePopup);
    }

    /// <summary>
    /// Show popup.
    /// </summary>
    /// <param name="unlockedType">Text that describes type of what we unlock - car or track</param>
    /// <param name="newImg">Image for the unlocked thing</param>
    public void ShowPopup(string unlockedType, string unlockedName, Sprite newImg = null)
    {
        closeButton.gameObject.SetActive(true);
        AppController.PlayAudio(AppController.Instance.achievement, 0.7f, false);

        unlockInfo.text = "You've just unlocked a new " + unlockedType;

        // Without a sprite the image component is disabled rather than showing whatever sprite it
        // held.
        if (newImg != null)
        {
            unlockImage.enabled = true;
            unlockImage.sprite = newImg;
        }
        else
        {
            unlockImage.enabled = false;
        }

        nameText.text = unlockedName;
        // Scale starts near zero, and the close button becomes interactable only when the OutBack
        // grow finishes.
        background.transform.localScale = Vector3.one * 0.001f;
        background.gameObject.SetActive(true);

        background.DOScale(1, 0.6f).SetEase(Ease.OutBack).Play().OnComplete(() => 
        {
            closeButton.interactable = true;
        });
    }

    private void HidePopup()
    {
        // Disabling the button first stops repeated clicks during the shrink; the shared flag is
        // cleared only after the panel is fully hidden.
        closeButton.interactable = false;

        background.DOScale(0.001f, 0.6f).SetEase(Ease.InBack).Play().OnComplete(() =>
        {
            background.gameObject.SetActive(false);
            closeButton.gameObject.SetActive(false);
            AnimatedRaceResultsController.unlockablePaused = false;
        });

        AppController.PlayAudio(AppController.Instance.buttonPress, soundLevel, false);
    }
}
