/*
 * Checks Ryoshu's screens, assets and sounds by driving the game stubs through the host's Commands
 * and reading shared singletons afterwards. The constructor calls Commands.Start without a folder
 * and starts no run, so each test that needs one issues "run Ryoshu" itself. Sound checks read
 * AudioStreamPlayer.History in play order, which is why they look at the last entries. Other tests
 * build nodes directly, such as the character select screen, NCard and NPlayerHand, and assert on
 * texture source paths, layout values or animation state.
 */
using System.Reflection;
using Godot;
using Host;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Relics;
using MegaCrit.Sts2.Core.Nodes.Audio;
using MegaCrit.Sts2.Core.Nodes.Cards;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary;
using MegaCrit.Sts2.Core.Nodes.Screens.CharacterSelect;
using MegaCrit.Sts2.Core.Runs;
using MegaCrit.Sts2.Core.Saves;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

public class RyoshuScreenTests
{
    public RyoshuScreenTests() => Commands.Start();
    private static Ryoshu R => ModelDb.Character<Ryoshu>();
    private static Creature Me => RunManager.Instance.State!.Players[0].Creature;
    private static IEnumerable<string> Sounds => AudioStreamPlayer.History.Select(s => s.Title);
    /// <summary>
    /// Unlike the Do in RyoshuTest, this one neither captures console output nor looks for
    /// "error:"; it only asserts that Commands.Run returned true for each line.
    /// </summary>
    private static void Do(params string[] lines) { foreach (var l in lines) Assert.True(Commands.Run(l), l); }

    [Fact]
    public void CharacterSelectShowsRyoshuWithHerIconsAndPlaysHerLine()
    {
        var screen = new NCharacterSelectScreen();
        Commands.Root.AddChild(screen);
        // Single also asserts that the screen holds exactly one button for Ryoshu.
        var button = screen.Buttons.Single(b => b.Character == R);
        Assert.Equal("res://images/packed/character_select/char_select_ryoshu.png", button.Icon!.SourcePath);
        Assert.Equal("res://images/packed/character_select/char_select_ryoshu_locked.png", button.LockedIcon!.SourcePath);
        button.PressFromGui();
        // The selection line must be the most recent sound, so pressing the button plays it and
        // plays nothing after it.
        Assert.Equal("ryoshu_select_line1", Sounds.Last());
    }

    [Fact]
    public void IconsAndPortraitsComeFromTheAddOnsFiles()
    {
        // Icon is a control node, so the cast to TextureRect is needed to reach its texture's
        // source path.
        Assert.Equal("res://images/ui/top_panel/character_icon_ryoshu.png", ((TextureRect)R.Icon).Texture!.SourcePath);
        Assert.Equal("res://images/ui/top_panel/character_icon_ryoshu_outline.png", R.IconOutlineTexture!.SourcePath);
        CardModel defend = ModelDb.Card<RyoshuDefend>(), faded = ModelDb.Card<Faded>();
        // Faded has a portrait but no beta portrait, while RyoshuDefend has both; the tuple checks
        // all four flags in one assertion.
        Assert.Equal((true, true, true, false), (defend.HasPortrait, defend.HasBetaPortrait, faded.HasPortrait, faded.HasBetaPortrait));
        // An NCard built around Faded must load its portrait from the model's own PortraitPath.
        Assert.Equal(faded.PortraitPath, new NCard { Model = faded }.PortraitTexture!.SourcePath);
        Assert.Equal("res://images/powers/poisepower.png", ModelDb.Power<PoisePower>().BigIcon!.SourcePath);
        // Assert.Same requires the cache to hand back the very instance the character uses, not an
        // equal copy loaded a second time.
        Assert.Same(R.IconTexture, AssetCache.Instance.LoadAsset("res://images/ui/top_panel/character_icon_ryoshu.png"));
        Assert.Equal("res://images/powers/bleedpower.png", ((Texture2D)AssetCache.Instance.LoadAsset("res://images/powers/bleedpower.png")!).SourcePath);
        // A path with no file behind it yields null from LoadAsset.
        Assert.Null(AssetCache.Instance.LoadAsset("res://images/ryoshu/none.png"));
        var relic = ModelDb.Relic<Nebulizer>();
        Assert.Equal(("res://images/relics/nebulizer.png", "res://images/relics/outline/nebulizer.png"), (relic.Icon!.SourcePath, relic.IconOutline!.SourcePath));
    }

    [Fact]
    public void LibraryAddsOneRyoshuFilterThatShowsHerPool()
    {
        // The library is opened twice, and Single then asserts that only one NCardLibrary sits
        // under the root.
        Do("library", "library");
        var library = Commands.Root.GetChildren().OfType<NCardLibrary>().Single();
        // Distinct counts each filter object once, even when several keys map to the same filter.
        Assert.Equal(3, library.CardPoolFilters.Values.Distinct().Count());
        Assert.Contains(Path.Combine("stubs", "Sts2", "res"), ProjectSettings.GlobalizePath("res://scenes/screens/card_library/library_pool_toggle.tscn"));
        var filter = library.CardPoolFilters[R];
        Assert.Equal("res://images/ui/top_panel/character_icon_ryoshu.png", filter.Icon!.SourcePath);
        filter.Toggle();
        // Both sides are sorted by Id.Entry and the pool side is deduplicated, so the test ignores
        // display order and repeated pool entries.
        Assert.Equal(ModelDb.CardPool<RyoshuCardPool>().AllCards.Distinct().OrderBy(c => c.Id.Entry), library.ShownCards.Select(c => c.Model!).OrderBy(c => c.Id.Entry));
    }

    [Fact]
    public void AttacksCastsAndCritsPlayTheAddOnsSounds()
    {
        // Attack and cast sounds are empty strings, and the death sound borrows the Necrobinder
        // event.
        Assert.Equal(("", "", "event:/sfx/characters/necrobinder/necrobinder_die"), (R.AttackSfx, R.CastSfx, R.DeathSfx));
        Do("run Ryoshu", "combat 1 200", "power PoisePower 20", "card RyoshuStrike", "play RyoshuStrike 0", "card RyoshuDefend", "play RyoshuDefend");
        // The regex expects "attack" followed by digits, then "crit", then "cast": the Strike with
        // 20 Poise yields the first two and the Defend yields the last.
        Assert.Matches("^attack[0-9]+ crit cast$", string.Join(" ", Sounds.TakeLast(3)));
    }

    [Fact]
    public void EgoOfferSwapsTheMusicUntilTheCombatEnds()
    {
        // The dummy has 5 HP and Ryoshu holds 31 Muga when the turn ends; the assertions that
        // follow expect the Araya music to be playing afterwards.
        Do("run Ryoshu", "combat 1 5", "power MugaPower 31", "end");
        // BgmPlayer is a static field on a type reached by name through reflection, so renaming
        // that type or field breaks this line at run time.
        var bgm = (AudioStreamPlayer)typeof(Ryoshu).Assembly.GetType("RyoshuMod.RyoshuAudioHelper")!.GetField("BgmPlayer")!.GetValue(null)!;
        // While the Araya track plays, the game's own BGM volume is 0.
        Assert.Equal((0f, "araya_bgm", true), (NAudioManager.Instance.BgmVolume, Sounds.Last(), bgm.Playing));
        Do("skip", "card RyoshuStrike", "play RyoshuStrike 0");
        // Once the Strike ends the combat, the game BGM is back at 0.3 and the extra player has
        // stopped.
        Assert.Equal((0.3f, false), (NAudioManager.Instance.BgmVolume, bgm.Playing));
    }

    [Theory, InlineData("Ryoshu", 0), InlineData("Ironclad", 3)]
    public void WinningSkipsRyoshusEpochChecksOnly(string who, int epochs)
    {
        // The elite and boss counts (15 and 14) are written for that character before the run
        // starts, so a win sees them already high.
        var progress = SaveManager.Instance.Progress.State;
        (progress.ElitesDefeated[who], progress.BossesDefeated[who]) = (15, 14);
        Do("run " + who, "win");
        Assert.True(RunManager.Instance.ActChangeSynchronizer.IsLocalPlayerReady);
        // Only epochs whose id starts with the character's name are counted: Ironclad gains 3 and
        // Ryoshu none, and both runs still leave the act-change synchronizer ready.
        Assert.Equal(epochs, progress.Epochs.Count(e => e.StartsWith(who)));
    }

    [Fact]
    public void RelicEventsGiveRyoshuHerUpgradedBladeAndApotheosis()
    {
        Do("run Ryoshu", "relic TouchOfOrobas", "relic DustyTome");
        var relics = RunManager.Instance.State!.Players[0].Relics;
        Assert.Contains(relics, r => r is TianshaStarBladeWound);
        Assert.DoesNotContain(relics, r => r is TianshaStarBladeArayashiki);
        // DustyTome must offer Apotheosis as its ancient card for Ryoshu.
        Assert.Equal(ModelDb.Card<Apotheosis>().Id, relics.OfType<DustyTome>().Single().AncientCard);
    }

    [Fact]
    public void HandsOverTenFollowTheTenCardCurve()
    {
        var cards = Enumerable.Repeat(ModelDb.Card<RyoshuStrike>(), 12).ToList();
        // Twelve copies of one card are enough for the layout; only the count matters to Arrange.
        var twelve = new NPlayerHand().Arrange(cards);
        // With 12 cards the first card tilts -15 degrees and the last sits at (610, 38).
        Assert.Equal((-15f, new Vector2(610, 38)), (twelve[0].RotationDegrees, twelve[11].Position));
        // With exactly ten cards the first card tilts -13.5 degrees, so the curve keeps widening
        // past ten.
        Assert.Equal(-13.5f, new NPlayerHand().Arrange(cards[..10])[0].RotationDegrees);
    }

    [Fact]
    public async Task SpriteWithoutDieAnimationPlaysHitWhenItDies()
    {
        Do("run Ryoshu", "combat 1 50");
        // 999 unblockable damage is far above the player's HP, so this call kills her outright.
        await CreatureCmd.Damage(new ThrowingPlayerChoiceContext(), Me, 999, ValueProp.Unblockable, null);
        // Her sprite has no die animation, and the state left current after death must be "Hit".
        Assert.Equal("Hit", Me.Animator!.Sprite.GetAnimationState().Current);
    }

    [Fact]
    public void PowerDescriptionsGetTheirAmount()
    {
        Do("run Ryoshu", "combat 1 50", "power PoisePower 7");
        // The description's "Amount" variable holds the power amount as a decimal, 7 here.
        Assert.Equal(7m, Me.GetPower<PoisePower>()!.Description.Variables()["Amount"]);
    }
}
