/*
 * Checks the text tool: its input dialog, font picker and scale slider, glyph outline extraction
 * and click-to-place drawing. Tests drive the map through host command strings via Do, then read
 * visible controls with Shown and Texts, saved settings with Saved, and placed strokes from
 * Drawings. TextDrawer.ExtractOutlineContours turns a string into polylines that the placement
 * step draws as strokes. Config.Data.FontName and FontScale are shared by the picker, the wheel
 * shortcut and the extractor, and are written to the settings file only after a delay.
 */
using ChatInMap;
using Godot;

public class TextTests : MapTest
{
    /// <summary>
    /// Copies the system DejaVu Sans Mono file into the font folder as Mono.ttf, overwriting any
    /// earlier copy. It returns "Mono", the name the picker lists for that file.
    /// </summary>
    private static string AddMonoFont()
    {
        Directory.CreateDirectory(TextDrawer.FontFolderPath);
        File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSansMono.ttf", Path.Combine(TextDrawer.FontFolderPath, "Mono.ttf"), true);
        return "Mono";
    }

    [Fact]
    public void DialogCapsTextCountsAndTakesNewlines()
    {
        // 35 characters are typed, but the assertions below expect only 30 to be kept, with the
        // caret at the end.
        Do("map", "key Enter", "type " + new string('a', 35));
        var edit = Shown<TextEdit>().Single();
        Assert.Equal((30, 30), (edit.Text.Length, edit.GetCaretColumn()));
        Assert.Contains("30/30", Texts());
        // Two backspaces leave 28 "a"s, and shift+Enter inserts a newline instead of submitting,
        // so the text ends "aa\nb" and the dialog stays open.
        Do("key Backspace", "key Backspace", "key Enter shift", "type b");
        Assert.EndsWith("aa\nb", edit.Text);
        Assert.True(TextInputDialog.IsOpen);
    }

    [Fact]
    public void DialogFontPickerSliderFolderAndButtons()
    {
        AddMonoFont();
        Do("map", "key Enter");
        var picker = Shown<OptionButton>().Single();
        Assert.Equal(["(Default Font)", "Mono"], Enumerable.Range(0, picker.ItemCount).Select(picker.GetItemText));
        // A slider value of 1.53 is shown as "x1.5" and saved as 1.5.
        Do("pick 1", "slide 1.53", "press 📂");
        Assert.Contains("x1.5", Texts());
        Assert.Equal(TextDrawer.FontFolderPath, OS.ShellOpenRequests[^1]);
        // The settings file is only checked after a 1.3 s wait, so the saves that follow are
        // expected to be delayed.
        Do("wait 1.3");
        Assert.Contains("\"FontName\": \"Mono\"", Saved());
        Assert.Contains("\"FontScale\": 1.5", Saved());
        Do("press ⚙ Keybinds");
        Assert.True(KeyBindUI.IsOpen && !TextInputDialog.IsOpen);
        Do("press Close", "key Enter", "press Cancel");
        Assert.False(TextInputDialog.IsOpen);
        // A left click at (5, 5) closes the dialog just as Cancel does.
        Do("key Enter", "click left 5 5");
        Assert.False(TextInputDialog.IsOpen);
    }

    [Fact]
    public void BlankSubmitKeepsDialogWithRedBorderForOneSecond()
    {
        // Text made only of spaces counts as blank, so Enter keeps the dialog open instead of
        // submitting.
        Do("map", "key Enter", "type    ", "key Enter");
        var edit = Shown<TextEdit>().Single();
        Assert.True(TextInputDialog.IsOpen && edit.HasThemeStyleboxOverride("normal"));
        Assert.Contains("Please enter text", Texts());
        // Just over one second later the red "normal" stylebox override is gone again.
        Do("wait 1.05");
        Assert.False(edit.HasThemeStyleboxOverride("normal"));
    }

    [Fact]
    public void OutlinesStackLinesLeaveGapsAndSkipMissingGlyphs()
    {
        var one = TextDrawer.ExtractOutlineContours("H").AllPolylines;
        var two = TextDrawer.ExtractOutlineContours("H\nH").AllPolylines;
        Assert.Equal(2 * one.Count, two.Count);
        // The second line's lowest Y lies above the first line's highest Y, so it starts strictly
        // below the first line.
        Assert.True(two[one.Count].Min(p => p.Y) > two[0].Max(p => p.Y));
        // Shift measures how far the first point of the second H sits from the first point of a
        // lone H.
        float Shift(string s) => TextDrawer.ExtractOutlineContours(s).AllPolylines[one.Count][0].X - one[0][0].X;
        // A space adds 64 * 0.4 = 25.6 units over "HH", and U+E000, which has no glyph here, adds
        // 64 * 0.5 = 32 units instead of being drawn.
        Assert.Equal(Shift("HH") + 64 * 0.4f, Shift("H H"), 3);
        Assert.Equal(Shift("HH") + 64 * 0.5f, Shift("H\uE000H"), 3);
        // The curve of "o" must be flattened into more than 16 points.
        Assert.True(TextDrawer.ExtractOutlineContours("o").AllPolylines[0].Count > 16);
        Config.Data.FontName = AddMonoFont();
        // After switching to Mono, the gap between two H's no longer matches the default font's
        // Shift.
        Assert.NotEqual(Shift("HH"), TextDrawer.ExtractOutlineContours("HH").AllPolylines[one.Count][0].X - TextDrawer.ExtractOutlineContours("H").AllPolylines[0][0].X);
    }

    [Fact]
    public void PlacingDrawsEachPolylineAsAStrokeInLocalSpace()
    {
        var contours = TextDrawer.ExtractOutlineContours("Hi").AllPolylines;
        Do("map", "key Enter", "type Hi", "key Enter", "mouse 300 200");
        Assert.True(DragPlaceHandler.IsActive);
        Assert.Contains(Shown<DragPlaceHandler.PlaceOverlay>().Single().LastDraw, d => d.StartsWith("string \"Click to place"));
        Do("click left 300 200");
        Assert.False(DragPlaceHandler.IsActive);
        // Each outline polyline becomes exactly one stroke.
        Assert.Equal(contours.Count, Drawings.Strokes.Count);
        var p = contours[0][0];
        // A contour point p must appear in the first stroke at (200, 150) + 1.1 * p, within 0.01.
        Assert.Contains(Drawings.Strokes[0], q => q.DistanceTo(new Vector2(200, 150) + p * 1.1f) < 0.01f);
    }

    [Fact]
    public void PlacementCancelsOnRightClickAndScalesWithCtrlWheel()
    {
        Do("map", "key Enter", "type Hi", "key Enter", "wheel up ctrl", "wheel up ctrl");
        Assert.Equal(1.5f, Config.Data.FontScale, 3);
        // Setting 2.9 directly means one more ctrl-wheel step must land on 3 exactly.
        Config.Data.FontScale = 2.9f;
        Do("wheel up ctrl", "wait 1.3");
        Assert.Equal(3f, Config.Data.FontScale, 3);
        Assert.Contains("\"FontScale\": 3", Saved());
        Do("click right");
        Assert.False(DragPlaceHandler.IsActive);
        Assert.Empty(Drawings.Strokes);
        // Enter also places the text at the mouse position, just as a left click does.
        Do("key Enter", "type Hi", "key Enter", "mouse 300 200", "key Enter");
        Assert.NotEmpty(Drawings.Strokes);
    }
}
