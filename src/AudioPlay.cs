/*
 * Plays clips from clipList on the required AudioSource, either a single clip chosen by index or
 * every clip in order with a pause between them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioPlay : MonoBehaviour
{
    public int index;
    public List<AudioClip> clipList = new List<AudioClip>();

    public float iterateDelay = 0.5f;
    public bool iterate;
    AudioSource source;
    [ContextMenu("Play")]
    public void PlayAudio()
    {
        if (source == null)
        {
            source = GetComponent<AudioSource>();
        }

        if (clipList.Count > 0)
        {
            if (!iterate)
            {
                // An index at or past the end falls back to the first clip, e.g. index 5 with 3
                // clips plays clip 0.
                source.clip = index < clipList.Count ? clipList[index] : clipList[0];
                source.Play();
            }
            else
            {
                StartCoroutine(Iterate());
            }
        }

    }

    IEnumerator Iterate()
    {
        yield return null;

        for (int i = 0; i < clipList.Count; i++)
        {
            source.clip = clipList[i];

            source.Play();
            // Each clip must stop playing, then iterateDelay seconds pass, before the next one
            // starts.
            while(source.isPlaying)
            {
                yield return null;
            }
            yield return new WaitForSeconds(iterateDelay);
        }
    }
}
