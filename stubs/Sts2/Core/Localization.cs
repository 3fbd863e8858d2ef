// Stand-in for the game's API: localized strings, read from res://localization/<language>/<table>.json.
using System.Text.Json;
using Godot;

namespace MegaCrit.Sts2.Core.Localization;

public class LocString(string locTable, string locEntryKey)
{
    public string LocTable { get; } = locTable;
    public string LocEntryKey { get; } = locEntryKey;

    /// <summary>The text of the entry; a missing table or key throws, as the game does.</summary>
    public string GetRawText() =>
        LocManager.Table(LocTable).TryGetValue(LocEntryKey, out var text)
            ? text
            : throw new KeyNotFoundException($"{LocTable}:{LocEntryKey}");

    public virtual string GetFormattedText() => GetRawText();
}

public static class LocManager
{
    public static string Language { get; set; } = "eng";
    private static readonly Dictionary<string, Dictionary<string, string>> Tables = new();

    internal static Dictionary<string, string> Table(string name)
    {
        var key = Language + "/" + name;
        lock (Tables)
        {
            if (Tables.TryGetValue(key, out var t)) return t;
            var path = ProjectSettings.GlobalizePath($"res://localization/{Language}/{name}.json");
            t = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))! : throw new FileNotFoundException(path);
            return Tables[key] = t;
        }
    }
}
