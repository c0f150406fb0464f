/*
 * Plays the title music after a short delay at the options music volume times audioVolume. It
 * fades the music to silence over one second when AppController raises OnGameStart. Subscriptions
 * made on enable are removed on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MenuAudioController : MonoBehaviour
{
    public AudioSource source;
    public AudioClip titleScreenAudio;
    public float audioVolume = 0.1f;

    void OnEnable()
    {
        // OnGameStart takes no arguments, so this binds the parameterless FadeOutAudio overload.
        AppController.OnGameStart += FadeOutAudio;

        if(source == null)
        {
            source = GetComponent<AudioSource>();
        }

        source.clip = titleScreenAudio;

        OptionsControl.OnMusicVolumeChanged += ChangeMusicValue;

        StartCoroutine(DelayedMusicStart());
    }

    IEnumerator DelayedMusicStart()
    {
        yield return new WaitForSeconds(.1f);

        // With music volume 1 and audioVolume 0.1, this gives 0.1.
        source.volume = OptionsControl.musicVolume * audioVolume;
        source.Play();
    }

    void OnDisable()
    {
        AppController.OnGameStart -= FadeOutAudio;

        OptionsControl.OnMusicVolumeChanged -= ChangeMusicValue;
    }

    void FadeOutAudio(AudioClip newClip)
    {
        // DOFade tweens the source's volume. The new clip is swapped in only after the one-second
        // fade to zero completes.
        source.DOFade(0f, 1f).Play().OnComplete(delegate ()
        {
            source.clip = newClip;
            source.Play();
            // This fades back to audioVolume itself, not scaled by the music volume.
            source.DOFade(audioVolume, 1f).Play();
        });
    }

    void FadeOutAudio()
    {
        source.DOFade(0f, 1f).Play();
    }

    void ChangeMusicValue(float value)
    {
        source.volume = value * audioVolume;
    }
}
