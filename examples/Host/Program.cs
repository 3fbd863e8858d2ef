// The example host: plays the game's part. It mounts the game's and the add-ons' res/ folders, calls each add-on's
// [ModInitializer] as the game's loader does, then runs one command a line from standard input.
using System.Reflection;
using Godot;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Modding;

namespace Host;

public static partial class Commands
{
    /// <summary>Add-on assembly name and its folder at the repository root.</summary>
    private static readonly (string Assembly, string Folder)[] AddOns = [("ChatInMap", "001_ChatInMap"), ("RyoshuMod", "002_RyoshuMod")];
    private static bool _loaded;
    private static int _shellOpensShown;
    public static SceneTree Tree { get; private set; } = null!;
    public static Window Root => Tree.Root;

    /// <summary>A fresh scene tree; the first call also mounts and loads the add-ons.</summary>
    public static void Start(string? userDataDir = null)
    {
        if (Tree != null) Tree.Quit();
        Tree = new SceneTree();
        if (_loaded) return;
        _loaded = true;
        OS.SetUserDataDir(userDataDir ?? Environment.GetEnvironmentVariable("HOST_USER_DATA") ?? Path.Combine(Path.GetTempPath(), "addons-host-user"));
        var root = AppContext.BaseDirectory;
        while (root != null && !File.Exists(Path.Combine(root, "AddOns.sln"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        if (root != null) ProjectSettings.LoadResourcePack(Path.Combine(root, "stubs", "Sts2", "res"));
        foreach (var (name, folder) in AddOns)
        {
            Assembly asm;
            try { asm = Assembly.Load(name); } catch (FileNotFoundException) { continue; }
            if (root != null) ProjectSettings.LoadResourcePack(Path.Combine(root, folder, "res"));
            ModLoader.Initialize(asm);
        }
    }

    /// <summary>Runs one command line; false when it is unknown.</summary>
    public static bool Run(string line)
    {
        var parts = line.Split(' ', 2, StringSplitOptions.TrimEntries);
        var name = char.ToUpperInvariant(parts[0][0]) + parts[0][1..];
        var method = typeof(Commands).GetMethod(name, BindingFlags.Public | BindingFlags.Static, [typeof(string[])]);
        if (method == null) return false;
        var args = parts.Length > 1 ? parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : [];
        try { method.Invoke(null, [args]); }
        catch (TargetInvocationException e) { Console.WriteLine($"error: {e.InnerException?.Message}"); }
        Tree.Step(1 / 60.0);
        foreach (var request in OS.ShellOpenRequests.Skip(_shellOpensShown)) Console.WriteLine($"shell open: {request}");
        _shellOpensShown = OS.ShellOpenRequests.Count;
        return true;
    }

    public static void Main()
    {
        Log.LineAdded += Console.WriteLine;
        Start();
        string? line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith('#')) continue;
            Console.WriteLine("> " + line);
            if (!Run(line)) Console.WriteLine($"unknown command: {line}");
        }
    }
}
