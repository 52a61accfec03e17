// Stand-in for the Rapid.Tools debug graph tool: keeps the styles added, logs (name -> sampled values)
// and events in memory; draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Rapid.Tools
{
    /// <summary>
    /// Log and LogEvent record nothing until Initialize sets Instance. After that they add to a log
    /// made on first use, and CreateLog and GraphLogStyle ignore the names, style and colors they
    /// are given.
    /// </summary>
    public class GraphLogStyle
    {
        public GraphLogStyle(string name, Color color, Color eventColor, Color[] subColors) { }
    }

    public class Graph
    {
        public class LogData
        {
            public readonly List<float[]> values = new List<float[]>();
            public readonly List<(string text, Color color)> events = new List<(string, Color)>();
        }

        public static Graph Instance { get; private set; }
        public readonly List<GraphLogStyle> Styles = new List<GraphLogStyle> { new GraphLogStyle("default", Color.white, Color.white, new[] { Color.white }) };
        public readonly Dictionary<string, LogData> Logs = new Dictionary<string, LogData>();

        public static void Initialize() { if (Instance == null) Instance = new Graph(); }
        public static void Dispose() { Instance = null; }

        public void AddStyle(GraphLogStyle style) { Styles.Add(style); }

        public void CreateLog(string name, string[] subNames, string style)
        {
            Logs[name] = new LogData();
        }

        static LogData Get(string name)
        {
            if (Instance == null) return null;
            if (!Instance.Logs.TryGetValue(name, out var log)) Instance.Logs[name] = log = new LogData();
            return log;
        }

        public static void Log(string name, params float[] values) { Get(name)?.values.Add(values); }

        public static void LogEvent(string name, string text, Color color) { Get(name)?.events.Add((text, color)); }
    }
}
