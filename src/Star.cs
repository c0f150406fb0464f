/*
 * Animates one rating star. MarkStar tweens the fill image to full or empty after an optional
 * delay and pulses its scale, then plays the little-stars effect and an optional callback. Reset
 * clears the star instantly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class Star : MonoBehaviour
{
    public bool isMarked;
    public Image starFilling;
    public LittleStarsAnim littleStars;

    public void MarkStar(bool value, float delay = 0f, System.Action OnComplete = null)
    {

        if (littleStars == null)
        {

            littleStars = GetComponentInChildren<LittleStarsAnim>();
        }

        // Kills the tweens on the fill image so a new call replaces one still running.
        starFilling.DOKill();

        starFilling.DOFillAmount(value ? 1 : 0, 0.35f).SetDelay(delay).OnStart(() =>
        {

            starFilling.rectTransform.DOScale(value ? 1.5f : 1f, 0.35f).Play().SetLoops(2, LoopType.Yoyo);
        }).OnComplete(() =>
        {

            if (littleStars != null)
            {
                littleStars.AnimateStars();
            }

            if (OnComplete != null)
            {

                OnComplete.Invoke();
            }
        }).Play();

        // isMarked changes at once, before the fill tween finishes.
        isMarked = value;
    }

    public void MarkInactive()
    {

    }

    IEnumerator DelayedInvoke(System.Action toDo, float delay)
    {

        yield return null;
        yield return new WaitForSeconds(delay);
        toDo();
    }

    public void Reset()
    {

        starFilling.fillAmount = 0f;
        isMarked = false;
    }
}
