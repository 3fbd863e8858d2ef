// Stand-in for the Godot engine's C# API: canvas items, layers and 2D nodes; drawing calls are recorded.
using System.Globalization;

namespace Godot;

public enum HorizontalAlignment { Left, Center, Right, Fill }
public enum VerticalAlignment { Top, Center, Bottom, Fill }

public partial class CanvasLayer : Node
{
    public int Layer { get; set; } = 1;
    public bool Visible { get; set; } = true;
}

public partial class CanvasItem : Node
{
    private bool _redraw = true;
    private List<string>? _recording;

    public bool Visible { get; set; } = true;
    public Color Modulate { get; set; } = new(1, 1, 1, 1);
    public Color SelfModulate { get; set; } = new(1, 1, 1, 1);

    /// <summary>What _Draw drew in the last redraw, one line per call.</summary>
    public IReadOnlyList<string> LastDraw { get; private set; } = [];

    public virtual void _Draw() { }
    public void QueueRedraw() => _redraw = true;

    public bool IsVisibleInTree()
    {
        for (Node? n = this; n != null; n = n.GetParent())
        {
            if (n is CanvasItem ci && !ci.Visible) return false;
            if (n is CanvasLayer cl && !cl.Visible) return false;
        }
        return IsInsideTree();
    }

    internal int CanvasLayerIndex
    {
        get
        {
            for (Node? n = GetParent(); n != null; n = n.GetParent())
                if (n is CanvasLayer cl) return cl.Layer;
            return 0;
        }
    }

    /// <summary>
    /// Gives the identity transform for any item that does not override it, whereas Godot returns
    /// the item's real global transform.
    /// </summary>
    public virtual Transform2D GetGlobalTransform() => Transform2D.Translated(Vector2.Zero, Vector2.One);
    public Vector2 GetGlobalMousePosition() => GetViewport()?.GetMousePosition() ?? Vector2.Zero;
    public Vector2 GetLocalMousePosition() => GetGlobalTransform().AffineInverse() * GetGlobalMousePosition();

    internal override void OnEnteredTree() => _redraw = true;

    internal void RedrawIfQueued()
    {
        if (!_redraw || !IsVisibleInTree()) return;
        _redraw = false;
        _recording = new List<string>();
        _Draw();
        LastDraw = _recording;
        _recording = null;
    }

    private void Record(string s) => _recording?.Add(s);

    private static string Pts(IEnumerable<Vector2> pts) => string.Join(" ", pts);

    public void DrawLine(Vector2 from, Vector2 to, Color color, float width = -1f, bool antialiased = false) =>
        Record(string.Create(CultureInfo.InvariantCulture, $"line {from}-{to} color {color} width {width}"));

    public void DrawPolyline(Vector2[] points, Color color, float width = -1f, bool antialiased = false) =>
        Record(string.Create(CultureInfo.InvariantCulture, $"polyline {points.Length} points color {color} width {width}: {Pts(points)}"));

    public void DrawString(Font font, Vector2 pos, string text, HorizontalAlignment alignment = HorizontalAlignment.Left,
        float width = -1f, int fontSize = 16, Color? modulate = null) =>
        Record($"string \"{text}\" at {pos} size {fontSize} color {modulate ?? new Color(1, 1, 1)}");
}

public partial class Node2D : CanvasItem
{
    public Vector2 Position { get; set; }
    public Vector2 Scale { get; set; } = Vector2.One;

    public override Transform2D GetGlobalTransform()
    {
        var parent = (GetParent() as CanvasItem)?.GetGlobalTransform() ?? Transform2D.Translated(Vector2.Zero, Vector2.One);
        // Composes only the position and the parent's diagonal scale, with no rotation or skew;
        // Godot multiplies the full parent and local transforms.
        return Transform2D.Translated(parent * Position, new(parent.X.X * Scale.X, parent.Y.Y * Scale.Y));
    }
}
