// Rules of the game modes: lap counting and who wins, through real players, cars and the EventManager.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestWorld;

public class RuleTestsModes
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so these start fresh each time. log
    /// keeps the game and EventManager messages in the order they arrive.
    /// </summary>
    HumanPlayer human;
    AiPlayer ai;
    List<string> log = new List<string>();

    /// <summary>
    /// Both players use the current car, the human on the first lane and the AI on the second.
    /// chaseLimit goes into the first entry of chaseLapLimit. The EventManager exists before the
    /// listeners are registered.
    /// </summary>
    void Setup(int lapCount, int chaseLimit)
    {
        Reset();
        Track track = Track((RouteFlag.Straight, 10, 0));
        RaceTrackData data = AppController.currentTrackData = ScriptableObject.CreateInstance<RaceTrackData>();
        data.totalLapCount = lapCount;
        data.chaseLapLimit = new[] { chaseLimit, 1, 1 };
        human = new HumanPlayer(AppController.Instance.currentCar, track[0]);
        ai = new AiPlayer(AppController.Instance.currentCar, track[1]);
        new GameObject("EventManager").AddComponent<EventManager>();
        EventManager.StartListening(AppController.PlayerWinEvent, () => log.Add("win"));
        EventManager.StartListening(AppController.PlayerLoseEvent, () => log.Add("lose"));
        EventManager.StartListening(AppController.GameCompletedEvent, () => log.Add("completed"));
    }

    void Start(Game game)
    {
        // The handlers are attached once, before Prepare, and stay attached through Again.
        game.CompleteEvent += () => log.Add("complete");
        game.OnLapChanged += lap => log.Add("lap" + lap);
        game.Prepare();
        game.OnRaceStart();
    }

    void Again(Game game)
    {
        // Only the log is cleared; the game keeps its handlers.
        log.Clear();
        game.Restart();
        game.OnRaceStart();
    }

    [Fact]
    public void ArcadeIsDecidedAtTheLastLapByTheEnemysLaps()
    {
        Setup(2, 3);
        ArcadeMode game = new ArcadeMode(human, ai, null);
        Start(game);
        Lap(ai);
        Lap(ai);
        Lap(human);
        // Only the human's laps are logged, so the AI's two laps add nothing.
        Assert.Equal(new[] { "lap1" }, log);
        Lap(human);
        // The human's second lap is the last. The AI already has two, so the human loses, and the
        // result comes before both completion messages.
        Assert.Equal(new[] { "lap1", "lap2", "lose", "completed", "complete" }, log);

        Again(game);
        Lap(ai);
        Lap(human);
        Lap(human);
        // The AI has one lap when the human finishes a second, so the human wins.
        Assert.Equal(new[] { "lap1", "lap2", "win", "completed", "complete" }, log);
    }

    [Fact]
    public void ChaseIsWonByGettingALapAheadBeforeTheLapLimit()
    {
        Setup(2, 2);
        ChaseMode game = new ChaseMode(human, ai);
        Start(game);
        Lap(ai);
        Lap(human);
        Lap(ai);
        Lap(human);
        Lap(human);
        Assert.Equal(new[] { "lap1", "lap2", "lap3" }, log);
        Lap(ai);
        // In chase no "completed" arrives from the EventManager, only the game's own complete.
        Assert.Equal(new[] { "lap1", "lap2", "lap3", "lose", "complete" }, log);

        Again(game);
        Lap(ai);
        Lap(human);
        Lap(human);
        // A lap message still arrives after the win and complete.
        Assert.Equal(new[] { "lap1", "win", "complete", "lap1" }, log);
    }

    [Fact]
    public void EndlessCountsLapsWithoutEnd()
    {
        Setup(2, 3);
        EndlessMode game = new EndlessMode(human);
        Start(game);
        for (int i = 0; i < 4; i++) Lap(human);
        Assert.Equal(new[] { "lap1", "lap2", "lap3", "lap4" }, log);

        Again(game);
        Lap(human);
        // After Restart, laps count from 1 again.
        Assert.Equal(new[] { "lap1" }, log);
    }
}
