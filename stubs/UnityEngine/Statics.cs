// Stand-in for Unity's static services; the host sets Input, PlayerPrefs live in playerprefs.txt,
// and a screenshot is a blank 1 x 1 PNG (there is no renderer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string identifier;

        /// <summary>
        /// Only prints the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static int Range(int min, int max) => rng.Next(min, max);

        public static float Range(float min, float max) => min + (max - min) * (rng.Next((1 << 24) + 1) / (float)(1 << 24));
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static int Min(int a, int b) => Math.Min(a, b);
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool touching;
        internal static bool wasTouching;
        public static readonly HashSet<KeyCode> keys = new();

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        /// <summary>
        /// The button number is ignored; every button reports the one touch, where Unity tracks
        /// each apart.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => touching && !wasTouching;

        public static bool GetMouseButton(int button) => touching;

        public static bool GetMouseButtonUp(int button) => !touching && wasTouching;
    }

    public static class PlayerPrefs
    {
        const string file = "playerprefs.txt";

        static Dictionary<string, int> Load() =>
            File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Load().TryGetValue(key, out int value) ? value : defaultValue;

        /// <summary>
        /// Each SetInt rewrites the file at once; Unity keeps changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            var all = Load();
            all[key] = value;
            File.WriteAllLines(file, all.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll() => File.Delete(file);
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg=="));
            Console.WriteLine("Screenshot " + filename);
        }
    }
}
