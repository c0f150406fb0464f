/*
 * Holds the player's profile settings, coin balance and selected car, saved as JSON through the
 * base class.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerData : BaseDataClass<PlayerData>
{
    /// <summary>
    /// Defaults to the ticks of a fixed past day, so a fresh profile does not count as shared
    /// today.
    /// </summary>
    public long lastShareDate = new DateTime(2016, 1, 1).Ticks;
    public bool ratedApp;
    public string playerName = "default_user";
    public int coinAmmount;
    public int carID;
    public float sfxVolume = 0.75f;
    public float musicVolume = 0.75f;
    public bool nameSet;

    /// <summary>
    /// Initializes default PlayerData
    /// </summary>
    public PlayerData(int coins = 0, int newCarID = 0, string name = "default_user")
    {
        coinAmmount = coins;
        playerName = name;
        carID = newCarID;
    }

    public void AddCoins(int amount)
    {
        // Negative amounts subtract, and PlayerSavedData.RemoveCoins relies on this.
        coinAmmount += amount;
    }

    public void RemoveCoins(int amount)
    {
        coinAmmount -= amount;
    }

    public void ChangeName(string newName)
    {
        playerName = newName;
    }

    public void ChangeVolume(float newSFX, float newMusic)
    {
        sfxVolume = newSFX;
        musicVolume = newMusic;
        PlayerPrefs.Save();
    }
}
