/*
 * Shows a row of stars by marking or unmarking Star components with staggered delays. SetStars
 * compares the wanted count with how many stars are already marked and changes only the
 * difference, playing a gain sound for each newly marked star. OnEnable either fills three stars,
 * resets them all, or leaves them as they are.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerStars : MonoBehaviour 
{
	public bool fillOnEnable;
	public bool skipResetOnEnable;
	public float delayBetweenStars = 0.15f;

	public List<Star> starsList = new List<Star>();

	public float soundLevel = 0.7f;
	public bool playSound = true;

	void OnEnable()
	{
		if(skipResetOnEnable)
			return;

		if(fillOnEnable)
			SetStars(3);
		else
			Reset();
	}

	void OnDisable()
	{

	}

	public void Reset()
	{
		for (int i = 0; i < starsList.Count; i++)
		{
			starsList[i].Reset();
		}
	}

	/// <summary>
	/// With three stars, one of them marked, and a delay of 0.15, SetStars(3) marks index 1 after
	/// 0.15 s and index 2 after 0.3 s. From three marked, SetStars(0) unmarks index 2 after 0.15 s,
	/// index 1 after 0.3 s and index 0 after 0.45 s.
	/// </summary>
	public void SetStars(int amount)
	{
		int markedStars = GetMarkedStars();

		int dif = amount - markedStars;

		if(dif < 0)
		{
			for (int i = markedStars - 1; i > amount - 1; i--)
			{
				starsList[i].MarkStar(false, (3 - i) * delayBetweenStars, null);
			}
		}

		if(dif > 0)
		{
			for (int i = markedStars; i < amount; i++)
			{
				AudioClip toPlay = null;

				if(playSound)
				{
					// Indexes 0 and 1 play starGain; index 2 and above play threeStarGain.
					toPlay = i <= 1 ? AppController.Instance.starGain : AppController.Instance.threeStarGain;
				}

				starsList[i].MarkStar(true, i * delayBetweenStars,

				() => { if(toPlay != null) AppController.PlayAudio(toPlay, soundLevel, false); });
			}
		}
	}

	private int GetMarkedStars()
	{
		int total = 0;
		foreach (var star in starsList)
		{
			if(star.isMarked)
				total++;
		}
		return total;
	}

	public void EnableStars(bool value)
	{
		for (int i = 0; i < starsList.Count; i++)
		{
			// This switches each star's parent object, not the star itself.
			starsList[i].transform.parent.gameObject.SetActive(value);
		}
	}
}
