using Host;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Runs;

/// <summary>Each test starts a run as Ryoshu through the host, with the add-ons loaded as the game loads them.</summary>
public abstract class RyoshuTest
{
    protected RyoshuTest()
    {
        Commands.Start(Path.Combine(Path.GetTempPath(), "addons-tests-" + Environment.ProcessId));
        Do("run Ryoshu");
    }

    /// <summary>Runs host commands; none may fail. Returns what they printed.</summary>
    protected static string Do(params string[] lines) => Out(lines, ok: true);

    /// <summary>Runs a host command that must fail.</summary>
    protected static void Fails(string line) => Out([line], ok: false);

    private static string Out(string[] lines, bool ok)
    {
        var old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try { foreach (var l in lines) Assert.True(Commands.Run(l), l); }
        finally { Console.SetOut(old); }
        Assert.Equal(ok, !w.ToString().Contains("error:"));
        return w.ToString();
    }

    /// <summary>A combat against one dummy; the player gets plenty of energy.</summary>
    protected static void Fight(int hp = 100, string more = "")
    {
        Do($"combat 1 {hp} {more}");
        Me.Energy = 50;
    }

    protected static Player Me => RunManager.Instance.State!.Players[0];
    protected static Creature Dummy => CombatManager.Instance.State!.Enemies.First();
    protected static IReadOnlyList<CardModel> Pile(PileType t) => t.GetPile(Me).Cards;
    protected static IReadOnlyList<CardModel> Hand => Pile(PileType.Hand);
    protected static int Of<T>(Creature c) where T : PowerModel => c.GetPowerAmount<T>();
    protected static int Lost(Creature c) => c.MaxHp - c.CurrentHp;
}
