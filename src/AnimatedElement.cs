/*
 * Scales a list of transforms up or down with DOTween tweens, one after another, and returns how
 * long that takes so a caller can wait for it. AnimateElement starts the tweens and raises
 * OnScreenClose when hiding. SetObjects switches the objects on or off, either through a shared
 * parent or one by one. Interaction and SetInteractable control input through the CanvasGroup that
 * the component requires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class AnimatedElement : MonoBehaviour
{
	public bool skipAnimation;

	[Header("Only for us, no effect on script")]
	public string objName = "default";
	public List<Transform> objectsToAnimate = new List<Transform>();

	public CanvasGroup canvasGroup;

	public float initialDelay = 0.1f;
	public float elementsDelay = 0.1f;
	public Transform parentElement;

	public float easeTime = 0.25f;
	public Ease easeIn = Ease.Linear;
	public Ease easeOut = Ease.Linear;

	public AnimationDelay animDelay;

	public Action OnScreenClose;

	void Awake()
	{
	}

	public void Interaction(bool value)
	{
		if(canvasGroup != null)
			canvasGroup.interactable = value;
	}

	/// <summary>
	/// When showing, elements run in list order; when hiding, the index is mirrored so the last
	/// element shrinks first. With three objects, initialDelay 0.1, elementsDelay 0.1 and easeTime
	/// 0.25, the last delay is 2*0.1+0.1 = 0.3, so 0.55 is returned. An empty list returns
	/// easeTime.
	/// </summary>
	public float AnimateElement(bool value)
	{
		if(value == false && OnScreenClose != null)
		{
			OnScreenClose();
		}

		float returnTime = 0;
		for (int i = 0; i < objectsToAnimate.Count; i++)
		{		
			// Skipping sets each object to full scale, even when hiding, and the method then
			// returns a fixed 0.1.
			if(skipAnimation)
			{
				objectsToAnimate[i].localScale = Vector3.one;
				continue;
			}
			
			int newIndex = value ? i : objectsToAnimate.Count - 1 - i;
			Transform trRef = objectsToAnimate[newIndex];

			trRef.DOScale(value? 1 : 0f, easeTime).SetEase(value? easeIn : easeOut).SetDelay(

				animDelay == AnimationDelay.IMMEDIATE ? 0 : (i * elementsDelay + initialDelay)).Play();

			// This uses the loop counter, not newIndex, so the value is the delay of the last
			// tween in either direction. It is computed this way even when animDelay is IMMEDIATE.
			returnTime = i * elementsDelay + initialDelay;
		}

		if(skipAnimation)
			return 0.1f;
		else
			return returnTime + easeTime;
	}

	public void SetObjects(bool value)
	{
		// When a parent is set, it is switched instead of the individual objects.
		if(parentElement != null)
		{
			parentElement.gameObject.SetActive(value);
		}
		else
		{
			for (int i = 0; i < objectsToAnimate.Count; i++)
			{
				objectsToAnimate[i].gameObject.SetActive(value);
			}
		}
	}

	public void SetInteractable(bool value)
	{
		canvasGroup.interactable = value;
	}

	[ContextMenu("TurnOff"), ExecuteInEditMode]
	public void TurnObjectsOff()
	{
		if(objectsToAnimate.Count > 0)
			SetObjects(false);
	}

	[ContextMenu("TurnOn"), ExecuteInEditMode]
	public void TurnObjectsOn()
	{
		if(objectsToAnimate.Count > 0)
			SetObjects(true);
	}
}
