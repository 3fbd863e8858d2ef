/*
 * Keeps the mod's key bindings, font scale and font name in one static ConfigData object, stored
 * as indented JSON in ChatInMapConfig.cfg next to the mod assembly. Keys are written as enum names
 * rather than numbers. Load replaces Data only when the file exists or reading fails. Save delays
 * the write through a one-shot timer, while SaveImmediate writes at once.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Godot;

namespace ChatInMap;

public static class Config
{
    public class ConfigData
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public Key TextInputKey { get; set; } = Key.Enter;

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public Key ClearDrawingsKey { get; set; } = Key.Backspace;

        public float FontScale { get; set; } = 1.1f;

        public string FontName { get; set; } = TextDrawer.DefaultFontName;
    }

    public static ConfigData Data { get; private set; } = new();

    /// <summary>
    /// If the assembly has no directory, Path.Combine receives "" and the result is a bare relative
    /// file name.
    /// </summary>
    private static string ConfigPath =>
        Path.Combine(
            Path.GetDirectoryName(typeof(Config).Assembly.Location) ?? "",
            "ChatInMapConfig.cfg");

    private static System.Threading.Timer? _debounceTimer;
    private const int DebounceMs = 1000;

    public static void Load()
    {
        try
        {
            if (File.Exists(ConfigPath))
            {
                var json = File.ReadAllText(ConfigPath);
                // A JSON literal null deserializes to null, which falls back to defaults here.
                // Properties missing from the file keep their initializer values.
                Data = JsonSerializer.Deserialize<ConfigData>(json) ?? new();
                MainFile.Logger.Info($"Config loaded: TextInput={Data.TextInputKey}, Clear={Data.ClearDrawingsKey}");
            }
        }
        catch (Exception ex)
        {
            MainFile.Logger.Warn("Failed to load config: " + ex.Message);
            Data = new();
        }
    }

    public static void Save()
    {
        // Disposing the pending timer drops its queued write. A burst of calls within 1000 ms
        // therefore ends in a single write of the latest Data.
        _debounceTimer?.Dispose();
        // The callback fires once on a thread-pool thread, not the Godot main thread.
        _debounceTimer = new System.Threading.Timer(_ => SaveImmediate(), null, DebounceMs, Timeout.Infinite);
    }

    public static void SaveImmediate()
    {
        try
        {
            var json = JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(ConfigPath, json);
        }
        catch (Exception ex)
        {
            MainFile.Logger.Warn("Failed to save config: " + ex.Message);
        }
    }
}
