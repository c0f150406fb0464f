/*
 * Groups the AnimatedElements that make up one screen, identified by ID. On Awake it puts each
 * element into its hidden starting state: it caches the CanvasGroup, deactivates the objects,
 * turns input off and shrinks every animated transform to almost nothing, so the first
 * AnimateElement(true) grows them from there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnimatedScreen : MonoBehaviour
{
	public int index;
	public ScreenID ID = ScreenID.MAIN_MENU;
	public List<AnimatedElement> animatedElements = new List<AnimatedElement>();
	
	void Awake()
	{
		for (int i = 0; i < animatedElements.Count; i++)
		{
			AnimatedElement elem = animatedElements[i];
			elem.canvasGroup = elem.GetComponent<CanvasGroup>();
			elem.SetObjects(false);
			elem.Interaction(false);

			for (int j = 0; j < elem.objectsToAnimate.Count; j++)
			{
				elem.objectsToAnimate[j].localScale = Vector3.one * 0.0001f;
			}
		}
	}

	[ContextMenu("Remove"), ExecuteInEditMode]
	void RemoveRecord()
	{
		// Editor helper that removes the entry at the index field, but only when the index is
		// within range.
		if(index >= 0 && index < animatedElements.Count)
		{
			animatedElements.RemoveAt(index);
		}
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	public List<AnimatedElement> GetAnimatedElements()
	{
		return animatedElements;
	}
}
