using System.Text.RegularExpressions;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Models;

/// <summary>
/// A card test plays the card from the hand at enemy 0 of two 100-HP dummies, after the setup commands
/// (';' between them), once plain and once upgraded in a new run, and compares what changed: the
/// player's hp, block, energy and powers, the piles without the card itself ("exhausted" when it went
/// there), and each enemy's hp, block and powers ("e0.hp-8"). A selection the card asks for gets "choose 0",
/// or as many of the first options as it allows.
/// </summary>
public abstract class RyoshuCardTest : RyoshuTest
{
    protected static void Check(string card, string setup, string plain, string upgraded, bool chooseAll = false)
    {
        Assert.Equal(plain, Change(card, setup, false, chooseAll));
        Do("run Ryoshu");
        Assert.Equal(upgraded, Change(card, setup, true, chooseAll));
    }

    private static string Change(string card, string setup, bool upgrade, bool chooseAll)
    {
        Do("combat 2 100");
        Me.Energy = 50;
        foreach (var line in setup.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) Do(line);
        Do($"card {card}");
        var played = Hand[^1];
        if (upgrade) Do($"upgrade {Hand.Count - 1}");
        var before = Snapshot(played);
        var shown = Do($"play {Hand.Count - 1}");
        if (Regex.Match(shown, @"choose \d+-(\d+)") is { Success: true } ask)
            Do("choose " + (chooseAll ? string.Join(" ", Enumerable.Range(0, Math.Min(int.Parse(ask.Groups[1].Value), Regex.Matches(shown, @"^  \d+: ", RegexOptions.Multiline).Count))) : "0"));
        var after = Snapshot(played);
        var changes = after.Where(kv => kv.Value != before.GetValueOrDefault(kv.Key)).Select(kv => $"{kv.Key}{kv.Value - before.GetValueOrDefault(kv.Key):+#;-#}")
            .Concat(before.Keys.Except(after.Keys).Select(k => $"{k}-{before[k]}"));
        return string.Join(" ", changes.Append(Pile(PileType.Exhaust).Contains(played) ? "exhausted" : "")).Trim();
    }

    private static Dictionary<string, int> Snapshot(CardModel played)
    {
        var s = new Dictionary<string, int> { ["hp"] = Me.Creature.CurrentHp, ["block"] = Me.Creature.Block, ["energy"] = Me.Energy };
        foreach (var t in new[] { PileType.Hand, PileType.Draw, PileType.Discard, PileType.Exhaust })
            s[t.ToString().ToLowerInvariant()] = Pile(t).Count(c => c != played);
        Powers("", Me.Creature, s);
        var i = 0;
        foreach (var e in MegaCrit.Sts2.Core.Combat.CombatManager.Instance.State!.Enemies)
        {
            var p = $"e{i++}.";
            (s[p + "hp"], s[p + "block"]) = (e.CurrentHp, e.Block);
            Powers(p, e, s);
        }
        return s;
    }

    private static void Powers(string prefix, Creature c, Dictionary<string, int> s)
    {
        foreach (var p in c.Powers.Where(p => p.IsVisible)) s[prefix + p.Id.Entry.Replace("Power", "")] = p.Amount;
    }
}
