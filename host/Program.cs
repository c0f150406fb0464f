// The host: does Unity's part. It builds the scenes (Scenes), loads the menu, runs the frames and
// passes the player's touches on, one line of standard input each: a button's object name, hold,
// release, back, background, foreground, wait N (seconds of game time), screen, or a slider's name and a value. On Application.Quit or at the end of input
// it saves PlayerPrefs (to playerprefs.json in the working folder, or the path given as argument).
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        PlayerPrefs.filePath = args.Length > 0 ? args[0] : "playerprefs.json";
        Scenes.Register();
        Engine.LoadScene(0);
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Run(line);
        }
        PlayerPrefs.Save();
        Console.WriteLine("quit");
    }

    /// <summary>Runs one line of input: a touch, a wait or a look at the screen.</summary>
    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "hold":
            case "release":
                Input.SetMouseButton(0, words[0] == "hold");
                Engine.RunFrame();
                Console.WriteLine(words[0] == "hold" ? "holding" : "released");
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                Engine.RunFrame();
                Console.WriteLine("pressed back");
                break;
            case "background":
            case "foreground":
                Engine.ApplicationPause(words[0] == "background");
                Engine.RunFrame();
                Console.WriteLine("app in the " + words[0]);
                break;
            case "wait":
                Engine.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
                Console.WriteLine("time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + ", screen " + ScreenName());
                break;
            case "screen":
                PrintScreen();
                break;
            default:
                if (words.Length > 1) Slide(words[0], float.Parse(words[1], CultureInfo.InvariantCulture));
                else Touch(words[0]);
                break;
        }
    }

    /// <summary>Clicks the button on the object of that name if a finger could, then runs a frame.</summary>
    public static bool Touch(string name)
    {
        Button button = Resources.FindObjectsOfTypeAll<Button>().Where(b => b.name == name).OrderBy(b => !b.IsInteractable()).FirstOrDefault();
        if (button == null || !button.IsInteractable())
        {
            Console.WriteLine(button == null ? "no button " + name : "could not touch " + name);
            return false;
        }
        try
        {
            button.onClick.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogError(e.GetType().Name + " in a click on " + name + ": " + e.Message + "\n" + e.StackTrace);
        }
        Engine.RunFrame();
        Console.WriteLine("touched " + name);
        return true;
    }

    /// <summary>Drags the slider on the object of that name to a value, when it is showing.</summary>
    public static void Slide(string name, float value)
    {
        Slider slider = UnityEngine.Object.FindObjectsOfType<Slider>().FirstOrDefault(s => s.name == name);
        if (slider != null) slider.value = value;
        Engine.RunFrame();
        Console.WriteLine(slider == null ? "no slider " + name : "slid " + name + " to " + slider.value.ToString(CultureInfo.InvariantCulture));
    }

    public static string ScreenName()
    {
        AnimatedUIManager ui = AnimatedUIManager.Instance;
        return ui != null && ui.currentScreen != null ? ui.currentScreen.ID.ToString() : "none";
    }

    /// <summary>The renderer's part: the open screen, every text showing and the buttons a finger could touch.</summary>
    public static void PrintScreen()
    {
        Console.WriteLine("screen " + ScreenName());
        foreach (Graphic g in UnityEngine.Object.FindObjectsOfType<Graphic>())
        {
            string text = g is TextMeshProUGUI tmp ? tmp.text : (g as Text)?.text;
            if (!string.IsNullOrEmpty(text) && Showing(g)) Console.WriteLine("  " + g.name + ": " + text.Replace("\n", " "));
        }
        Console.WriteLine("  buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.IsInteractable()).Select(b => b.name)));
    }

    static bool Showing(Graphic g)
    {
        if (!g.enabled || g.color.a <= 0) return false;
        for (Transform t = g.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0) return false;
        }
        return true;
    }
}
