// Stands in for Unity's engine: time, input, screen, log, application and PlayerPrefs. The start presses keys
// and touches for one frame, sets the screen and names the file that PlayerPrefs are kept in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static int frame;
        public static float timeScale = 1;
        /// <summary>
        /// Fixed at 0.02 s in this stub and not scaled by timeScale, unlike Unity, whose deltaTime
        /// varies from frame to frame and is scaled by timeScale.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode { A, Escape, UpArrow, DownArrow, RightArrow, LeftArrow }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static bool mouseDown;
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// Same as GetKey in this stub, whereas in Unity GetKeyDown is true only in the frame the
        /// key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        // The start's: a key held, or a touch at that point of the screen, for the next frame.
        public static void Press(KeyCode key) => keys.Add(key);

        public static void Touch(Vector3 position)
        {
            mouseDown = true;
            mousePosition = position;
        }

        internal static void Release()
        {
            keys.Clear();
            mouseDown = false;
        }
    }

    public static class Screen
    {
        public static int width, height;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(message, "", LogType.Log);
        public static void LogWarning(object message) => Write(message, "", LogType.Warning);

        internal static void Write(object message, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Exception ? message + "\n" + stackTrace : message);
            Application.Log(message.ToString(), stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>
        /// Only prints the link in this stub; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            PlayerPrefs.Save();
            quitting?.Invoke();
        }

        internal static void Log(string condition, string stackTrace, LogType type) =>
            logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void Clear()
        {
            logMessageReceived = null;
            quitting = null;
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string file;

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();

        public static void Save()
        {
            if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }

        // The start's: PlayerPrefs are kept in this file, and what an earlier run saved there is read.
        public static void Open(string path)
        {
            file = path;
            if (!File.Exists(path)) return;
            foreach (string[] pair in File.ReadAllLines(path).Select(l => l.Split('=')))
            {
                values[pair[0]] = int.Parse(pair[1]);
            }
        }
    }
}
