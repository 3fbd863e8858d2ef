// Stand-in for the game's API: the map screen, its drawing toolbar and the map drawings node.
using Godot;

namespace MegaCrit.Sts2.Core.Nodes.Screens.Map;

public enum DrawingMode { None, Drawing, Erasing }

/// <summary>The drawings on the map: each stroke is the list of points of one line, in local space.</summary>
public partial class NMapDrawings : Control
{
    private List<Vector2>? _current;
    public List<List<Vector2>> Strokes { get; } = new();
    public Color LineColor { get; set; } = new(0.1f, 0.1f, 0.1f);

    public override void _Ready() { }

    public void BeginLineLocal(Vector2 position, DrawingMode mode)
    {
        if (mode != DrawingMode.Drawing) return;
        _current = [position];
        Strokes.Add(_current);
        QueueRedraw();
    }

    public void UpdateCurrentLinePositionLocal(Vector2 position)
    {
        _current?.Add(position);
        QueueRedraw();
    }

    public void StopLineLocal() => _current = null;

    public void ClearDrawnLinesLocal()
    {
        Strokes.Clear();
        _current = null;
        QueueRedraw();
    }

    public override void _Draw()
    {
        foreach (var s in Strokes)
            if (s.Count > 1) DrawPolyline(s.ToArray(), LineColor, 2f);
    }
}

/// <summary>The map screen: the drawing toolbar (DrawingTools > HBoxContainer > EraseButton > Icon) and the drawings.</summary>
public partial class NMapScreen : Control
{
    public NMapDrawings Drawings { get; private set; } = null!;

    public static NMapScreen Open(SceneTree tree)
    {
        var screen = new NMapScreen { Name = "MapScreen", MouseFilter = MouseFilterEnum.Ignore };
        screen.SetAnchorsPreset(LayoutPreset.FullRect);
        var toolbar = new NinePatchRect { Name = "DrawingTools", Position = new(800, 980), Size = new(140, 80) };
        var column = new HBoxContainer { Name = "Tools" };
        var erase = new Button { Name = "EraseButton", CustomMinimumSize = new(60, 60), Flat = true };
        erase.AddChild(new Control { Name = "Icon", SelfModulate = new(0.9f, 0.85f, 0.7f), MouseFilter = MouseFilterEnum.Ignore });
        column.AddChild(new Button { Name = "DrawButton", CustomMinimumSize = new(60, 60), Flat = true });
        column.AddChild(erase);
        toolbar.AddChild(column);
        screen.Drawings = new NMapDrawings { Name = "MapDrawings", Position = new(100, 50), MouseFilter = MouseFilterEnum.Ignore };
        screen.AddChild(screen.Drawings);
        screen.AddChild(toolbar);
        tree.Root.AddChild(screen);
        return screen;
    }

    public void Close() => QueueFree();
}
