// Stand-in for the Godot engine's C# API: controls, containers, buttons, text fields and styles.
namespace Godot;

public partial class StyleBox : Resource { }

public partial class StyleBoxFlat : StyleBox
{
    public Color BgColor { get; set; }
    public Color BorderColor { get; set; }
    public int BorderWidthLeft { get; set; }
    public int BorderWidthRight { get; set; }
    public int BorderWidthTop { get; set; }
    public int BorderWidthBottom { get; set; }
    public int CornerRadiusTopLeft { get; set; }
    public int CornerRadiusTopRight { get; set; }
    public int CornerRadiusBottomLeft { get; set; }
    public int CornerRadiusBottomRight { get; set; }
    public float ContentMarginLeft { get; set; }
    public float ContentMarginRight { get; set; }
    public float ContentMarginTop { get; set; }
    public float ContentMarginBottom { get; set; }
}

public partial class Control : CanvasItem
{
    public enum LayoutPreset { TopLeft, CenterBottom, Center, FullRect }
    public enum GrowDirection { Begin, End, Both }
    [Flags] public enum SizeFlags { ShrinkBegin = 0, Fill = 1, Expand = 2, ExpandFill = 3, ShrinkCenter = 4, ShrinkEnd = 8 }
    public enum MouseFilterEnum { Stop, Pass, Ignore }
    public enum FocusModeEnum { None, Click, All }
    public enum CursorShape { Cross = 3 }

    private Vector2 _size;
    private LayoutPreset _preset = LayoutPreset.TopLeft;
    private readonly Dictionary<string, object> _overrides = new();

    public event Action<InputEvent>? GuiInput;
    public event Action? MouseEntered;
    public event Action? MouseExited;

    public Vector2 Position { get; set; }
    public Vector2 CustomMinimumSize { get; set; }
    public GrowDirection GrowHorizontal { get; set; } = GrowDirection.End;
    public GrowDirection GrowVertical { get; set; } = GrowDirection.End;
    public float OffsetTop { get; set; }
    public SizeFlags SizeFlagsHorizontal { get; set; } = SizeFlags.Fill;
    public SizeFlags SizeFlagsVertical { get; set; } = SizeFlags.Fill;
    public virtual MouseFilterEnum MouseFilter { get; set; } = MouseFilterEnum.Stop;
    public FocusModeEnum FocusMode { get; set; }
    public CursorShape MouseDefaultCursorShape { get; set; }
    public string TooltipText { get; set; } = "";

    public virtual void _GuiInput(InputEvent @event) { }
    public virtual Vector2 _GetMinimumSize() => Vector2.Zero;

    /// <summary>
    /// Only stores the preset; anchors and offsets are not set and keepOffsets is ignored, unlike
    /// Godot.
    /// </summary>
    public void SetAnchorsPreset(LayoutPreset preset, bool keepOffsets = false) => _preset = preset;

    public Vector2 Size
    {
        get
        {
            if (_preset == LayoutPreset.FullRect) return ParentRect().Size;
            var min = GetCombinedMinimumSize();
            return new(Math.Max(_size.X, min.X), Math.Max(_size.Y, min.Y));
        }
        set => _size = value;
    }

    public Vector2 GetCombinedMinimumSize()
    {
        var own = _GetMinimumSize();
        return new(Math.Max(own.X, CustomMinimumSize.X), Math.Max(own.Y, CustomMinimumSize.Y));
    }

    public Vector2 GlobalPosition
    {
        get => GetGlobalRect().Position;
        set => Position = value - ParentRect().Position;
    }

    /// <summary>
    /// A parent that is not a Control is taken as a fixed 1920 by 1080 screen; Godot uses the
    /// viewport's visible rectangle.
    /// </summary>
    private Rect2 ParentRect() => GetParent() is Control pc ? pc.GetGlobalRect() : new Rect2(Vector2.Zero, Viewport.ScreenSize);

    /// <summary>The rectangle from the anchor preset, position and minimum size; box containers stack their children.</summary>
    public Rect2 GetGlobalRect()
    {
        var parent = ParentRect();
        var size = Size;
        // Children are only stacked one after another; Alignment and the expand and fill size
        // flags have no effect here, unlike Godot's box containers.
        if (GetParent() is BoxContainer box) return new(parent.Position + box.OffsetOf(this), size);
        // The child sits at the panel's corner with its own size; Godot fits it to the panel minus
        // the stylebox content margins.
        if (GetParent() is PanelContainer) return new(parent.Position, size);
        var center = parent.Position + parent.Size / 2;
        var end = parent.Position + parent.Size;
        return _preset switch
        {
            LayoutPreset.FullRect => parent,
            LayoutPreset.Center => new(center - size / 2 + Position, size),
            LayoutPreset.CenterBottom => new(new(center.X - size.X / 2, end.Y + OffsetTop), size),
            _ => new(parent.Position + Position, size),
        };
    }

    public override Transform2D GetGlobalTransform() => Transform2D.Translated(GetGlobalRect().Position, Vector2.One);

    public void GrabFocus()
    {
        if (GetViewport() is { } vp) vp.FocusOwner = this;
    }

    public bool HasFocus() => GetViewport()?.GuiGetFocusOwner() == this;

    /// <summary>Delivers a GUI event; true when the control used it.</summary>
    internal virtual bool HandleGuiEvent(InputEvent @event)
    {
        GuiInput?.Invoke(@event);
        _GuiInput(@event);
        return false;
    }

    internal void NotifyMouse(bool entered)
    {
        if (entered) MouseEntered?.Invoke();
        else MouseExited?.Invoke();
    }

    public void AddThemeFontSizeOverride(StringName name, int size) => _overrides["font_size:" + name] = size;
    public void AddThemeColorOverride(StringName name, Color color) => _overrides["color:" + name] = color;
    public void AddThemeConstantOverride(StringName name, int constant) => _overrides["constant:" + name] = constant;
    public void AddThemeStyleboxOverride(StringName name, StyleBox stylebox) => _overrides["stylebox:" + name] = stylebox;
    public void RemoveThemeStyleboxOverride(StringName name) => _overrides.Remove("stylebox:" + name);
    public bool HasThemeStyleboxOverride(StringName name) => _overrides.ContainsKey("stylebox:" + name);
    /// <summary>
    /// Without an override this gives null; Godot falls back to the theme's stylebox.
    /// </summary>
    public StyleBox? GetThemeStylebox(StringName name) => _overrides.GetValueOrDefault("stylebox:" + name) as StyleBox;
    /// <summary>
    /// Every constant without an override reads as 4, whatever its name; Godot looks it up in the
    /// theme.
    /// </summary>
    public int GetThemeConstant(StringName name) => _overrides.GetValueOrDefault("constant:" + name) is int i ? i : 4;
}

public partial class Container : Control
{
    public override MouseFilterEnum MouseFilter { get; set; } = MouseFilterEnum.Pass;
}

public partial class BoxContainer : Container
{
    public enum AlignmentMode { Begin, Center, End }
    public AlignmentMode Alignment { get; set; }
    protected virtual bool Vertical => false;

    private IEnumerable<Control> Shown => GetChildren().OfType<Control>().Where(c => c.Visible);

    internal Vector2 OffsetOf(Control child)
    {
        float along = 0;
        foreach (var c in Shown)
        {
            if (c == child) break;
            along += (Vertical ? c.Size.Y : c.Size.X) + GetThemeConstant("separation");
        }
        return Vertical ? new(0, along) : new(along, 0);
    }

    public override Vector2 _GetMinimumSize()
    {
        // Sums the children's current Size, not their combined minimum size as Godot does, so an
        // explicit child size enlarges the box.
        var sizes = Shown.Select(c => c.Size).ToList();
        float gaps = Math.Max(0, sizes.Count - 1) * GetThemeConstant("separation");
        return Vertical
            ? new(sizes.Select(s => s.X).DefaultIfEmpty().Max(), sizes.Sum(s => s.Y) + gaps)
            : new(sizes.Sum(s => s.X) + gaps, sizes.Select(s => s.Y).DefaultIfEmpty().Max());
    }
}

public partial class HBoxContainer : BoxContainer { }

public partial class VBoxContainer : BoxContainer
{
    protected override bool Vertical => true;
}

public partial class PanelContainer : Container
{
    public override MouseFilterEnum MouseFilter { get; set; } = MouseFilterEnum.Stop;
}

public partial class NinePatchRect : Control { }

public partial class ColorRect : Control
{
    public Color Color { get; set; } = new(1, 1, 1);
}

public partial class Label : Control
{
    public override MouseFilterEnum MouseFilter { get; set; } = MouseFilterEnum.Ignore;
    public string Text { get; set; } = "";
    public HorizontalAlignment HorizontalAlignment { get; set; }
    public VerticalAlignment VerticalAlignment { get; set; }
}

public partial class BaseButton : Control
{
    public event Action? Pressed;
    public bool Disabled { get; set; }

    public virtual void _Pressed() { }

    /// <summary>A press as the GUI gives it: _Pressed, then the Pressed signal.</summary>
    public void PressFromGui()
    {
        if (Disabled) return;
        _Pressed();
        Pressed?.Invoke();
    }
}

public partial class Button : BaseButton
{
    public string Text { get; set; } = "";
    public bool Flat { get; set; }
}

public partial class OptionButton : Button
{
    private readonly List<(string Text, int Id)> _items = new();
    public event Action<long>? ItemSelected;
    public int Selected { get; set; } = -1;
    public int ItemCount => _items.Count;

    public void AddItem(string label, int id = -1)
    {
        _items.Add((label, id < 0 ? _items.Count : id));
        // The first item becomes selected but Text is left unchanged; Godot's OptionButton also
        // shows that item's text.
        if (Selected < 0) Selected = 0;
    }

    public string GetItemText(int idx) => _items[idx].Text;

    /// <summary>A choice made in the popup list: selects it and emits ItemSelected.</summary>
    public void ChooseFromPopup(int idx)
    {
        if (Disabled || idx < 0 || idx >= _items.Count) return;
        Selected = idx;
        Text = _items[idx].Text;
        ItemSelected?.Invoke(idx);
    }
}

public partial class Range : Control
{
    private double _value;
    public event Action<double>? ValueChanged;
    public double MinValue { get; set; }
    public double MaxValue { get; set; } = 100;
    public double Step { get; set; } = 1;

    public double Value
    {
        get => _value;
        set
        {
            var v = Math.Clamp(value, MinValue, MaxValue);
            if (Step > 0) v = Math.Round(Math.Round((v - MinValue) / Step) * Step + MinValue, 10);
            if (v == _value) return;
            _value = v;
            ValueChanged?.Invoke(v);
        }
    }
}

public partial class HSlider : Range { }

public partial class TextEdit : Control
{
    public enum LineWrappingMode { None, Boundary }

    private string _text = "";
    private int _line, _column;

    public event Action? TextChanged;
    public string PlaceholderText { get; set; } = "";
    public LineWrappingMode WrapMode { get; set; }

    public string Text
    {
        get => _text;
        set { _text = value ?? ""; _line = Math.Min(_line, GetLineCount() - 1); _column = Math.Min(_column, GetLine(_line).Length); }
    }

    public int GetLineCount() => _text.Split('\n').Length;
    public string GetLine(int line) => _text.Split('\n')[line];
    public int GetCaretLine() => _line;
    public int GetCaretColumn() => _column;
    public void SetCaretColumn(int column) => _column = Math.Clamp(column, 0, GetLine(_line).Length);

    private int CaretIndex() => _text.Split('\n').Take(_line).Sum(l => l.Length + 1) + _column;

    public void InsertTextAtCaret(string text)
    {
        int i = CaretIndex();
        _text = _text.Insert(i, text);
        var after = _text[..(i + text.Length)].Split('\n');
        _line = after.Length - 1;
        _column = after[^1].Length;
        TextChanged?.Invoke();
    }

    internal override bool HandleGuiEvent(InputEvent @event)
    {
        base.HandleGuiEvent(@event);
        // Only Backspace, Enter and printable characters edit the text; arrow keys, Delete and
        // Ctrl shortcuts do nothing here, unlike Godot's TextEdit.
        if (@event is not InputEventKey { Pressed: true } key || key.CtrlPressed) return false;
        if (key.Keycode == Key.Backspace)
        {
            int i = CaretIndex();
            if (i > 0)
            {
                _text = _text.Remove(i - 1, 1);
                var before = _text[..(i - 1)].Split('\n');
                _line = before.Length - 1;
                _column = before[^1].Length;
                TextChanged?.Invoke();
            }
            return true;
        }
        if (key.Keycode is Key.Enter or Key.KpEnter) { InsertTextAtCaret("\n"); return true; }
        if (key.Unicode >= 32) { InsertTextAtCaret(char.ConvertFromUtf32((int)key.Unicode)); return true; }
        return false;
    }
}
