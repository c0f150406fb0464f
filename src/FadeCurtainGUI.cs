/*
 * Covers and uncovers the screen with a curtain made of a background image that fills horizontally
 * and a logo that slides to centre. ShowCurtain fills from the left, drops the logo in, waits an
 * optional delay and then calls back. HideCurtain drains the fill toward the right, lifts the logo
 * away, then disables the group before calling back. SetGroup switches input blocking and
 * visibility together.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FadeCurtainGUI : MonoBehaviour
{
    public Image background;
    public Image logo;
    public Image fadeImg;
    public CanvasGroup group;
    float bgDuration = 0.45f;

    public bool enabledAtStart = true;

    private void Awake()
    {
        if (!enabledAtStart)
        {
            SetGroup(false);
            logo.rectTransform.anchoredPosition = new Vector2(0, logo.rectTransform.rect.height);
            background.fillAmount = 0;
        }
        else
        {
            logo.rectTransform.anchoredPosition = Vector2.zero;
            // When the curtain starts covered, it lifts by itself after one second through the
            // Hide context method.
            this.Invoke("Hide", 1f);
        }
    }

    [ContextMenu("Show")]
    void Show()
    {
        ShowCurtain();
    }

    [ContextMenu("Hide")]
    void Hide()
    {
        HideCurtain();
    }

    void SetGroup(bool value)
    {
        group.blocksRaycasts = value;
        group.interactable = value;
        // Turning the group on resets the fill to empty so Show can wipe it in; turning it off
        // leaves it full.
        background.fillAmount = value ? 0 : 1;
        group.alpha = value ? 1 : 0;
    }

    public void ShowCurtain(System.Action OnComplete = null, float delay = 0f, bool fade = false)
    {
        PopupController.Instance.ShowBanner();
        SetGroup(true);
        background.fillOrigin = (int)Image.OriginHorizontal.Left;

        Sequence seq = DOTween.Sequence();
        seq.Append(DOTween.To(() => background.fillAmount, x =>
        {
            background.fillAmount = x;
        }, 1, bgDuration).SetEase(Ease.Linear).SetDelay(0.25f));

        // OnComplete is set on the whole sequence, so the callback runs only after the interval
        // appended next.
        seq.Append(logo.rectTransform.DOAnchorPos(Vector2.zero, 0.35f).SetEase(Ease.OutQuad)).OnComplete(() =>
        {
            if (OnComplete != null)
            {
                OnComplete();
            }
        });
        seq.AppendInterval(delay);

        if (fade)
        {
            // Runs outside the sequence, fading the overlay in after bgDuration.
            fadeImg.DOFade(1, 0.75f).Play().SetDelay(bgDuration);
        }

        seq.Play();
    }

    public void HideCurtain(System.Action OnComplete = null)
    {
        Sequence seq = DOTween.Sequence();

        background.fillOrigin = (int)Image.OriginHorizontal.Right;

        seq.Append(DOTween.To(() => background.fillAmount, x =>
        {
            background.fillAmount = x;
        }, 0, bgDuration).SetEase(Ease.Linear).SetDelay(0.25f));

        seq.Append(logo.rectTransform.DOAnchorPos(new Vector2(0, logo.rectTransform.rect.height), 0.35f).SetEase(Ease.InQuad).OnComplete(() =>
        {
            SetGroup(false);
            if (OnComplete != null)
            {
                OnComplete();
            }
        }));

        seq.Play();
    }
}
