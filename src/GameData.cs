/*
 * Base asset for a game mode. gameType picks the mode, the thumbnail and name describe it, and
 * subclasses build the game for a given track.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

[Serializable]
public abstract class GameData : ScriptableObject, IGameData
{
    public GameType gameType;
    public Sprite gameThumbnail;

    public string gameName = "Default_Game_Name";

    public abstract IGame GetGame(Track track);
}
