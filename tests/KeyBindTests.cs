/*
 * Tests of the ChatInMap key binding panel, config file and language lookup. Each test drives the
 * host with command strings through Do, then checks Config.Data, the written config file and the
 * visible texts. MapTest's constructor resets the config, the save timer and the locale first, so
 * every test starts from the default bindings and English.
 */
using ChatInMap;
using Godot;

public class KeyBindTests : MapTest
{
    [Fact]
    public void RebindWaitsForKeySavesAndWorksAtOnce()
    {
        // With the default bindings the text input row's button is labelled Enter, and pressing it
        // puts the panel into the waiting prompt checked next.
        Do("map", "key Enter", "press ⚙ Keybinds", "press Enter");
        Assert.Contains(">>> Press a key <<<", Texts());
        Do("key F2");
        Assert.Equal(Key.F2, Config.Data.TextInputKey);
        // The comparison is ordered, so the text input row (now F2) must be shown before the clear
        // row (Backspace).
        Assert.Equal(["F2", "Backspace"], Shown<Button>().Select(b => b.Text).Where(t => t is "F2" or "Backspace"));
        // Waiting 1.3 seconds lets the one-second delayed save run. Pressing F2 after Close must
        // open the dialog, so the new key works without a reload.
        Do("wait 1.3", "press Close", "key F2");
        Assert.Contains("\"TextInputKey\": \"F2\"", Saved());
        Assert.True(TextInputDialog.IsOpen);
    }

    [Fact]
    public void ConflictUnbindsTheOtherRowAndEscapeKeepsTheOldKey()
    {
        // Binding Enter to the clear row takes it away from the text input row, which is left as
        // Key.None and raises the conflict toast.
        Do("map", "key Enter", "press ⚙ Keybinds", "press Backspace", "key Enter");
        Assert.Equal((Key.None, Key.Enter), (Config.Data.TextInputKey, Config.Data.ClearDrawingsKey));
        Assert.Contains("None", Texts());
        Assert.Contains("Key conflict: Open Text Input: was unbound", Texts());
        // Escape while the None row waits for a key keeps Key.None and also closes the panel.
        // After reopening, a left click at 5, 5 closes it as well.
        Do("press None", "key Escape");
        Assert.Equal(Key.None, Config.Data.TextInputKey);
        Assert.False(KeyBindUI.IsOpen);
        KeyBindUI.Open();
        Do("click left 5 5");
        Assert.False(KeyBindUI.IsOpen);
    }

    [Fact]
    public void ConfigDefaultsMissingPropertiesAndBadFile()
    {
        // With no file present, Load gives the defaults. A file with only some properties
        // overrides just those, and text that is not JSON falls back to the defaults.
        Config.Load();
        Assert.Equal((Key.Enter, Key.Backspace, 1.1f, "(Default Font)"), (Config.Data.TextInputKey, Config.Data.ClearDrawingsKey, Config.Data.FontScale, Config.Data.FontName));
        File.WriteAllText(ConfigFile, "{\"ClearDrawingsKey\": \"F3\", \"FontScale\": 2}");
        Config.Load();
        Assert.Equal((Key.Enter, Key.F3, 2f), (Config.Data.TextInputKey, Config.Data.ClearDrawingsKey, Config.Data.FontScale));
        File.WriteAllText(ConfigFile, "{not json");
        Config.Load();
        Assert.Equal(Key.Backspace, Config.Data.ClearDrawingsKey);
        // Saved returns at once because the file exists, so this shows that Load left the broken
        // text in place.
        Assert.Equal("{not json", Saved());
    }

    [Fact]
    public void SavesOnceASecondAfterTheLastChange()
    {
        // Timeline: a save at 0 ms would write at 1000 ms, but the save at 600 ms restarts the
        // wait until 1600 ms. So at 1200 ms no file exists yet, and by 2100 ms it holds the latest
        // value, 1.4, not 1.2.
        Config.Data.FontScale = 1.2f;
        Config.Save();
        Thread.Sleep(600);
        Config.Data.FontScale = 1.4f;
        Config.Save();
        Thread.Sleep(600);
        Assert.False(File.Exists(ConfigFile));
        Thread.Sleep(900);
        Assert.Contains("\"FontScale\": 1.4", Saved());
    }

    [Fact]
    public void LanguageComesFromTheFirstSettingsSave()
    {
        // The language is read from this settings.save in the user data directory. "kor" gives
        // Korean dialog text, an unknown key comes back as the key itself, and arguments are
        // filled into the format.
        Directory.CreateDirectory(Path.Combine(UserDir, "steam", "1"));
        File.WriteAllText(Path.Combine(UserDir, "steam", "1", "settings.save"), "{\"language\": \"kor\"}");
        Do("map", "key Enter");
        Assert.Contains("취소", Texts());
        Assert.Equal("no_such_key", Locale.Get("no_such_key"));
        Assert.Equal("키 충돌: X 해제됨", Locale.Get("toast_conflict", "X"));
        File.WriteAllText(Path.Combine(UserDir, "steam", "1", "settings.save"), "{\"language\": \"fra\"}");
        // Locale caches what it loaded, so clearing _loaded makes the next Get read the file
        // again; with "fra" the text comes back in English.
        SetStatic(typeof(Locale), "_loaded", false);
        Assert.Equal("Cancel", Locale.Get("cancel"));
    }
}
