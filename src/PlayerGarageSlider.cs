/*
 * Animates an image's fill amount to newValue / maxValue, easing with OutBack by default.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayerGarageSlider : MonoBehaviour
{
    public Image fillImage;
    public float tweenDuration = 0.3f;
    public Ease easing = Ease.OutBack;

    public void UpdateValue(float newValue, float maxValue)
    {
        float value = newValue / maxValue;
        // Killing the running fill tween lets a new value take over at once instead of both tweens
        // running together.
        fillImage.DOKill();
        fillImage.DOFillAmount(value, tweenDuration).SetEase(easing).Play();
    }
}
