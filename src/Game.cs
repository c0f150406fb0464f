/*
 * Base of the game modes. It holds the players, hooks the human player's laps to
 * OnPlayerLapChanged on the first race start, and passes begin, restart, pause, resume and end on
 * to every player. Complete ends the race and then raises CompleteEvent.
 */
using System;

public abstract class Game : IGame
{
    protected Player[] players;
    private bool lapHooked;

    public Action CompleteEvent { get; set; }
    public Action<int> OnLapChanged { get; set; }

    public abstract void Prepare();
    public abstract Player GetHumanPlayer();

    public virtual Player GetAIPlayer()
    {
        return null;
    }

    public virtual void OnRaceStart()
    {
        if (!lapHooked)
        {
            GetHumanPlayer().LapChangedEvent += OnPlayerLapChanged;
            lapHooked = true;
        }

        foreach (Player player in players)
        {
            player.Begin();
        }
    }

    public virtual void Restart()
    {
        foreach (Player player in players)
        {
            player.Restart();
        }
    }

    public virtual void Pause()
    {
        foreach (Player player in players)
        {
            player.Pause();
        }
    }

    public virtual void Resume()
    {
        foreach (Player player in players)
        {
            player.Resume();
        }
    }

    public virtual void End()
    {
        foreach (Player player in players)
        {
            player.End();
        }
    }

    public void Exit()
    {
        End();
    }

    public void Complete()
    {
        End();
        if (CompleteEvent != null) CompleteEvent();
    }

    protected virtual void OnPlayerLapChanged(int currentLap)
    {
    }
}
