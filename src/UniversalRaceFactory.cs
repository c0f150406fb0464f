/*
 * Creates the game named by the asset's gameType, putting the human and the AI in the same current
 * car on opposite lanes of the track.
 */
using UnityEngine;

public class UniversalRaceFactory : RaceFactory
{
    UniversalGameData gameData;
    public UniversalRaceFactory(UniversalGameData newGameData)
    {
        gameData = newGameData;
    }

    public override Game CreateGame(Track track)
    {
        // Random.Range with int bounds excludes the upper one, so lane is 0 or 1, and 1 - lane
        // gives the AI the other lane: lane 1 puts the AI on lane 0.
        int lane = Random.Range(0, 2); // pick a random roadway

        HumanPlayer humanPlayer = new HumanPlayer( AppController.Instance.currentCar, track[lane]);
        AiPlayer aiPlayer = new AiPlayer(AppController.Instance.currentCar, track[1 - lane]);

        switch (gameData.gameType)
        {
            case GameType.ARCADE:
                return new ArcadeMode(humanPlayer, aiPlayer, gameData);
            case GameType.CHASE:
                return new ChaseMode(humanPlayer, aiPlayer);
            case GameType.ENDLESS:
                return new EndlessMode(humanPlayer);
            // For any other type a message is logged and null is returned instead of a game.
            default:
                Debug.Log("Failed to create game");
                return null;
        }
    }
}
