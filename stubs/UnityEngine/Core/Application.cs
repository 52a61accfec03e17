// Stand-in for the Unity engine's Application: paths, quit request, platform facts, legacy level loading, log event, screenshots (blank PNGs).
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Log text goes to the console and to logMessageReceived, and paths, quitting and level
    /// loading are passed to Engine, the file system and SceneManager.
    /// </summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        public static string persistentDataPath => Engine.PersistentDataPath;
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Data").Replace('\\', '/');
        /// <summary>
        /// These values are fixed here, while Unity's tell whether the game is running and whether
        /// it runs in the editor.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;

        public static void Quit() { Engine.QuitRequested = true; Engine.s_QuitSent = false; }
        public static void CancelQuit() => Engine.QuitRequested = false;
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        // Nothing is drawn, so the shot is a blank PNG of the screen's size times superSize, written at the path (relative to the working directory).
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int scale = Math.Max(1, superSize);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
            File.WriteAllBytes(filename, new Texture2D(Screen.width * scale, Screen.height * scale, TextureFormat.RGB24, false).EncodeToPNG());
        }

        public static string loadedLevelName => SceneManager.GetActiveScene().name;
        public static void LoadLevel(string name) => SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManager.LoadScene(index);
    }

    public static class Debug
    {
        // Settable by the host or a test: a development build is a debug build (a release build, at first).
        public static bool isDebugBuild { get; set; }
        static readonly object s_Lock = new object();

        internal static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assertion failed: " : "Error: ";
            lock (s_Lock) Console.WriteLine(prefix + text);
            try { Application.RaiseLog(text, type == LogType.Log ? "" : Environment.StackTrace, type); }
            catch (Exception e) { lock (s_Lock) Console.WriteLine("Exception: " + e); }
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        /// <summary>
        /// These draw calls and Break do nothing here, while Unity draws lines in the Scene view
        /// and pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
    }
}
