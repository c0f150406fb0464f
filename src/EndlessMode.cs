/*
 * Runs a single-player race with no finish condition, counting and reporting laps. On race start
 * it attaches an EndlessModeGhost to the human car's body if one is not cached yet, then
 * reinitialises it.
 */
using UnityEngine;

public class EndlessMode : Game
{
    int currentPlayerLap;
    EndlessModeGhost ghostScript;

    public EndlessMode(HumanPlayer player)
    {
        this.players = new Player[]
        {
            player
        };
    }

    public override Player GetHumanPlayer()
    {
        return this.players[0];
    }

    public override void Prepare()
    {
        foreach(Player player in players)
        {
            player.InstantiateCar(false);
        }
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();

        Player player = GetHumanPlayer();

        // Only the first start adds the component; later starts reuse the cached reference and
        // only call InitGhost again.
        if (ghostScript == null)
        {
            player.car.body.gameObject.AddComponent<EndlessModeGhost>();
            ghostScript = player.car.body.GetComponent<EndlessModeGhost>();
        }
        ghostScript.InitGhost();


    }

    public override void Restart()
    {
        currentPlayerLap = 0;
        base.Restart();
    }

    protected override void OnPlayerLapChanged(int currentLap)
    {
        // Unlike the other modes, this handler does not call base.OnPlayerLapChanged.
        currentPlayerLap++;

        if(OnLapChanged != null)
            OnLapChanged(currentPlayerLap);
    }


}
