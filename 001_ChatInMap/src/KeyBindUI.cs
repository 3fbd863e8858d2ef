/*
 * Builds a modal panel where the player rebinds two hotkeys stored in Config.Data: the text-input
 * key and the clear-drawings key. Open needs a live MapTextPatch.Drawings node, which is used only
 * to reach the scene root. Clicking a key button sets _waitingFor and starts capture. The next key
 * press that TextHotkeyHandler passes to HandleKeyInput is then stored, clears any binding it
 * conflicts with, saves the config and refreshes both button labels. Close frees the layer and
 * resets every static field; it runs from the close button, from clicks on the backdrop, when
 * building fails, and from the handler.
 */
using Godot;
using MegaCrit.Sts2.Core.Nodes.Screens.Map;

namespace ChatInMap;

/// <summary>
/// 键位自定义 UI：让玩家为文本输入键和清除图纸键设置快捷键
/// </summary>
public static class KeyBindUI
{
    /// <summary>
    /// The layer owns every control of the panel, so freeing it removes the whole UI.
    /// </summary>
    private static CanvasLayer _layer;
    // 用于标记是否正在等待玩家按下某个键
    private static string _waitingFor; // "text" or "clear"
    private static Button _textKeyBtn;
    private static Button _clearKeyBtn;

    /// <summary>
    /// The validity check makes a reference to an already freed layer count as closed.
    /// </summary>
    public static bool IsOpen => _layer != null && GodotObject.IsInstanceValid(_layer);

    /// <summary>
    /// 打开键位设置面板
    /// </summary>
    public static void Open()
    {
        if (IsOpen) return;

        NMapDrawings drawings = MapTextPatch.Drawings;
        // Without a live drawings node there is no tree to attach to, so the panel silently stays
        // closed.
        if (drawings == null || !GodotObject.IsInstanceValid(drawings)) return;

        _waitingFor = null;
        BuildUI(drawings);
    }

    /// <summary>
    /// 关闭键位设置面板
    /// </summary>
    public static void Close()
    {
        if (_layer != null && GodotObject.IsInstanceValid(_layer))
        {
            _layer.QueueFree();
            // QueueFree only deletes at the end of the frame, so the field is nulled at once to
            // make IsOpen false immediately.
            _layer = null;
        }

        _waitingFor = null;
        _textKeyBtn = null;
        _clearKeyBtn = null;
    }

    /// <summary>
    /// 处理键盘输入（在 KeyBindUI 打开时调用）
    /// </summary>
    public static bool HandleKeyInput(Key keycode)
    {
        // Returning false tells the caller the key was not consumed because no capture is running.
        if (_waitingFor == null) return false;

        // ESC 键取消绑定等待
        if (keycode == Key.Escape)
        {
            _waitingFor = null;
            UpdateButtonLabels();
            return true;
        }

        // 检查是否和另一个已绑定的键冲突
        if (_waitingFor == "text")
        {
            if (Config.Data.ClearDrawingsKey == keycode)
            {
                Config.Data.ClearDrawingsKey = Key.None;
                Toast.Show(Locale.Get("toast_conflict", Locale.Get("key_clear")));
            }
            Config.Data.TextInputKey = keycode;
        }
        else if (_waitingFor == "clear")
        {
            if (Config.Data.TextInputKey == keycode)
            {
                Config.Data.TextInputKey = Key.None;
                Toast.Show(Locale.Get("toast_conflict", Locale.Get("key_textinput")));
            }
            Config.Data.ClearDrawingsKey = keycode;
        }

        // Every successful binding is saved at once, and capture ends so later keys act as normal
        // hotkeys again.
        Config.Save();
        _waitingFor = null;
        UpdateButtonLabels();
        return true;
    }

    /// <summary>
    /// A button shows the press-a-key prompt while it is the capture target; otherwise it shows the
    /// enum name of its key, for example "None" after a conflict.
    /// </summary>
    private static void UpdateButtonLabels()
    {
        if (_textKeyBtn != null)
        {
            _textKeyBtn.Text = _waitingFor == "text"
                ? Locale.Get("key_press")
                : Config.Data.TextInputKey.ToString();
        }
        if (_clearKeyBtn != null)
        {
            _clearKeyBtn.Text = _waitingFor == "clear"
                ? Locale.Get("key_press")
                : Config.Data.ClearDrawingsKey.ToString();
        }
    }

    /// <summary>
    /// The layer is added to the root, not under the drawings node, so it is not freed with the map
    /// and must be closed explicitly.
    /// </summary>
    private static void BuildUI(Node treeOwner)
    {
        try
        {
            // Layer index 101 draws the panel above canvas layers with a lower index.
            _layer = new CanvasLayer { Layer = 101 };
            treeOwner.GetTree().Root.AddChild(_layer);

            // 半透明遮罩背景
            var overlay = new ColorRect();
            overlay.Color = new Color(0, 0, 0, 0.6f);
            overlay.SetAnchorsPreset(Control.LayoutPreset.FullRect);
            // The backdrop covers the full screen. A left click on it closes the panel, and
            // because the panel is added after it and drawn on top, clicks on the panel itself do
            // not close it.
            overlay.GuiInput += (e) =>
            {
                if (e is InputEventMouseButton mb && mb.Pressed && mb.ButtonIndex == MouseButton.Left)
                    Close();
            };
            _layer.AddChild(overlay);

            // 主面板
            var panel = new PanelContainer();
            // Center anchoring with growth in both directions keeps the panel centred as its
            // contents grow past the 360×200 minimum.
            panel.SetAnchorsPreset(Control.LayoutPreset.Center);
            panel.CustomMinimumSize = new Vector2(360, 200);
            panel.GrowHorizontal = Control.GrowDirection.Both;
            panel.GrowVertical = Control.GrowDirection.Both;

            var panelStyle = new StyleBoxFlat
            {
                BgColor = new Color(0.12f, 0.12f, 0.2f, 0.95f),
                CornerRadiusTopLeft = 12,
                CornerRadiusTopRight = 12,
                CornerRadiusBottomLeft = 12,
                CornerRadiusBottomRight = 12,
                ContentMarginLeft = 20,
                ContentMarginRight = 20,
                ContentMarginTop = 16,
                ContentMarginBottom = 16,
            };
            panel.AddThemeStyleboxOverride("panel", panelStyle);
            _layer.AddChild(panel);

            var vbox = new VBoxContainer();
            vbox.AddThemeConstantOverride("separation", 14);
            panel.AddChild(vbox);

            // 标题
            var titleLabel = new Label
            {
                Text = Locale.Get("keybind_title"),
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            titleLabel.AddThemeFontSizeOverride("font_size", 18);
            titleLabel.AddThemeColorOverride("font_color", new Color(0.34f, 0.76f, 1f, 1f));
            vbox.AddChild(titleLabel);

            // 文本输入键行
            vbox.AddChild(CreateKeyRow(Locale.Get("key_textinput"), Config.Data.TextInputKey.ToString(),
                () =>
                {
                    _waitingFor = "text";
                    UpdateButtonLabels();
                }, out _textKeyBtn));

            // 清除图纸键行
            vbox.AddChild(CreateKeyRow(Locale.Get("key_clear"), Config.Data.ClearDrawingsKey.ToString(),
                () =>
                {
                    _waitingFor = "clear";
                    UpdateButtonLabels();
                }, out _clearKeyBtn));

            // 关闭按钮
            var okBtn = new Button
            {
                Text = Locale.Get("close"),
                CustomMinimumSize = new Vector2(100, 34),
            };
            okBtn.SizeFlagsHorizontal = Control.SizeFlags.ShrinkCenter;
            okBtn.Pressed += Close;
            vbox.AddChild(okBtn);
        }
        catch (System.Exception ex)
        {
            MainFile.Logger.Warn("KeyBindUI BuildUI failed: " + ex.Message);
            // Closing after a failure frees any half-built layer so IsOpen does not report a
            // broken panel as open.
            Close();
        }
    }

    /// <summary>
    /// Returns one row with a label and a button. The label expands to fill the row, which pushes
    /// the button to the right edge. The button is handed back through keyBtn.
    /// </summary>
    private static HBoxContainer CreateKeyRow(string label, string keyName, System.Action onPress, out Button keyBtn)
    {
        var row = new HBoxContainer();
        row.AddThemeConstantOverride("separation", 10);

        var lbl = new Label { Text = label };
        lbl.AddThemeFontSizeOverride("font_size", 15);
        lbl.AddThemeColorOverride("font_color", new Color(0.85f, 0.85f, 0.85f, 1f));
        lbl.SizeFlagsHorizontal = Control.SizeFlags.ExpandFill;
        row.AddChild(lbl);

        keyBtn = new Button { Text = keyName, CustomMinimumSize = new Vector2(140, 32) };
        keyBtn.Pressed += onPress;
        row.AddChild(keyBtn);

        return row;
    }
}
