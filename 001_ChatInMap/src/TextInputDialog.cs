/*
 * Builds a modal text-entry dialog on its own canvas layer above the scene root and turns a
 * submitted string into a map drawing through TextDrawer.Draw. The static _layer field is the
 * single record of open state: Open returns early while it is alive, and Close frees and clears
 * it. The font and size controls write Config.Data and save at once, so choices persist even if
 * the dialog is cancelled. An EnterKeyHandler is given the text box and the submit callback, and
 * DialogKeyBlocker swallows other unhandled keys while the layer exists.
 */
using Godot;

namespace ChatInMap;

public static class TextInputDialog
{
    /// <summary>
    /// Holds the open dialog's layer; it is set to null on Close, so a queued-free layer is not
    /// treated as open.
    /// </summary>
    private static CanvasLayer _layer;
    private const int MaxChars = 30;
    /// <summary>
    /// IsInstanceValid also reports closed when the layer was freed by something other than Close.
    /// </summary>
    public static bool IsOpen => _layer != null && GodotObject.IsInstanceValid(_layer);
    public static void Open()
    {
        if (IsOpen) return;
        var drawings = MapTextPatch.Drawings;
        // The dialog needs the map drawing node alive, both to reach the scene tree and because
        // submitting draws into it.
        if (drawings == null || !GodotObject.IsInstanceValid(drawings)) return;
        var tree = drawings.GetTree();
        if (tree?.Root == null) return;

        // Layer 100 places the dialog above lower-numbered canvas layers.
        _layer = new CanvasLayer { Layer = 100 };
        tree.Root.AddChild(_layer);

        var blocker = new ColorRect { Color = new Color(0, 0, 0, 0.5f) };
        blocker.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        // A left click on the dimmed backdrop closes the dialog; the panel is added after it, so
        // the panel sits on top of the backdrop.
        blocker.GuiInput += (e) =>
        {
            if (e is InputEventMouseButton mb && mb.Pressed && mb.ButtonIndex == MouseButton.Left)
                Close();
        };
        _layer.AddChild(blocker);

        var panel = new PanelContainer();
        panel.SetAnchorsPreset(Control.LayoutPreset.Center);
        panel.CustomMinimumSize = new Vector2(420, 310);
        panel.GrowHorizontal = Control.GrowDirection.Both;
        panel.GrowVertical = Control.GrowDirection.Both;
        var s = new StyleBoxFlat
        {
            BgColor = new Color(0.1f, 0.1f, 0.18f, 0.95f),
            CornerRadiusTopLeft = 12, CornerRadiusTopRight = 12,
            CornerRadiusBottomLeft = 12, CornerRadiusBottomRight = 12,
        };
        s.ContentMarginLeft = 20; s.ContentMarginRight = 20;
        s.ContentMarginTop = 16; s.ContentMarginBottom = 16;
        panel.AddThemeStyleboxOverride("panel", s);
        _layer.AddChild(panel);

        var vbox = new VBoxContainer();
        vbox.AddThemeConstantOverride("separation", 8);
        panel.AddChild(vbox);

        var title = new Label { Text = "Chat in Map" };
        title.HorizontalAlignment = HorizontalAlignment.Center;
        title.AddThemeFontSizeOverride("font_size", 18);
        title.AddThemeColorOverride("font_color", new Color(0.34f, 0.76f, 1f, 1f));
        vbox.AddChild(title);

        var textEdit = new TextEdit();
        textEdit.PlaceholderText = Locale.Get("placeholder");
        textEdit.AddThemeFontSizeOverride("font_size", 16);
        textEdit.CustomMinimumSize = new Vector2(380, 80);
        textEdit.SizeFlagsVertical = Control.SizeFlags.ExpandFill;
        textEdit.WrapMode = TextEdit.LineWrappingMode.Boundary;
        vbox.AddChild(textEdit);

        // Character counter
        var charCount = new Label { Text = $"0/{MaxChars}" };
        charCount.HorizontalAlignment = HorizontalAlignment.Right;
        charCount.AddThemeFontSizeOverride("font_size", 12);
        charCount.AddThemeColorOverride("font_color", new Color(0.6f, 0.6f, 0.6f, 1));
        vbox.AddChild(charCount);
        // Text over 30 characters is cut back to the first 30 and the caret is moved to the end of
        // its line, so pasting 35 characters keeps 30; the count includes line breaks.
        textEdit.TextChanged += () =>
        {
            var text = textEdit.Text;
            if (text.Length > MaxChars)
            {
                textEdit.Text = text.Substring(0, MaxChars);
                textEdit.SetCaretColumn(textEdit.GetLine(textEdit.GetCaretLine()).Length);
            }
            charCount.Text = $"{textEdit.Text.Length}/{MaxChars}";
        };

        // Font row
        TextDrawer.RefreshFontList();
        var fontList = TextDrawer.GetAvailableFonts();
        var fontRow = new HBoxContainer();
        fontRow.AddThemeConstantOverride("separation", 8);
        var fontLabel = new Label { Text = Locale.Get("font") };
        fontLabel.AddThemeFontSizeOverride("font_size", 14);
        fontLabel.AddThemeColorOverride("font_color", new Color(0.8f, 0.8f, 0.8f, 1));
        fontRow.AddChild(fontLabel);

        var fontPicker = new OptionButton();
        fontPicker.AddThemeFontSizeOverride("font_size", 14);
        fontPicker.SizeFlagsHorizontal = Control.SizeFlags.ExpandFill;
        // An empty list only occurs when the scan failed before the default entry was added.
        if (fontList.Count == 0)
        {
            fontPicker.AddItem(Locale.Get("no_fonts"), 0);
            fontPicker.Disabled = true;
        }
        else
        {
            // Item ids equal list indexes; if the configured name is not found, the first entry,
            // normally the default font, is shown.
            int selectedIdx = 0;
            for (int i = 0; i < fontList.Count; i++)
            {
                fontPicker.AddItem(fontList[i].Name, i);
                if (fontList[i].Name == Config.Data.FontName)
                    selectedIdx = i;
            }
            fontPicker.Selected = selectedIdx;
            // Selecting a font saves it to config at once, before any text is submitted.
            fontPicker.ItemSelected += (idx) =>
            {
                int i = (int)idx;
                if (i >= 0 && i < fontList.Count)
                {
                    Config.Data.FontName = fontList[i].Name;
                    Config.Save();
                }
            };
        }
        fontRow.AddChild(fontPicker);

        var openFontBtn = new Button { Text = "📂", CustomMinimumSize = new Vector2(34, 0) };
        openFontBtn.TooltipText = TextDrawer.FontFolderPath;
        openFontBtn.Pressed += () => OS.ShellOpen(TextDrawer.FontFolderPath);
        fontRow.AddChild(openFontBtn);
        vbox.AddChild(fontRow);

        // Font size row
        var sizeRow = new HBoxContainer();
        sizeRow.AddThemeConstantOverride("separation", 8);
        var sizeLabel = new Label { Text = Locale.Get("size") };
        sizeLabel.AddThemeFontSizeOverride("font_size", 14);
        sizeLabel.AddThemeColorOverride("font_color", new Color(0.8f, 0.8f, 0.8f, 1));
        sizeRow.AddChild(sizeLabel);

        var sizeSlider = new HSlider();
        // Scale ranges from 0.5 to 3.0 in steps of 0.1; the label shows it with one decimal, e.g.
        // x1.5.
        sizeSlider.MinValue = 0.5; sizeSlider.MaxValue = 3.0; sizeSlider.Step = 0.1;
        sizeSlider.Value = Config.Data.FontScale;
        sizeSlider.SizeFlagsHorizontal = Control.SizeFlags.ExpandFill;
        sizeRow.AddChild(sizeSlider);

        var sizeValue = new Label { Text = $"x{Config.Data.FontScale:F1}" };
        sizeValue.AddThemeFontSizeOverride("font_size", 14);
        sizeValue.AddThemeColorOverride("font_color", new Color(0.8f, 0.8f, 0.8f, 1));
        sizeValue.CustomMinimumSize = new Vector2(40, 0);
        sizeRow.AddChild(sizeValue);
        // Every slider move writes and saves the config.
        sizeSlider.ValueChanged += (v) =>
        {
            Config.Data.FontScale = (float)v;
            sizeValue.Text = $"x{(float)v:F1}";
            Config.Save();
        };
        vbox.AddChild(sizeRow);

        // Button row
        var btnRow = new HBoxContainer();
        btnRow.Alignment = BoxContainer.AlignmentMode.Center;
        btnRow.AddThemeConstantOverride("separation", 12);
        vbox.AddChild(btnRow);

        var keyBtn = new Button { Text = Locale.Get("keys"), CustomMinimumSize = new Vector2(80, 34) };
        var cancelBtn = new Button { Text = Locale.Get("cancel"), CustomMinimumSize = new Vector2(80, 34) };
        btnRow.AddChild(keyBtn);
        btnRow.AddChild(cancelBtn);

        // The dialog closes before the key binding screen opens, so the two are not shown
        // together.
        keyBtn.Pressed += () => { Close(); KeyBindUI.Open(); };
        cancelBtn.Pressed += Close;

        var handler = new EnterKeyHandler
        {
            TargetTextEdit = textEdit,
            OnSubmit = () =>
            {
                // Whitespace-only input counts as empty.
                string text = textEdit.Text.Trim();
                if (string.IsNullOrEmpty(text))
                {
                    var errStyle = new StyleBoxFlat
                    {
                        BgColor = new Color(0.15f, 0.08f, 0.08f, 0.95f),
                        BorderColor = new Color(0.8f, 0.3f, 0.3f, 0.6f),
                        BorderWidthLeft = 2, BorderWidthRight = 2, BorderWidthTop = 2, BorderWidthBottom = 2,
                    };
                    textEdit.AddThemeStyleboxOverride("normal", errStyle);
                    Toast.Show(Locale.Get("toast_empty"));
                    // The tween belongs to the text box, and the callback rechecks it, so closing
                    // the dialog within the second does not touch a freed node.
                    var timer = textEdit.CreateTween();
                    timer.TweenInterval(1.0);
                    timer.TweenCallback(Callable.From(() =>
                    {
                        if (GodotObject.IsInstanceValid(textEdit))
                            textEdit.RemoveThemeStyleboxOverride("normal");
                    }));
                    return;
                }
                // Close runs before Draw, so IsOpen is already false when placement begins;
                // drawing errors are logged instead of escaping the callback.
                Close();
                try { TextDrawer.Draw(text); }
                catch (System.Exception ex) { MainFile.Logger.Warn("Draw failed: " + ex.Message); }
            }
        };
        _layer.AddChild(handler);
        // As children of the layer, the handler and key blocker are freed together with the
        // dialog.
        _layer.AddChild(new DialogKeyBlocker());
        // Focus is requested deferred, after the newly added nodes have entered the tree.
        textEdit.CallDeferred("grab_focus");
    }

    public static void Close()
    {
        if (_layer != null && GodotObject.IsInstanceValid(_layer))
        {
            // QueueFree frees the layer at the end of the frame; clearing the field now lets Open
            // build a new dialog straight away.
            _layer.QueueFree();
            _layer = null;
        }
    }
}

public partial class DialogKeyBlocker : Node
{
    /// <summary>
    /// Marks every unhandled key event except Escape as handled, so typing in the dialog does not
    /// reach other unhandled-input listeners; Escape is left to pass on.
    /// </summary>
    public override void _UnhandledKeyInput(InputEvent @event)
    {
        if (@event is InputEventKey ke && ke.Keycode == Key.Escape)
            return;
        GetViewport().SetInputAsHandled();
    }
}
