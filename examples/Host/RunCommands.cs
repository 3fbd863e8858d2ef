// The example host's run and combat commands: a run with one player, combats against training dummies,
// the developer console's card/relic/power, and the answers to the game's card selections.
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Relics;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Runs;

namespace Host;

public static partial class Commands
{
    /// <summary>
    /// The task of the game action that is still running, or null. A task waiting on a card
    /// selection stays here until Answer lets it finish.
    /// </summary>
    private static Task? _action;
    private static bool _inCombat;
    /// <summary>
    /// The pending card selection and the source that resumes the waiting game code. While this is
    /// set, Act refuses new actions.
    /// </summary>
    private static (CardSelectionRequest Request, TaskCompletionSource<IReadOnlyList<CardModel>> Answer)? _selection;
    private static CombatManager Cm => CombatManager.Instance;
    /// <summary>
    /// The run's first player. Commands that need a run fail through this with a hint.
    /// </summary>
    private static Player Me => RunManager.Instance.State?.Players[0] ?? throw new InvalidOperationException("no run: use run <Character>");

    /// <summary>Asks the player: prints the options and waits for choose/skip.</summary>
    public static Task<IReadOnlyList<CardModel>> AskHost(CardSelectionRequest request)
    {
        // Act installs this as CardSelectCmd.Selector, so game code that asks for cards awaits a
        // task that completes only when Choose or Skip calls Answer.
        var answer = new TaskCompletionSource<IReadOnlyList<CardModel>>();
        _selection = (request, answer);
        // For example, Min 1, Max 2 and CanSkip false prints "choose 1-2: " followed by the
        // prompt, then one numbered line per option.
        Console.WriteLine($"choose {request.Min}-{request.Max}{(request.CanSkip || request.Min == 0 ? " (or skip)" : "")}: {request.Prompt}");
        for (var i = 0; i < request.Options.Count; i++) Console.WriteLine($"  {i}: {CardText(request.Options[i])}");
        return answer.Task;
    }

    /// <summary>Runs a game action; one that waits for a selection goes on after choose/skip.</summary>
    private static void Act(Func<Task> action)
    {
        if (_selection != null) throw new InvalidOperationException("answer the selection first: choose <i> [j ...] or skip");
        CardSelectCmd.Selector = AskHost;
        // action() runs synchronously up to its first await that is not yet complete. If that
        // await is a selection, the task stays pending and Finish returns early.
        _action = action();
        Finish();
    }

    private static void Finish()
    {
        // A pending action is left in place. Answer calls Finish again once the selection is
        // given.
        if (!_action!.IsCompleted) return;
        var done = _action;
        _action = null;
        // "combat won" or "combat lost" is printed only on the change from being in combat to
        // having no combat state, and only while a run exists and LastCombatWon has a value.
        if (_inCombat && Cm.State == null && Cm.LastCombatWon is { } won && RunManager.Instance.State != null)
            Console.WriteLine(won ? "combat won" : "combat lost");
        _inCombat = Cm.State != null;
        PrintSounds();
        // GetResult rethrows any failure of the action after the bookkeeping. Because the command
        // was reached through reflection, Run's TargetInvocationException handler prints it as an
        // error line.
        done.GetAwaiter().GetResult();
    }

    /// <summary>
    /// Gives the entry, "+" when upgraded, the current cost in parentheses, and the play count when
    /// the card replays. For example, BaseReplayCount 1 appends " x2".
    /// </summary>
    private static string CardText(CardModel c) => $"{c.Id.Entry}{(c.IsUpgraded ? "+" : "")} ({c.EnergyCost.Current}){(c.BaseReplayCount > 0 ? $" x{c.BaseReplayCount + 1}" : "")}";
    private static string Powers(Creature c) => string.Join(", ", c.Powers.Where(p => p.IsVisible).Select(p => $"{p.Id.Entry} {p.Amount}"));
    /// <summary>
    /// Matches the type name case-insensitively among ModelDb types assignable to T. The error
    /// drops the last five letters of T's name, so CardModel gives "no card X".
    /// </summary>
    private static Type ModelType<T>(string name) => ModelDb.AllTypes.FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && t.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
        ?? throw new InvalidOperationException($"no {typeof(T).Name[..^5].ToLowerInvariant()} {name}");
    private static CardPile Pile(PileType type) => type.GetPile(Me);
    /// <summary>
    /// With no index, the first enemy is used. An index out of range throws from ElementAt.
    /// </summary>
    private static Creature Enemy(string? index) => Cm.State!.Enemies.ElementAt(index == null ? 0 : int.Parse(index));

    /// <summary>run &lt;Character&gt;: starts a run; prints HP, gold, deck, relics, potions.</summary>
    public static void Run(string[] a)
    {
        var character = ModelDb.AllCharacters.FirstOrDefault(c => c.Id.Entry.Equals(a[0], StringComparison.OrdinalIgnoreCase))
            ?? throw new InvalidOperationException($"no character {a[0]}");
        // Drops any selection still pending, so a new run never waits on a stale answer.
        _selection = null;
        Act(() => RunManager.Instance.StartRun(character));
        Console.WriteLine($"{character.Id.Entry}: HP {Me.Creature.CurrentHp}/{Me.Creature.MaxHp}, gold {Me.Gold}");
        Console.WriteLine($"deck: {string.Join(", ", Me.Deck.Cards.Select(CardText))}");
        Console.WriteLine($"relics: {string.Join(", ", Me.Relics.Select(r => r.Id.Entry))}");
        Console.WriteLine($"top panel icon: {Tex(((Godot.TextureRect)character.Icon).Texture)}, outline {Tex(character.IconOutlineTexture)}");
        Console.WriteLine($"potions: {string.Join(", ", Me.Potions.Select(p => p.Id.Entry))}");
        Console.WriteLine($"pools: {character.CardPool.GetType().Name}, {character.RelicPool.GetType().Name}, {character.PotionPool.GetType().Name}");
    }

    /// <summary>combat [n] [hp] [attack] [elite]: a combat against n training dummies that attack each turn (attack 0: no attack intent).</summary>
    public static void Combat(string[] a)
    {
        if (Cm.State != null) throw new InvalidOperationException("already in combat");
        // The defaults are 1 dummy, 40 HP and CombatManager.DummyAttack. An argument that is not a
        // number falls back to its default, so "combat elite" starts one 40-HP elite dummy.
        var n = a.Length > 0 && int.TryParse(a[0], out var x) ? x : 1;
        var hp = a.Length > 1 && int.TryParse(a[1], out var y) ? y : 40;
        var attack = a.Length > 2 && int.TryParse(a[2], out var z) ? z : CombatManager.DummyAttack;
        Act(() => CombatManager.Instance.StartCombat(Me, n, hp, a.Contains("elite")));
        // The attack is set after StartCombat returns. With no combat state, no enemy is changed.
        foreach (var e in Cm.State?.Enemies ?? []) e.Monster!.AttackDamage = attack;
        Console.WriteLine($"combat{(a.Contains("elite") ? " (elite)" : "")}: {n} training dummies, {hp} HP each, attack {attack}");
    }

    public static void State(string[] a)
    {
        var me = Me.Creature;
        Console.WriteLine($"{Me.Character.Id.Entry} HP {me.CurrentHp}/{me.MaxHp} block {me.Block} energy {Me.Energy}/{Me.MaxEnergy} gold {Me.Gold}");
        Console.WriteLine($"  powers: {Powers(me)}");
        if (me.Animator != null) Console.WriteLine($"  animations: {string.Join(", ", me.Animator.Sprite.GetAnimationState().Played.TakeLast(4))}");
        Console.WriteLine($"  relics: {string.Join(", ", Me.Relics.Select(r => r.Id.Entry + (r.ShowCounter ? $" [{r.DisplayAmount}]" : "")))}");
        // The player lines are printed even outside combat. Only the enemy, hand and pile lines
        // need a combat.
        if (Cm.State is not { } state) { Console.WriteLine("not in combat"); return; }
        var i = 0;
        foreach (var e in state.Enemies)
        {
            // A dead enemy shows "dead" in place of its intent.
            Console.WriteLine($"enemy {i++} {e.Name} HP {e.CurrentHp}/{e.MaxHp} block {e.Block}{(e.IsDead ? " dead" : (e.Monster!.IntendsToAttack ? $" intent attack {e.Monster.AttackDamage}" : " intent none"))}");
            Console.WriteLine($"  powers: {Powers(e)}");
        }
        // A fresh NPlayerHand only computes layout positions for the current hand. The printed
        // index j is the one Play and Upgrade accept.
        var placed = new NPlayerHand().Arrange(Pile(PileType.Hand).Cards);
        Console.WriteLine($"hand: {string.Join(", ", placed.Select((c, j) => $"{j} {CardText(c.Model!)} at {c.Position.X:0},{c.Position.Y:0} {c.RotationDegrees:0.#}°"))}");
        Console.WriteLine($"piles: draw {Pile(PileType.Draw).Cards.Count}, discard {Pile(PileType.Discard).Cards.Count}, exhaust {Pile(PileType.Exhaust).Cards.Count}");
    }

    /// <summary>card &lt;Name&gt;: adds a new card to the hand.</summary>
    public static void Card(string[] a)
    {
        var state = Cm.State ?? throw new InvalidOperationException("not in combat");
        // The new card is created from the ModelDb model for that type, with Me as its owner.
        var card = state.CreateCard((CardModel)ModelDb.Get(ModelType<CardModel>(a[0])), Me);
        Act(() => CardPileCmd.Add(card, PileType.Hand));
        Console.WriteLine($"added {CardText(card)}");
    }

    public static void Relic(string[] a)
    {
        var relic = ((RelicModel)ModelDb.Get(ModelType<RelicModel>(a[0]))).ToMutable();
        Act(() => RelicCmd.Obtain(relic, Me));
        Console.WriteLine($"obtained {relic.Id.Entry} (icon {Tex(relic.Icon)}, outline {Tex(relic.IconOutline)})");
        if (relic is DustyTome tome) Console.WriteLine($"ancient card: {tome.AncientCard?.Entry}");
    }

    /// <summary>power &lt;Name&gt; &lt;n&gt; [enemy]: applies a power to the player, or to that enemy.</summary>
    public static void Power(string[] a)
    {
        var target = a.Length > 2 ? Enemy(a[2]) : Me.Creature;
        var type = ModelType<PowerModel>(a[0]);
        // Apply is generic in the power type, which is known only at run time, so it is built by
        // reflection. The amount is parsed as a decimal, and the player's creature is passed as
        // the source.
        var apply = typeof(PowerCmd).GetMethod(nameof(PowerCmd.Apply))!.MakeGenericMethod(type);
        Act(() => (Task)apply.Invoke(null, [target, decimal.Parse(a[1]), Me.Creature, null])!);
        // Looks up the power by its exact type after applying. When none is found, only the list
        // of visible powers is printed.
        var power = target.Powers.FirstOrDefault(p => p.GetType() == type);
        Console.WriteLine($"{target.Name}: {Powers(target)}{(power == null ? "" : $" ({power.Id.Entry} icon {Tex(power.Icon)}, big {Tex(power.BigIcon)})")}");
    }

    public static void Upgrade(string[] a)
    {
        // The card is taken by hand index and upgraded directly, not through Act, so no sounds are
        // printed and no selection can start.
        var card = Pile(PileType.Hand).Cards[int.Parse(a[0])];
        CardCmd.Upgrade(card);
        Console.WriteLine($"upgraded {CardText(card)}");
    }

    /// <summary>play &lt;hand index or name&gt; [enemy index]</summary>
    public static void Play(string[] a)
    {
        var hand = Pile(PileType.Hand).Cards;
        // A numeric argument is a hand index, and out of range it throws from the list. Otherwise
        // the first card whose entry matches case-insensitively is used, and the throw applies
        // only to that branch.
        var card = int.TryParse(a[0], out var i) ? hand[i] : hand.FirstOrDefault(c => c.Id.Entry.Equals(a[0], StringComparison.OrdinalIgnoreCase))
            ?? throw new InvalidOperationException($"no {a[0]} in the hand");
        // Only AnyEnemy cards take a target, defaulting to enemy 0. Other cards are played with a
        // null target.
        var target = card.TargetType == TargetType.AnyEnemy ? Enemy(a.ElementAtOrDefault(1)) : null;
        Console.WriteLine($"play {CardText(card)}{(target != null ? " -> " + target.Name : "")}");
        Act(() => Cm.PlayFromHand(card, target));
    }

    /// <summary>
    /// Indices map into the pending options. Distinct makes a repeated index count once, so "choose
    /// 1 1" picks one card.
    /// </summary>
    public static void Choose(string[] a) => Answer(a.Select(s => _selection?.Request.Options[int.Parse(s)]!).Distinct().ToList());

    public static void Skip(string[] a) => Answer([]);

    private static void Answer(IReadOnlyList<CardModel> cards)
    {
        var (request, answer) = _selection ?? throw new InvalidOperationException("nothing to choose");
        // An answer is valid when Min ≤ count ≤ Max, or when it is empty and skipping is allowed.
        // With Min 1, Max 1 and CanSkip false, skip throws.
        if ((cards.Count < request.Min && !(request.CanSkip && cards.Count == 0)) || cards.Count > request.Max)
            throw new InvalidOperationException($"choose {request.Min}-{request.Max}");
        // Cleared before SetResult because resuming the game may ask a new selection through
        // AskHost right away, and clearing afterwards would erase it.
        _selection = null;
        Console.WriteLine($"chose: {string.Join(", ", cards.Select(CardText))}");
        answer.SetResult(cards);
        Finish();
    }

    public static void End(string[] a)
    {
        Act(() => Cm.EndTurn());
        // A turn summary is printed only when ending the turn finished and the combat is still
        // going.
        if (_action == null && Cm.State != null) Console.WriteLine($"turn {Cm.State.RoundNumber}: HP {Me.Creature.CurrentHp}, hand {string.Join(", ", Pile(PileType.Hand).Cards.Select(CardText))}");
    }
}
