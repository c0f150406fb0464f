/*
 * Switches between AnimatedScreens one at a time. Awake collects every AnimatedScreen in the scene
 * and schedules the default screen. ChangeScreen starts the AnimateChangeScreen coroutine, which
 * hides the current screen's elements that the next screen does not share, deactivates them, then
 * activates and animates in the next screen's own elements. Along the way it raises OnScreenClose,
 * OnScreenSwitch and OnScreenOpen. The isChanging flag and the main canvas group lock input for
 * the whole transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnimatedUIManager : MonoBehaviour
{
	public ScreenID defaultScreen;

	public Action<ScreenID> OnScreenOpen;
	public Action<ScreenID> OnScreenSwitch;
	public Action<ScreenID> OnScreenClose;

	private List<AnimatedScreen> screenList;
	public AnimatedScreen currentScreen;
	private AnimatedScreen currentNextScreen;

	public static AnimatedUIManager Instance;

	public CanvasGroup mainCanvasGroup;

	private bool isChanging;

	void Awake()
	{
		Instance = this;
		screenList = new List<AnimatedScreen>(FindObjectsOfType<AnimatedScreen>());

		// The method is called by its name as a string, so renaming ShowInitialScreen breaks this
		// call.
		Invoke("ShowInitialScreen", 0.1f);
	}

	void OnEnable()
	{

	}

	void OnDisable()
	{

	}

	public void ShowInitialScreen()
	{
		// This skips ChangeScreen's checks, so it also runs while currentScreen is still null.
		StartCoroutine(AnimateChangeScreen(defaultScreen));
	}

	//handlers should not call this function
	public static void ChangeScreen(ScreenID nextScreen)
	{
		if(Instance == null)
			return;
		
		// Requests made during a transition are dropped, not queued.
		if(Instance.isChanging)
			return;

		if(nextScreen == Instance.currentScreen.ID)
			return;

		Instance.StartCoroutine(Instance.AnimateChangeScreen(nextScreen));
	}

	public IEnumerator AnimateChangeScreen(ScreenID nextScreenID)
	{
		isChanging = true;
		mainCanvasGroup.interactable = false;
		// The lock is set before the one-frame wait, so another request in that frame is rejected.
		yield return null;

		AnimatedScreen nextScreen = GetScreenByID(nextScreenID);

		// An unknown ID releases the lock and leaves the current screen as it is.
		if(nextScreen == null)
		{
			mainCanvasGroup.interactable = true;
			isChanging = false;
			yield break;
		}

		List<AnimatedElement> currentActiveElements = new List<AnimatedElement>();
		List<AnimatedElement> nextActiveElements = new List<AnimatedElement>(nextScreen.GetAnimatedElements());

		if(currentScreen != null)
		{
			if(OnScreenClose != null)
				OnScreenClose(currentScreen.ID);
			
			currentActiveElements = new List<AnimatedElement>(currentScreen.GetAnimatedElements());
		}

		List<AnimatedElement> savedElements = new List<AnimatedElement>(currentActiveElements);

		// Elements on both screens are removed from both lists, so they stay visible and are
		// neither hidden nor replayed. For example, with current {A,B} and next {B,C}, only A is
		// hidden and only C is shown.
		for (int i = 0; i < savedElements.Count; i++)
		{
			if(nextActiveElements.Contains(savedElements[i]))
			{
				currentActiveElements.Remove(savedElements[i]);
				nextActiveElements.Remove(savedElements[i]);
			}
		}

		//Hide current screen
		for (int i = 0; i < currentActiveElements.Count; i++)
		{
			currentActiveElements[i].Interaction(false);

			// For an ON_COMPLETION element, the coroutine waits for its full returned duration
			// before the next element starts. Other elements start and the loop moves on at once.
			if(currentActiveElements[i].animDelay == AnimationDelay.ON_COMPLETION)
				yield return new WaitForSeconds(currentActiveElements[i].AnimateElement(false));
			else
				currentActiveElements[i].AnimateElement(false);
		}

		//Wait a little for the Menu
		if(nextScreenID == ScreenID.MAIN_MENU)
			yield return new WaitForSeconds(0.3f);

		//Deactivate objects
		for (int i = 0; i < currentActiveElements.Count; i++)
		{
			// Deactivation happens after the hide loop and after the optional 0.3 s main-menu
			// pause.
			currentActiveElements[i].SetObjects(false);
		}

		//On Animation swith
		if(OnScreenSwitch != null)
			OnScreenSwitch(nextScreen.ID);

		//Activate Objects
		for (int i = 0; i < nextActiveElements.Count; i++)
		{
			nextActiveElements[i].SetObjects(true);
		}

		//Open new screen
		for (int i = 0; i < nextActiveElements.Count; i++)
		{
			if(nextActiveElements[i].animDelay == AnimationDelay.ON_COMPLETION)
				yield return new WaitForSeconds(nextActiveElements[i].AnimateElement(true));
			else
				nextActiveElements[i].AnimateElement(true);

			// Input on each element turns on once its animation has started, or once it has
			// finished for ON_COMPLETION elements.
			nextActiveElements[i].Interaction(true);
		}

		// currentScreen is replaced only after every new element has been opened, so OnScreenOpen
		// listeners see the new screen.
		currentScreen = nextScreen;

		if(OnScreenOpen != null)
			OnScreenOpen(currentScreen.ID);

		mainCanvasGroup.interactable = true;
		isChanging = false;
	}

	/// <summary>
	/// Linear search that returns the first screen with a matching ID, or null.
	/// </summary>
	public AnimatedScreen GetScreenByID(ScreenID target)
	{
		for (int i = 0; i < screenList.Count; i++)
		{
			if(screenList[i].ID == target)
				return screenList[i];
		}
		return null;
	}
}
