// Test fixture: a fresh engine and save file, the host's menu and race scenes and input lines, objects found by
// name, laps raised as a motor raises them, and a two-lane track built in code through PolylineBuilder.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public static class TestWorld
{
    public static readonly string prefsPath = Path.Combine(Path.GetTempPath(), "slot-racing-tests-prefs.json");

    /// <summary>A fresh engine and an empty save; with menu, the host's menu scene is loaded and has read the save.</summary>
    public static void Reset(bool menu = true)
    {
        Engine.Reset();
        File.Delete(prefsPath);
        PlayerPrefs.filePath = prefsPath;
        AnimatedRaceResultsController.unlockablePaused = false;
        if (!menu) return;
        Scenes.Register();
        Engine.LoadScene(0);
        Engine.RunFor(0.3f);
    }

    /// <summary>Loads the track's race scene in that mode and runs it until the countdown has started the race.</summary>
    public static AnimatedGUIController Race(GameType type, int track = 0)
    {
        AppController.SetGameMode(type);
        AppController.currentTrackData = AppController.Instance.trackContainer.tracksList[track];
        AppController.currentTrackID = track;
        Engine.LoadScene(track + 1);
        AnimatedGUIController gui = Object.FindObjectOfType<AnimatedGUIController>();
        for (int i = 0; i < 1200 && gui.raceInfo.currentLapValue.text != "1"; i++) Engine.RunFrame();
        return gui;
    }

    /// <summary>Runs the host's input lines (each touch must land) and returns what the device printed.</summary>
    public static string Play(params string[] lines)
    {
        return Output(() =>
        {
            foreach (string line in lines)
            {
                if (line.Contains(' ') || line is "hold" or "release" or "back" or "background" or "foreground") Program.Run(line);
                else Assert.True(Program.Touch(line), "could not touch " + line);
            }
        });
    }

    /// <summary>What the device printed while running that; no script may throw in it.</summary>
    public static string Output(System.Action run)
    {
        StringWriter log = new StringWriter();
        TextWriter console = System.Console.Out;
        System.Console.SetOut(log);
        try
        {
            run();
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.DoesNotContain("Exception", log.ToString());
        return log.ToString();
    }

    /// <summary>The host's way from the main menu to the track screen in that mode, with the saved car.</summary>
    public static void ToTracks(string mode)
    {
        Play("wait 1", "Play", "wait 2", mode, "wait 3", "SelectCar", "wait 3");
    }

    /// <summary>The object of that name, a showing one first.</summary>
    public static T Find<T>(string name) where T : Component
    {
        return Resources.FindObjectsOfTypeAll<T>().Where(c => c.name == name).OrderBy(c => !c.gameObject.activeInHierarchy).First();
    }

    public static string Text(string name)
    {
        return Find<TMPro.TextMeshProUGUI>(name).text;
    }

    /// <summary>The player's car crosses the line, as its motor reports it.</summary>
    public static void Lap(Player player)
    {
        player.car.motor.LapChanged();
    }

    /// <summary>
    /// Two lanes 1 apart through pieces of (flag, length, degrees turned right), four waypoints a piece in each lane,
    /// each facing along it; PolylineBuilder joins each lane's end to the other lane's start.
    /// </summary>
    public static Track Track(params (RouteFlag flag, float length, float turn)[] pieces)
    {
        PolylineBuilder road = new GameObject("Road").AddComponent<PolylineBuilder>();
        Vector3 centre = Vector3.zero;
        float yaw = 0;
        foreach (var piece in pieces)
        {
            Segment segment = new GameObject("Segment").AddComponent<Segment>();
            segment.transform.SetParent(road.transform);
            segment.flag = piece.flag;
            Transform[] slots = { new GameObject("Slot0").transform, new GameObject("Slot1").transform };
            for (int k = 0; k <= 4; k++)
            {
                for (int lane = 0; lane < 2; lane++)
                {
                    if (k == 0)
                    {
                        slots[lane].gameObject.AddComponent<SlotSegment>();
                        slots[lane].SetParent(segment.transform);
                    }
                    Transform waypoint = new GameObject("Waypoint").transform;
                    waypoint.SetParent(slots[lane]);
                    waypoint.position = centre + Quaternion.Euler(0, yaw + 90, 0) * Vector3.forward * (lane - 0.5f);
                    waypoint.rotation = Quaternion.Euler(0, yaw, 0);
                }
                if (k == 4) break;
                centre += Quaternion.Euler(0, yaw + piece.turn / 8, 0) * Vector3.forward * (piece.length / 4);
                yaw += piece.turn / 4;
            }
        }
        road.GetSegments();
        road.CreatePolylines();
        return Object.FindObjectOfType<Track>();
    }
}
