/*
 * Plays a one-shot burst in which star images fly out from the centre in a ring while shrinking,
 * then hides the group and puts the stars back for the next run.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LittleStarsAnim : MonoBehaviour
{
    public List<Image> stars = new List<Image>();
    public float radius = 5f;
    public float currentScale = 2.2f;

    [ContextMenu("Animate stars")]
    public void AnimateStars()
    {
        // With no stars assigned, every Image under this object, itself included, joins the burst.
        if (stars.Count < 1){
            stars = new List<Image>(GetComponentsInChildren<Image>());
            
        }

        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].rectTransform.localScale = Vector2.one * currentScale;
        }

        GetComponent<CanvasGroup>().alpha = 1;

        float wait = 0;

        for (int i = 0; i < stars.Count; i++)
        {
            // Spaces stars evenly round the circle: 8 stars sit 45 degrees apart, each at 0.8 to
            // 1.2 times radius, so 4 to 6 units with radius 5.
            float angle = (i * (Mathf.PI * 2) / stars.Count);
            Vector2 pos = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius * Random.Range(0.8f, 1.2f);

            float localWait = Random.Range(0.2f, .7f);

            // Keeps the latest end time of any star's scale tween, delay plus 1.2 s, so ResetStars
            // waits for the slowest star; delays of 0.3 and 0.6 give 1.8.
            wait = (localWait + 1.2f) > wait ? localWait + 1.2f : wait;

            stars[i].rectTransform.DOAnchorPos(pos, 1).SetDelay(localWait).Play();
            stars[i].rectTransform.DOScale(0, 1.2f).SetDelay(localWait).Play();

        }
        Invoke(nameof(ResetStars), wait);
    }

    [ContextMenu("Reset stars")]
    public void ResetStars()
    {
        GetComponent<CanvasGroup>().alpha = 0;
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].rectTransform.anchoredPosition = Vector2.zero;
            stars[i].rectTransform.localScale = Vector2.one * currentScale;
        }
    }

}
