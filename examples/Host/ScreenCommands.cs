// The example host's screen commands: character select, the card library and the run's end.
using Godot;
using MegaCrit.Sts2.Core.Models.Events;
using MegaCrit.Sts2.Core.Nodes.Audio;
using MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary;
using MegaCrit.Sts2.Core.Nodes.Screens.CharacterSelect;
using MegaCrit.Sts2.Core.Runs;
using MegaCrit.Sts2.Core.Saves;

namespace Host;

public static partial class Commands
{
    private static NCharacterSelectScreen? _select;
    private static NCardLibrary? _library;
    /// <summary>
    /// How many entries of each sound log have been printed, so PrintSounds shows only the new
    /// ones.
    /// </summary>
    private static int _soundsShown, _eventsShown;

    /// <summary>
    /// Reuses the screen only while it is valid and belongs to the current tree. After Start builds
    /// a new tree, a new screen is created and added to Root.
    /// </summary>
    private static T Open<T>(ref T? screen) where T : Control, new()
    {
        if (screen == null || !GodotObject.IsInstanceValid(screen) || screen.GetTree() != Tree) Root.AddChild(screen = new T());
        return screen;
    }

    /// <summary>
    /// Gives the texture's source path and size, or "none" for null.
    /// </summary>
    private static string Tex(Texture2D? t) => t == null ? "none" : $"{t.SourcePath} {t.GetWidth()}x{t.GetHeight()}";

    /// <summary>
    /// Prints the played streams and the audio manager's events added since the last call, then
    /// moves both counters to the current ends.
    /// </summary>
    public static void PrintSounds()
    {
        foreach (var s in AudioStreamPlayer.History.Skip(_soundsShown)) Console.WriteLine($"sound: {s.Title} on {s.Bus} at {s.VolumeDb:0.#} dB");
        foreach (var e in NAudioManager.Instance.Played.Skip(_eventsShown)) Console.WriteLine($"sound event: {e}");
        _soundsShown = AudioStreamPlayer.History.Count;
        _eventsShown = NAudioManager.Instance.Played.Count;
    }

    public static void Characters(string[] a)
    {
        foreach (var b in Open(ref _select).Buttons)
            Console.WriteLine($"{b.Character.Id.Entry}: icon {Tex(b.Icon)}, locked icon {Tex(b.LockedIcon)}");
    }

    public static void Select(string[] a)
    {
        // First throws when no button's character matches the name.
        Open(ref _select).Buttons.First(b => b.Character.Id.Entry.Equals(a[0], StringComparison.OrdinalIgnoreCase)).PressFromGui();
        Console.WriteLine($"selected {_select!.SelectedCharacter?.Id.Entry}");
        PrintSounds();
    }

    public static void Library(string[] a)
    {
        // OnSubmenuOpened runs on every library command, including when the screen is reused.
        Open(ref _library).OnSubmenuOpened();
        foreach (var (character, f) in _library!.CardPoolFilters)
            Console.WriteLine($"filter {f.Name} ({character.Id.Entry}): icon {Tex(f.Icon)}{(f.IsSelected ? " selected" : "")}");
        Console.WriteLine($"{_library.ShownCards.Count()} cards shown");
    }

    public static void Filter(string[] a)
    {
        var lib = Open(ref _library);
        var filters = lib.CardPoolFilters.Where(kv => kv.Key.Id.Entry.Equals(a[0], StringComparison.OrdinalIgnoreCase) || kv.Value.Name == a[0]).Select(kv => kv.Value).ToList();
        // A filter matches by character id or by filter name. Every filter is deselected, then the
        // first match is toggled. No match makes First throw.
        foreach (var f in lib.CardPoolFilters.Values) f.IsSelected = false;
        filters.First().Toggle();
        var cards = lib.ShownCards.ToList();
        Console.WriteLine($"{cards.Count} cards");
        foreach (var c in cards) Console.WriteLine($"  {c.Model!.Id.Entry}: portrait {Tex(c.PortraitTexture)}");
    }

    public static void Win(string[] a)
    {
        var player = RunManager.Instance.State?.Players.FirstOrDefault() ?? throw new InvalidOperationException("no run");
        var architect = new TheArchitect(player);
        // The win is awaited synchronously, so the dialogue lines and readiness below reflect the
        // finished call.
        architect.WinRun().GetAwaiter().GetResult();
        foreach (var line in architect.Shown) Console.WriteLine($"dialogue: {line}");
        bool ready = RunManager.Instance.ActChangeSynchronizer.IsLocalPlayerReady;
        Console.WriteLine(ready ? "local player ready: run won" : "local player not ready");
        // Progress is updated only when the local player is ready.
        if (ready) SaveManager.Instance.Progress.UpdateAfterRunEnded(player, true);
        Console.WriteLine($"epochs: {string.Join(", ", SaveManager.Instance.Progress.State.Epochs)}");
    }
}
