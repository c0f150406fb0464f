/*
 * Data that builds the game mode instance for a given track.
 */
using UnityEngine;

public interface IGameData
{
    IGame GetGame(Track track);
}
