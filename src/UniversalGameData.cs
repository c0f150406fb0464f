/*
 * Game data that delegates game creation to UniversalRaceFactory.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/UniversalGameData")]
public class UniversalGameData : GameData
{
    protected RaceFactory factory
    {
        // Each access builds a new factory bound to this asset.
        get
        {
            return new UniversalRaceFactory(this);
        }
    }

    public override IGame GetGame(Track track)
    {
        return factory.CreateGame(track);
    }
}
