/*
 * Runs a lap race between the human player and one opponent, keeping a lap counter for each side.
 * OnRaceStart zeroes both counters, reads the track's lap total and subscribes to the opponent's
 * lap event, which End removes again. The human's lap handler reports each lap and settles the
 * result once the human reaches the lap total.
 */
using UnityEngine;
using System;

public class ArcadeMode : Game
{
    int lapCount;
    int currentPlayerLap;
    public int currentEnemyLap;

    public ArcadeMode(HumanPlayer player, Player opponent, GameData data)
    {
        this.players = new Player[]
        {
            player, opponent
        };
    }

    public override Player GetHumanPlayer()
    {
        return this.players[0];
    }

    public override Player GetAIPlayer()
    {
        return this.players[1];
    }

    public override void Prepare()
    {
        foreach (Player player in players)
        {
            player.InstantiateCar(false);
        }
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();

        currentPlayerLap = 0;
        currentEnemyLap = 0;
        // A lap total of zero is rejected, because the player counter is at least 1 when it is
        // compared and could never equal 0, so the race would never finish.
        lapCount = AppController.currentTrackData.totalLapCount;
        

        if(lapCount == 0)
            throw new Exception();

        GetAIPlayer().LapChangedEvent += OnEnemyLapChanged;
    }

    public override void Restart()
    {
        base.Restart();

        currentPlayerLap = 0;
        currentEnemyLap = 0;
    }

    public override void End()
    {    
        GetAIPlayer().LapChangedEvent -= OnEnemyLapChanged;
        currentPlayerLap = 0;
        base.End();
    }

    protected override void OnPlayerLapChanged(int currentLap)
    {
        base.OnPlayerLapChanged(currentLap);

        currentPlayerLap++;

        if(OnLapChanged != null)
            OnLapChanged(currentPlayerLap);

        if(lapCount == currentPlayerLap)
        {
            // A tie goes to the opponent: with 3 laps, an opponent already on 3 means a loss,
            // while an opponent on 2 means a win.
            if(currentEnemyLap >= currentPlayerLap)
                EventManager.TriggerEvent(AppController.PlayerLoseEvent);
            else
                EventManager.TriggerEvent(AppController.PlayerWinEvent);

            EventManager.TriggerEvent(AppController.GameCompletedEvent);

            Complete();
        }
    }

    void OnEnemyLapChanged(int currentLap)
    {
        currentEnemyLap++;
    }


}
