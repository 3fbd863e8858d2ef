// Stand-in for the Godot engine's C# API: input events, keys and mouse buttons.
namespace Godot;

public enum MouseButton { None = 0, Left = 1, Right = 2, Middle = 3, WheelUp = 4, WheelDown = 5, WheelLeft = 6, WheelRight = 7 }

/// <summary>
/// Godot's Key also has keypad, punctuation and F13-and-up members, which this stub leaves out.
/// </summary>
public enum Key : long
{
    None = 0, Space = 32,
    Key0 = 48, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
    A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Special = 4194304,
    Escape = Special | 0x01, Tab, Backtab, Backspace, Enter, KpEnter, Insert, Delete, Pause, Print, Sysreq, Clear,
    Home, End, Left, Up, Right, Down, Pageup, Pagedown, Shift, Ctrl, Meta, Alt, Capslock, Numlock, Scrolllock,
    F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
}

public partial class InputEvent : Resource { }

public partial class InputEventWithModifiers : InputEvent
{
    public bool ShiftPressed { get; set; }
    public bool CtrlPressed { get; set; }
}

public partial class InputEventKey : InputEventWithModifiers
{
    public bool Pressed { get; set; }
    public Key Keycode { get; set; }
    public long Unicode { get; set; }
}

public partial class InputEventMouse : InputEventWithModifiers
{
    public Vector2 Position { get; set; }
    public Vector2 GlobalPosition { get; set; }
}

public partial class InputEventMouseButton : InputEventMouse
{
    public MouseButton ButtonIndex { get; set; }
    public bool Pressed { get; set; }
}

public partial class InputEventMouseMotion : InputEventMouse { }
