/*
 * Shows a message at the bottom centre of the screen for two seconds, fades it out over half a
 * second, then hides it. The layer and label are built once and reused, and each call restarts the
 * timing.
 */
using Godot;

namespace ChatInMap;

public static class Toast
{
    private static Label? _label;
    private static CanvasLayer? _layer;
    private static Tween? _tween;

    public static void Show(string message)
    {
        // Without a reachable scene tree the message is dropped silently.
        var tree = MapTextPatch.Drawings?.GetTree();
        if (tree?.Root == null)
            return;

        // Rebuilds the layer if it was never created or has since been freed.
        if (_layer == null || !GodotObject.IsInstanceValid(_layer))
        {
            // Layer 102 draws above canvas layers with lower numbers.
            _layer = new CanvasLayer { Layer = 102 };
            tree.Root.AddChild(_layer);

            _label = new Label
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            _label.SetAnchorsPreset(Control.LayoutPreset.CenterBottom);
            _label.GrowHorizontal = Control.GrowDirection.Both;
            _label.OffsetTop = -60;
            _label.AddThemeFontSizeOverride("font_size", 16);
            _label.AddThemeColorOverride("font_color", new Color(1, 1, 1, 1));
            _label.AddThemeColorOverride("font_shadow_color", new Color(0, 0, 0, 0.7f));
            _label.AddThemeConstantOverride("shadow_offset_x", 1);
            _label.AddThemeConstantOverride("shadow_offset_y", 1);
            _layer.AddChild(_label);
        }

        if (_label == null) return;

        // Stops the old fade so its hide callback cannot hide the new message.
        _tween?.Kill();

        _label.Text = message;
        // Resets alpha, which an interrupted fade may have left partly transparent.
        _label.Modulate = new Color(1, 1, 1, 1);
        _label.Visible = true;

        _tween = _label.CreateTween();
        _tween.TweenInterval(2.0);
        _tween.TweenProperty(_label, "modulate", new Color(1, 1, 1, 0), 0.5);
        _tween.TweenCallback(Callable.From(() =>
        {
            if (_label != null) _label.Visible = false;
        }));
    }
}
