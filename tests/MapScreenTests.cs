/*
 * Tests of what the ChatInMap mod adds to the map screen: its Harmony postfix on
 * NMapDrawings._Ready, the chat button in the drawing toolbar, the hotkey handler, the order in
 * which Escape closes things, cleanup when the map closes, and the toast's timing. Each test opens
 * the map with the "map" command from MapTest's fresh state and finds nodes through Shown.
 */
using ChatInMap;
using Godot;
using HarmonyLib;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Nodes.HoverTips;
using MegaCrit.Sts2.Core.Nodes.Screens.Map;

public class MapScreenTests : MapTest
{
    [Fact]
    public void LoadAppliesThePatchOnceAndLogs()
    {
        var patches = Harmony.GetPatchInfo(typeof(NMapDrawings).GetMethod(nameof(NMapDrawings._Ready)));
        // Exactly one postfix from this mod and one load message must exist, even though every
        // test's constructor calls Commands.Start again.
        Assert.Single(patches.Postfixes, p => p.owner == MainFile.ModId);
        Assert.Single(Log.Lines, l => l.Contains("ChatInMap mod loaded!"));
    }

    [Fact]
    public void MapScreenGetsChatButtonWiderToolbarAndHotkeys()
    {
        Do("map");
        var toolbar = Shown<NinePatchRect>().Single(t => t.Name == "DrawingTools");
        // GetChild(-1) counts from the end in Godot, so the chat button must be the last child of
        // the toolbar's first HBoxContainer.
        Assert.IsType<ChatButton>(toolbar.GetChild<HBoxContainer>(0).GetChild(-1));
        Assert.Equal(200, toolbar.Size.X);
        Assert.Single(Drawings.GetChildren().OfType<TextHotkeyHandler>());
    }

    [Fact]
    public void ChatButtonTakesIconColourHoversAndToggles()
    {
        Do("map");
        var button = Shown<ChatButton>().Single();
        // LastDraw[0] is the first recorded draw of the button. Its colour text switches from the
        // idle tint to the hover tint.
        Assert.Contains("color (0.9, 0.85, 0.7, 1)", button.LastDraw[0]);
        Do("hover ChatButton");
        Assert.Contains("color (0.4, 1, 0.5, 1)", button.LastDraw[0]);
        // The hover tip shows a title label and a description label, and leaving the button
        // removes the tip set.
        Assert.Equal(["Chat in Map", "Write text on the map. Press the text key to open it, or click here."],
            Shown<NHoverTipSet>().Single().GetChildren().OfType<Label>().Select(l => l.Text));
        Do("leave ChatButton");
        Assert.Empty(Shown<NHoverTipSet>());
        // The button toggles the text dialog, but while the keybind panel is open a press leaves
        // the dialog closed.
        Do("press ChatButton");
        Assert.True(TextInputDialog.IsOpen);
        Do("press ChatButton");
        Assert.False(TextInputDialog.IsOpen);
        KeyBindUI.Open();
        Do("press ChatButton");
        Assert.False(TextInputDialog.IsOpen);
    }

    [Fact]
    public void HotkeysOpenClearAndEscapeInOrder()
    {
        Do("map", "key Enter");
        Assert.True(TextInputDialog.IsOpen);
        Do("key Escape");
        Assert.False(TextInputDialog.IsOpen);
        // A stroke is begun directly so that Backspace has something to clear.
        Drawings.BeginLineLocal(new(1, 1), DrawingMode.Drawing);
        Do("key Backspace");
        Assert.Empty(Drawings.Strokes);
        Assert.Contains("All drawings cleared", Texts());
        TextInputDialog.Open();
        KeyBindUI.Open();
        // With both the dialog and the keybind panel open, Escape closes only the panel and leaves
        // the dialog open.
        Do("key Escape");
        Assert.False(KeyBindUI.IsOpen);
        Assert.True(TextInputDialog.IsOpen);
        // Typing text and confirming with Enter starts drag placement, which the next Escape
        // cancels.
        Do("type Hi", "key Enter");
        Assert.True(DragPlaceHandler.IsActive);
        Do("key Escape");
        Assert.False(DragPlaceHandler.IsActive);
    }

    [Fact]
    public void LeavingTheMapClosesDialogPanelAndPlacement()
    {
        Do("map", "key Enter", "type Hi", "key Enter");
        TextInputDialog.Open();
        KeyBindUI.Open();
        // Closing the map must end the dialog, the panel and placement together.
        Do("map close");
        Assert.False(TextInputDialog.IsOpen || KeyBindUI.IsOpen || DragPlaceHandler.IsActive);
    }

    [Fact]
    public void ToastShowsTwoSecondsThenFadesAndHides()
    {
        Do("map");
        Toast.Show("hello");
        // At 1.9 s the toast is still fully opaque, at 2.25 s it is partly faded, and by 2.55 s it
        // is hidden.
        Do("wait 1.9");
        var label = Shown<Label>().Single(l => l.Text == "hello");
        Assert.Equal(1, label.Modulate.A);
        Do("wait 0.35");
        Assert.InRange(label.Modulate.A, 0.01f, 0.99f);
        Do("wait 0.3");
        Assert.False(label.Visible);
    }
}
