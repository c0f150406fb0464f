/*
 * Builds the current game: it spawns the game UI, finds the track, asks the current game data for
 * a game on that track and stores its human player in a static field. It then prepares the game,
 * hands it to the UI and, if the scene has a follow camera, points that camera at the human car's
 * motor.
 */
using UnityEngine;

public class GameCreator : MonoBehaviour
{
    public GameObject gameUI;
    public GameObject gameUICanvas;
    public static Player humanPlayer;

    public void CreateGame()
    {
        AnimatedGUIController gui = Instantiate(gameUI).GetComponent<AnimatedGUIController>();
        Track track = FindObjectOfType<Track>();
        IGame game = AppController.currentGameData.GetGame(track);
        humanPlayer = game.GetHumanPlayer();
        game.Prepare();

        gui.ApplyGame(game);

        CameraCarFollow follow = FindObjectOfType<CameraCarFollow>();
        if (follow)
        {
            follow.vc = game.GetHumanPlayer().car.motor;
        }
    }
}
