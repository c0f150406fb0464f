// Stand-in for Unity's Application, Screen and Debug (UnityEngine): the device and its console.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.quit = true;
        }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable sizes, unlike Unity's read-only size of the real screen.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }
}
