/*
 * Abstract builder that turns a track into a Game.
 */
using UnityEngine;

public abstract class RaceFactory
{
    public abstract Game CreateGame(Track track);
}
