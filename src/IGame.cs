using UnityEngine;

/// <summary>
/// Contract for a game mode: prepare, start, pause, resume, restart and exit a race, report lap
/// changes and completion through callbacks, and return the human player.
/// </summary>
public interface IGame 
{
    System.Action CompleteEvent {get; set;}
    System.Action<int> OnLapChanged {get; set;}

    void Prepare();
    void Restart();
    void OnRaceStart();
    void Pause();
    void Resume();
    void Exit();
    void Complete();
    Player GetHumanPlayer();
}
