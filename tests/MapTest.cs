/*
 * Base class for the ChatInMap tests. Its constructor restarts the host in a per-process temporary
 * user directory and resets the mod's static state through reflection. Its helpers run host
 * commands and read the visible nodes and the saved config. Test parallelization is disabled for
 * the assembly because that static state is shared by every test class.
 */
using System.Reflection;
using ChatInMap;
using Godot;
using Host;
using MegaCrit.Sts2.Core.Nodes.Screens.Map;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh scene tree with the add-ons loaded by the host, default config and English.</summary>
public abstract class MapTest
{
    /// <summary>
    /// The process id keeps this directory apart from other test runs on the same machine.
    /// </summary>
    protected static readonly string UserDir = Path.Combine(Path.GetTempPath(), "addons-tests-" + Environment.ProcessId);
    /// <summary>
    /// The config file sits beside the ChatInMap assembly, not in UserDir, so the file cleanup
    /// below does not reach it and it is deleted separately.
    /// </summary>
    protected static string ConfigFile => Path.Combine(Path.GetDirectoryName(typeof(Config).Assembly.Location)!, "ChatInMapConfig.cfg");

    protected MapTest()
    {
        Commands.Start(UserDir);
        OS.SetUserDataDir(UserDir);
        (typeof(Config).GetField("_debounceTimer", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null) as IDisposable)?.Dispose();
        // The pending save timer is disposed just before this delete, so a delayed save left over
        // from the previous test is stopped before the file goes.
        File.Delete(ConfigFile);
        typeof(Config).GetProperty("Data")!.SetValue(null, new Config.ConfigData());
        // Clearing _loaded makes Locale load again on its next use, starting from the eng value
        // set below.
        SetStatic(typeof(Locale), "_loaded", false);
        SetStatic(typeof(Locale), "_lang", "eng");
        SetStatic(typeof(TextDrawer), "_cachedFontList", null);
        Directory.CreateDirectory(UserDir);
        // Only files are deleted and folders stay, so a settings.save written by one test does not
        // set the next test's language.
        foreach (var f in Directory.GetFiles(UserDir, "*", SearchOption.AllDirectories)) File.Delete(f);
    }

    protected static void SetStatic(Type t, string field, object? value) =>
        t.GetField(field, BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, value);

    /// <summary>The config file once the delayed save has written it (a busy machine may run the timer late).</summary>
    protected static string Saved()
    {
        // This polls up to 100 times at 50 ms, about 5 seconds. If the file never appears,
        // ReadAllText throws and the test fails.
        for (var i = 0; i < 100 && !File.Exists(ConfigFile); i++) Thread.Sleep(50);
        return File.ReadAllText(ConfigFile);
    }

    protected static void Do(params string[] lines)
    {
        // The command text is the assertion message, so a failing step names itself.
        foreach (var l in lines) Assert.True(Commands.Run(l), l);
    }

    protected static IEnumerable<T> Shown<T>() where T : CanvasItem => Commands.Nodes(Commands.Root).OfType<T>().Where(c => c.IsVisibleInTree());
    protected static string[] Texts() => Shown<Label>().Select(l => l.Text).Concat(Shown<Button>().Select(b => b.Text)).ToArray();
    /// <summary>
    /// Single throws unless exactly one visible NMapDrawings exists, so this only works once the
    /// map is open.
    /// </summary>
    protected static NMapDrawings Drawings => Shown<NMapDrawings>().Single();
}
