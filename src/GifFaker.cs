/*
 * Track thumbnail that fakes a GIF by showing its sprites one after another on its child Image,
 * one every frameTime seconds, until StopAnimate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GifFaker : MonoBehaviour
{
    public List<Sprite> sprites = new List<Sprite>();
    public float frameTime = 0.1f;

    public void Animate()
    {
        StopAnimate();
        StartCoroutine(Cycle());
    }

    public void StopAnimate()
    {
        StopAllCoroutines();
    }

    public void ResetSprite()
    {
        GetComponentInChildren<Image>().sprite = sprites[0];
    }

    IEnumerator Cycle()
    {
        Image image = GetComponentInChildren<Image>();
        int frame = 0;

        while (true)
        {
            yield return new WaitForSeconds(frameTime);
            frame = (frame + 1) % sprites.Count;
            image.sprite = sprites[frame];
        }
    }
}
