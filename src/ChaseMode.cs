/*
 * Runs a chase in which the AI car gets a head start and the human must pull ahead in laps.
 * Prepare builds both cars, sets the lap limit from the track, subscribes to the AI's lap event
 * and sets the static head-start delay. The human wins on the first lap that puts them ahead of
 * the AI while still under the limit; the player loses if the AI reaches the limit first, or if
 * the human reaches it without being ahead.
 */
using UnityEngine;

public class ChaseMode : Game
{
    int currentPlayerLap;
    int currentEnemyLap;
    int lapLimit = 5;

    public float headStart = 0.5f;

    public ChaseMode(HumanPlayer player, Player enemy)
    {
        this.players = new Player[]
        {
            player, enemy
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
            if (player is HumanPlayer)
            {
                player.InstantiateCar(false);
            }
            else
            {
                player.InstantiateCar(true);
            }
        }

        // The limit is one more than the track's first chase value: a value of 3 gives 4, so the
        // AI's fourth lap ends the race.
        lapLimit = AppController.currentTrackData.chaseLapLimit[0] + 1;

        Player enemy = GetAIPlayer();
        enemy.LapChangedEvent += OnAILapChanged;

        // Each car that carries ChaseModeHeadstart reads this static value when the countdown
        // starts.
        ChaseModeHeadstart.headstartDelay = headStart;
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        GetHumanPlayer().Begin();
    }

    public override void Restart()
    {
        currentPlayerLap = 0;
        currentEnemyLap = 0;
        base.Restart();
    }

    public override void End()
    {
        base.End();
    }

    void OnAILapChanged(int currentLap)
    {
        currentEnemyLap++;

        if(currentEnemyLap >= lapLimit)
        {
            EventManager.TriggerEvent(AppController.PlayerLoseEvent);
            Complete();

        }
    }

    protected override void OnPlayerLapChanged(int lapCount)
    {
        base.OnPlayerLapChanged(lapCount);

        currentPlayerLap++;

        // Example: AI on 1 lap, human completes a 2nd; 2 is under a limit of 4 and greater than 1,
        // so it is a win.
        if (currentPlayerLap < lapLimit && currentPlayerLap > currentEnemyLap)
        {
            EventManager.TriggerEvent(AppController.PlayerWinEvent);
            Complete();
            // When the race ends, the lap reported is one less than the counter.
            if (OnLapChanged != null)
                OnLapChanged(currentPlayerLap - 1);
        }
        else if(currentPlayerLap == lapLimit && currentPlayerLap <= currentEnemyLap)
        {
            EventManager.TriggerEvent(AppController.PlayerLoseEvent);
            Complete();
            if (OnLapChanged != null)
                OnLapChanged(currentPlayerLap - 1);
        }
        else
        {
            if (OnLapChanged != null)
                OnLapChanged(currentPlayerLap);
        }

    }



}
