// The example host's map-screen commands: the game's map screen and the player's keyboard and mouse.
using System.Globalization;
using Godot;
using MegaCrit.Sts2.Core.Nodes.Screens.Map;

namespace Host;

public static partial class Commands
{
    /// <summary>
    /// The map screen this host last opened. Map closes it before opening another, and "map close"
    /// clears it.
    /// </summary>
    private static NMapScreen? _map;

    /// <summary>
    /// Lists every descendant of n, but not n itself, depth first. Prepend puts each child ahead of
    /// its own subtree, so a parent always comes before its children.
    /// </summary>
    public static IEnumerable<Node> Nodes(Node n) => n.GetChildren().SelectMany(c => Nodes(c).Prepend(c));
    /// <summary>
    /// Takes the last match in Nodes order, so a later or deeper visible node wins over an earlier
    /// one. Throws when no visible node of type T matches.
    /// </summary>
    private static T Visible<T>(Func<T, bool>? match = null) where T : CanvasItem =>
        Nodes(Root).OfType<T>().LastOrDefault(c => c.IsVisibleInTree() && (match == null || match(c)))
        ?? throw new InvalidOperationException($"no visible {typeof(T).Name}");
    /// <summary>
    /// Parses with the invariant culture, so "1.5" reads the same under any system locale.
    /// </summary>
    private static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>map: opens the map screen; map close: leaves it.</summary>
    public static void Map(string[] a)
    {
        // IsInstanceValid skips Close when the old screen has already been freed, for example
        // after Start built a new tree.
        if (_map != null && GodotObject.IsInstanceValid(_map)) _map.Close();
        // Any argument other than "close", or none, reopens a fresh map screen.
        if (a.FirstOrDefault() == "close") { _map = null; return; }
        _map = NMapScreen.Open(Tree);
        Console.WriteLine("map screen open");
    }

    public static void Key(string[] a)
    {
        // The key name is matched case-insensitively, for example "a" or "Enter". An unknown name
        // throws.
        var key = Enum.Parse<Key>(a[0], true);
        bool shift = a.Contains("shift"), ctrl = a.Contains("ctrl");
        // Godot's letter keycodes equal the uppercase ASCII codes. For example, A is 65, so with
        // shift the character is 'A' (65), and without it 65 + 32 = 97, 'a'. Space gives 32, and
        // every other key gives 0, which means no character.
        long unicode = key switch { >= Godot.Key.A and <= Godot.Key.Z => shift ? (long)key : (long)key + 32, Godot.Key.Space => 32, _ => 0 };
        Root.PushInput(new InputEventKey { Keycode = key, Pressed = true, ShiftPressed = shift, CtrlPressed = ctrl, Unicode = unicode });
        // The release event carries no Unicode, so only the press types a character.
        Root.PushInput(new InputEventKey { Keycode = key, Pressed = false, ShiftPressed = shift, CtrlPressed = ctrl });
    }

    public static void Type(string[] a)
    {
        // The arguments are rejoined with single spaces. Each character is pushed as one press
        // event, and Keycode is set only for ASCII letters.
        foreach (var ch in string.Join(' ', a))
            Root.PushInput(new InputEventKey { Pressed = true, Unicode = ch, Keycode = char.IsAsciiLetter(ch) ? Enum.Parse<Key>(ch.ToString(), true) : Godot.Key.None });
    }

    public static void Press(string[] a)
    {
        var what = string.Join(' ', a);
        // Matches a visible button by node name, or by its Text when it is a Button.
        Visible<BaseButton>(b => b.Name == what || (b as Button)?.Text == what).PressFromGui();
    }

    public static void Hover(string[] a)
    {
        var r = Visible<Control>(c => c.Name == a[0]).GetGlobalRect();
        // Moves the mouse to the centre of the control's global rect. For example, a rect at (100,
        // 50) of size 200x40 gives (200, 70).
        Mouse([$"{r.Position.X + r.Size.X / 2}", $"{r.Position.Y + r.Size.Y / 2}"]);
    }

    public static void Leave(string[] a)
    {
        var r = Visible<Control>(c => c.Name == a[0]).GetGlobalRect();
        // Moves the mouse 40 px right of and 40 px above the rect's top-right corner, which puts
        // it outside the control.
        Mouse([$"{r.Position.X + r.Size.X + 40}", $"{r.Position.Y - 40}"]);
    }

    public static void Pick(string[] a) => Visible<OptionButton>().ChooseFromPopup(int.Parse(a[0]));

    public static void Slide(string[] a) => Visible<HSlider>().Value = double.Parse(a[0], CultureInfo.InvariantCulture);

    public static void Mouse(string[] a) => Root.PushInput(new InputEventMouseMotion { Position = new(F(a[0]), F(a[1])) });

    /// <summary>
    /// With three arguments, the x and y are given. Otherwise the click lands at the current mouse
    /// position. Only "right" picks the right button; anything else clicks left.
    /// </summary>
    public static void Click(string[] a)
    {
        var pos = a.Length >= 3 ? new Vector2(F(a[1]), F(a[2])) : Root.GetMousePosition();
        var button = a[0] == "right" ? MouseButton.Right : MouseButton.Left;
        Root.PushInput(new InputEventMouseButton { Position = pos, ButtonIndex = button, Pressed = true });
        Root.PushInput(new InputEventMouseButton { Position = pos, ButtonIndex = button, Pressed = false });
    }

    public static void Wheel(string[] a)
    {
        var button = a[0] == "up" ? MouseButton.WheelUp : MouseButton.WheelDown;
        bool ctrl = a.Contains("ctrl");
        var pos = Root.GetMousePosition();
        // The wheel press and release go to the current mouse position, and "ctrl" anywhere in the
        // arguments sets CtrlPressed on both events.
        Root.PushInput(new InputEventMouseButton { Position = pos, ButtonIndex = button, Pressed = true, CtrlPressed = ctrl });
        Root.PushInput(new InputEventMouseButton { Position = pos, ButtonIndex = button, Pressed = false, CtrlPressed = ctrl });
    }

    /// <summary>Game time passes in 50 ms frames, and so does real time (the config's delayed save).</summary>
    public static void Wait(string[] a)
    {
        // A time that is not a multiple of 0.05 rounds up: 0.12 gives three steps. The 1e-6 margin
        // keeps accumulated rounding in t from adding one more step.
        for (double t = 0; t < F(a[0]) - 1e-6; t += 0.05)
        {
            Tree.Step(0.05);
            Thread.Sleep(50);
        }
    }

    public static void Screen(string[] a)
    {
        foreach (var n in Nodes(Root))
        {
            // Hidden CanvasItems are skipped, and so are plain nodes that are neither a CanvasItem
            // nor a CanvasLayer. A CanvasLayer is always printed.
            if (n is CanvasItem ci ? !ci.IsVisibleInTree() : n is not CanvasLayer) continue;
            // OptionButton must come before Button because it derives from Button. A Selected
            // value of -1 prints as "". A Button with empty text falls through to no extra text.
            var text = n switch
            {
                OptionButton o => $" \"{(o.Selected >= 0 ? o.GetItemText(o.Selected) : "")}\" of [{string.Join(", ", Enumerable.Range(0, o.ItemCount).Select(o.GetItemText))}]",
                Button b when b.Text != "" => $" \"{b.Text}\"",
                Label l => $" \"{l.Text}\"",
                TextEdit t => $" \"{t.Text.Replace("\n", "\\n")}\" (placeholder \"{t.PlaceholderText}\"){(t.GetThemeStylebox("normal") is StyleBoxFlat s ? $" border {s.BorderColor}" : "")}",
                Godot.Range r => $" value {r.Value.ToString(CultureInfo.InvariantCulture)}",
                CanvasLayer l => $" layer {l.Layer}",
                _ => "",
            };
            // Alpha is printed only when Modulate is partly transparent, with up to two decimals.
            var alpha = n is CanvasItem c && c.Modulate.A < 1 ? $" alpha {c.Modulate.A:0.##}" : "";
            Console.WriteLine($"{n.GetType().Name} {n.Name}{text}{alpha}");
            // Each recorded draw call is printed, cut to 140 characters plus "...".
            if (n is CanvasItem item)
                foreach (var d in item.LastDraw) Console.WriteLine("  drew " + (d.Length > 140 ? d[..140] + "..." : d));
        }
    }

    public static void Strokes(string[] a)
    {
        var strokes = Visible<NMapDrawings>().Strokes;
        Console.WriteLine($"{strokes.Count} strokes");
        foreach (var s in strokes)
        {
            // Each stroke's bounding box is taken from the minimum and maximum X and Y over its
            // points.
            float x0 = s.Min(p => p.X), y0 = s.Min(p => p.Y), x1 = s.Max(p => p.X), y1 = s.Max(p => p.Y);
            Console.WriteLine(string.Create(CultureInfo.InvariantCulture, $"  {s.Count} points, bounds ({x0:0.#}, {y0:0.#})-({x1:0.#}, {y1:0.#}): {string.Join(" ", s)}"));
        }
    }
}
