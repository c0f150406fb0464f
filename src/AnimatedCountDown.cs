/*
 * Runs a sprite countdown on a single Image and calls back when it ends. Countdown shrinks the
 * image and starts the coroutine. The coroutine raises OnCountdownStart and locks the pause
 * button. It pops each sprite but the last in and out with a voice clip, then shows the last one
 * with the go sound before calling OnComplete and unlocking pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnimatedCountdown : MonoBehaviour
{
    public List<Sprite> countdownImages = new List<Sprite>();
    public Image countdownImage;
    public Button pauseButton;

    public static System.Action OnCountdownStart;

    public void Countdown(System.Action OnComplete = null)
    {
        // Near-zero scale so each DOScale to 1 grows the sprite from nothing.
        countdownImage.transform.localScale = Vector3.one * 0.001f;
        countdownImage.enabled = true;
        StartCoroutine(StartCountdown(OnComplete));
    }

    IEnumerator StartCountdown(System.Action OnComplete = null)
    {
        if (OnCountdownStart != null)
        {
            OnCountdownStart();
        }
        pauseButton.interactable = false;

        // Stops one short of the end, leaving the last sprite for the go step; each pass lasts
        // about 1.25 s (0.25 grow, 0.75 hold, 0.25 shrink).
        for (int i = 0; i < countdownImages.Count - 1; i++)
        {
            countdownImage.sprite = countdownImages[i];
            yield return countdownImage.transform.DOScale(1, 0.25f).SetEase(Ease.Linear).Play().WaitForCompletion();
            switch (i)
            {
                case 0:
                    AppController.PlayAudio(AppController.Instance.three, 1f);
                    break;
                case 1:
                    AppController.PlayAudio(AppController.Instance.two, 1f);
                    break;
                case 2:
                    AppController.PlayAudio(AppController.Instance.one, 1f);
                    PopupController.Instance.HideBanner();
                    break;
            }
            yield return new WaitForSeconds(0.75f);
            yield return countdownImage.transform.DOScale(0.001f, 0.25f).SetEase(Ease.Linear).Play().WaitForCompletion();
        }
        countdownImage.sprite = countdownImages[countdownImages.Count - 1];
        AppController.PlayAudio(AppController.Instance.go, 0.3f);
        // Yields the tween object rather than WaitForCompletion, so the coroutine moves on after
        // about a frame and OnComplete runs while the go sprite is still growing.
        yield return countdownImage.transform.DOScale(1, 0.25f).SetEase(Ease.Linear).Play();
        countdownImage.transform.DOScale(0.001f, 0.25f).SetEase(Ease.Linear).Play().SetDelay(0.75f).OnComplete(() =>
        {
            countdownImage.enabled = false;
        });
        if (OnComplete != null)
        {
            OnComplete();
        }
        pauseButton.interactable = true;
    }
}
