// Stand-in for the game's API: the log that add-ons write to.
namespace MegaCrit.Sts2.Core.Logging;

public enum LogType { Generic }

public enum LogLevel { Debug, Info, Warn, Error }

public static class Log
{
    /// <summary>Every line logged, in order; the host prints them.</summary>
    public static List<string> Lines { get; } = new();
    public static event Action<string>? LineAdded;

    internal static void Write(LogLevel level, string? source, string message)
    {
        var line = $"[{level.ToString().ToUpperInvariant()}]{(source == null ? "" : $" [{source}]")} {message}";
        lock (Lines) Lines.Add(line);
        LineAdded?.Invoke(line);
    }

    public static void Info(string message) => Write(LogLevel.Info, null, message);
    public static void Info(string message, int level) => Info(message);
    public static void Error(string message) => Write(LogLevel.Error, null, message);
}

public class Logger
{
    public Logger(string name, LogType type) => Name = name;
    public string Name { get; }
    public void Info(string message) => Log.Write(LogLevel.Info, Name, message);
    public void Warn(string message) => Log.Write(LogLevel.Warn, Name, message);
}
