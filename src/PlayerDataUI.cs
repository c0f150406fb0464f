/*
 * Holds a UICoins reference, which is found in the scene on Awake when none was assigned in the
 * Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerDataUI : MonoBehaviour 
{
	public UICoins coins;

	void Awake()
	{
	if(coins == null)
		coins = FindObjectOfType<UICoins>();
	}

	void OnEnable()
	{

	}

	void OnDisable()
	{

	}

	void OnCoinsUpdated(int currentAmount)
	{

	}

	void OnEnergyUpdated(int currentAmount)
	{

	}

	void OnDataLoaded(PlayerData playerData)
	{

	}
}
