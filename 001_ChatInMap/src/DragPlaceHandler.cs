/*
 * Runs a one-at-a-time placement mode for text that has already been turned into contour
 * polylines. StartPlacement stores the contours and the target NMapDrawings in static fields, then
 * puts a full-rect PlaceOverlay on a CanvasLayer under the tree root. Every frame the overlay
 * redraws a hint and a half-transparent ghost of the contours anchored at the mouse and scaled by
 * Config.Data.FontScale. A left click or Enter calls PlaceAt, which clears the mode and replays
 * each polyline as a stroke into the map drawings at the same scale. A right click cancels, and
 * Ctrl+wheel changes the scale.
 */
using Godot;
using MegaCrit.Sts2.Core.Nodes.Screens.Map;
using MegaCrit.Sts2.Core.Nodes;

namespace ChatInMap;

/// <summary>
/// Shows a ghost overlay of text contours following the mouse.
/// On left-click or Enter, draws the text into NMapDrawings at that position.
/// </summary>
public static partial class DragPlaceHandler
{
    public partial class PlaceOverlay : Control
    {
        public TextDrawer.TextContours? Contours;

        public override void _Ready()
        {
            MouseDefaultCursorShape = CursorShape.Cross;
        }

        public override void _Process(double delta)
        {
            // The ghost follows the cursor, so a redraw is needed every frame, not only when input
            // arrives.
            QueueRedraw();
        }

        public override void _Input(InputEvent @event)
        {
            try
            {
                if (@event is InputEventMouseButton mbEvent)
                {
                    if (mbEvent.ButtonIndex == MouseButton.Left && mbEvent.Pressed)
                    {
                        // Place text at exact click position
                        PlaceAt(mbEvent.GlobalPosition);
                        GetViewport().SetInputAsHandled();
                    }
                    else if (mbEvent.ButtonIndex == MouseButton.Right && mbEvent.Pressed)
                    {
                        // Right-click cancels placement
                        Cancel();
                        GetViewport().SetInputAsHandled();
                    }
                    else if (mbEvent.CtrlPressed && mbEvent.Pressed &&
                             (mbEvent.ButtonIndex == MouseButton.WheelUp || mbEvent.ButtonIndex == MouseButton.WheelDown))
                    {
                        // Each wheel notch changes the scale by 0.2, clamped to 0.5–3.0; for
                        // example, 2.9 goes up to 3.0, not 3.1. The debounced Save writes once
                        // after scrolling stops.
                        float delta = mbEvent.ButtonIndex == MouseButton.WheelUp ? 0.2f : -0.2f;
                        Config.Data.FontScale = Mathf.Clamp(Config.Data.FontScale + delta, 0.5f, 3.0f);
                        Config.Save();
                        GetViewport().SetInputAsHandled();
                    }
                }
                else if (@event is InputEventKey keyEvent && keyEvent.Pressed &&
                         (keyEvent.Keycode == Key.Enter || keyEvent.Keycode == Key.KpEnter))
                {
                    // Enter places at the current cursor position, the same spot the ghost is
                    // drawn at.
                    PlaceAt(GetGlobalMousePosition());
                    GetViewport().SetInputAsHandled();
                }
            }
            catch (Exception ex)
            {
                MainFile.Logger.Warn("PlaceOverlay input error: " + ex.Message);
            }
        }

        public override void _Draw()
        {
            if (Contours == null) return;

            var mousePos = GetLocalMousePosition();

            // Hint text near mouse
            string hintText = Locale.Get("place_hint");
            var font = TextDrawer.LoadFont();
            int fontSize = 14;
            DrawString(font, new Vector2(mousePos.X + 20, mousePos.Y - 10), hintText,
                HorizontalAlignment.Left, -1, fontSize, new Color(1f, 1f, 1f, 0.5f));

            // Ghost contours scaled, starting at mouse position
            float scale = Config.Data.FontScale;
            var color = new Color(1f, 1f, 1f, 0.5f);
            foreach (var polyline in Contours.AllPolylines)
            {
                // A single point cannot form a line segment.
                if (polyline.Count < 2) continue;
                var screenPts = new Vector2[polyline.Count];
                for (var i = 0; i < polyline.Count; i++)
                {
                    // Contour points are offsets from the cursor in unscaled units. At scale 1.1,
                    // the point (10, -5) is drawn 11 px right of the cursor and 5.5 px above it.
                    screenPts[i] = new Vector2(
                        mousePos.X + polyline[i].X * scale,
                        mousePos.Y + polyline[i].Y * scale
                    );
                }
                DrawPolyline(screenPts, color, 2, true);
            }
        }
    }

    private static PlaceOverlay? _overlay;
    private static TextDrawer.TextContours? _contours;
    private static NMapDrawings? _drawings;

    /// <summary>
    /// This turns false once the overlay is freed, even if _overlay was never cleared.
    /// </summary>
    public static bool IsActive => _overlay != null && GodotObject.IsInstanceValid(_overlay);

    /// <summary>
    /// Begin placement mode: shows a ghost overlay, waits for click.
    /// On left-click, draws text at that exact position.
    /// </summary>
    public static void StartPlacement(TextDrawer.TextContours contours, NMapDrawings drawings)
    {
        try
        {
            // Cancelling first frees any earlier overlay, so only one placement mode exists at a
            // time.
            Cancel();
            _contours = contours;
            _drawings = drawings;

            var tree = drawings.GetTree();
            // Without a tree root no overlay is created and IsActive stays false, while contours
            // and drawings remain stored until the next Cancel.
            if (tree?.Root == null) return;

            _overlay = new PlaceOverlay();
            _overlay.SetAnchorsPreset(Control.LayoutPreset.FullRect);
            // Ignore keeps the overlay from blocking GUI mouse hits. Clicks still arrive through
            // _Input, and SetInputAsHandled there stops them from reaching the rest of the scene.
            _overlay.MouseFilter = Control.MouseFilterEnum.Ignore;
            _overlay.Contours = contours;

            // The high layer number draws the ghost above canvas layers with lower numbers.
            var layer = new CanvasLayer { Layer = 99, Name = "TextPlaceLayer" };
            tree.Root.AddChild(layer);
            layer.AddChild(_overlay);
        }
        catch (Exception ex)
        {
            MainFile.Logger.Warn("StartPlacement failed: " + ex.Message);
        }
    }

    public static void Cancel()
    {
        if (_overlay != null && GodotObject.IsInstanceValid(_overlay))
        {
            // Freeing the CanvasLayer also frees the overlay, which is its child.
            _overlay.GetParent()?.QueueFree();
            _overlay = null;
        }
        _contours = null;
        _drawings = null;
    }

    private static void PlaceAt(Vector2 screenPos)
    {
        // Capture contours/drawings BEFORE Cancel() nulls them
        var contours = _contours;
        var drawings = _drawings;
        Cancel();

        if (contours == null || drawings == null || !GodotObject.IsInstanceValid(drawings)) return;

        // The inverse of the drawings' global transform maps the click position into the drawings
        // node's local space, which the *Local stroke calls expect.
        var mapToLocal = drawings.GetGlobalTransform().AffineInverse();
        var localMapPos = mapToLocal * screenPos;
        float scale = Config.Data.FontScale;
        DrawSync(drawings, contours, localMapPos, scale);
    }

    private static void DrawSync(NMapDrawings drawings, TextDrawer.TextContours contours,
        Vector2 origin, float scale)
    {
        // This uses the same origin-plus-scaled-offset mapping as the ghost, so the placed strokes
        // line up with the preview.
        Vector2 MapPt(Vector2 bitmapPt)
            => new(origin.X + bitmapPt.X * scale, origin.Y + bitmapPt.Y * scale);

        try
        {
            foreach (var polyline in contours.AllPolylines)
            {
                if (polyline.Count < 2) continue;
                // This stops if the drawings node was freed partway through the loop.
                if (!GodotObject.IsInstanceValid(drawings)) break;

                // Detect closed loop vs open polyline
                bool isOutline = polyline.Count > 2 &&
                    polyline[0].DistanceTo(polyline[^1]) < 1f;

                if (isOutline)
                {
                    // Start at the midpoint of the edge with the greatest vertical extent
                    int n = polyline.Count - 1;
                    // n is Count - 1 because the closing point duplicates the first one and must
                    // not be visited twice.
                    var (straightIdx, midPoint, downRight) = FindMidStart(polyline, n);
                    var localMid = MapPt(midPoint);
                    drawings.BeginLineLocal(localMid, DrawingMode.Drawing);

                    for (int i = 0; i < n; i++)
                    {
                        // For n = 4 and straightIdx = 1, the forward walk visits 2, 3, 0, 1 and
                        // the backward walk visits 1, 0, 3, 2. Either way the stroke leaves the
                        // midpoint toward the lower end of the chosen edge, goes round the loop,
                        // and ends back on that edge.
                        int vertex = downRight
                            ? (straightIdx - i + n) % n
                            : (straightIdx + 1 + i) % n;
                        var vm = MapPt(polyline[vertex]);
                        drawings.UpdateCurrentLinePositionLocal(vm);
                    }
                    // Walk back to the starting point to close
                    drawings.UpdateCurrentLinePositionLocal(localMid);
                }
                else
                {
                    // Open polyline: walk it forward or backward depending on its end directions
                    bool isDownward = (polyline[^1] - polyline[^2]).Normalized().Y
                        > (polyline[1] - polyline[0]).Normalized().Y;
                    int count = polyline.Count;

                    var localStart = MapPt(isDownward ? polyline[^1] : polyline[0]);
                    drawings.BeginLineLocal(localStart, DrawingMode.Drawing);

                    for (int i = 1; i < count; i++)
                    {
                        // ^(1 + i) walks from index Count - 2 down to 0 when reversed.
                        var lm = MapPt(isDownward ? polyline[^(1 + i)] : polyline[i]);
                        drawings.UpdateCurrentLinePositionLocal(lm);
                    }
                }
                // Each polyline becomes its own separate stroke.
                drawings.StopLineLocal();
            }
        }
        catch (Exception ex)
        {
            MainFile.Logger.Warn("Draw error: " + ex.Message);
        }
    }

    /// <summary>
    /// Find the edge with the greatest vertical extent.
    /// Returns its start index, its midpoint and whether it points upward.
    /// </summary>
    private static (int idx, Vector2 pos, bool downRight) FindMidStart(List<Vector2> poly, int n)
    {
        // With fewer than two distinct vertices there is no edge to score, so the first point is
        // the start.
        if (n < 2) return (0, poly[0], false);

        // Score each edge by its vertical extent
        float bestScore = float.MinValue;
        int bestIdx = 0;
        for (int i = 0; i < n; i++)
        {
            int next = (i + 1) % n;
            var d = poly[next] - poly[i];
            float len = d.Length();
            // Zero-length edges from repeated points are skipped. If every edge is skipped,
            // bestIdx stays 0.
            if (len < 0.001f) continue;
            float hCos = Math.Abs(d.Y / len);
            // len times |dy / len| reduces to |dy|. For example, an edge of (3, 4) has length 5,
            // hCos 0.8 and score 4.
            float score = len * hCos;
            if (score > bestScore) { bestScore = score; bestIdx = i; }
        }

        int nextIdx = (bestIdx + 1) % n;
        var mid = (poly[bestIdx] + poly[nextIdx]) * 0.5f;
        var d2 = poly[nextIdx] - poly[bestIdx];
        // When d2.Y is 0 this is false and the stroke starts by walking forward along the level
        // edge.
        bool downRight = d2.Y < 0f; // next vertex lies above
        return (bestIdx, mid, downRight);
    }
}
