// Stand-in for the game's API: the commands that cards, powers and relics run (damage, block, powers, piles, selection, energy, relics, effects).
using System.Runtime.CompilerServices;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands.Builders;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Nodes.CommonUi
{
    public enum CardPreviewStyle { None, HorizontalLayout }
}

namespace MegaCrit.Sts2.Core.CardSelection
{
    public class CardSelectorPrefs(LocString prompt, int minSelect, int maxSelect)
    {
        public static LocString ExhaustSelectionPrompt => new("card_selection", "TO_EXHAUST");
        public LocString Prompt { get; } = prompt;
        public int MinSelect { get; } = minSelect;
        public int MaxSelect { get; } = maxSelect;
        public bool Cancelable { get; init; } = true;
    }

    /// <summary>A selection the game asks the player for: the options, and how many may or must be chosen.</summary>
    public record CardSelectionRequest(string Prompt, IReadOnlyList<CardModel> Options, int Min, int Max, bool CanSkip);
}

namespace MegaCrit.Sts2.Core.Commands.Builders
{
    /// <summary>An attack: hit count from the hooks, BeforeAttack, the hits, AfterAttack.</summary>
    public class AttackCommand(decimal damage)
    {
        public decimal Damage { get; } = damage;
        public Creature? Attacker { get; private set; }
        public CardModel? CardSource { get; private set; }
        public Creature? Target { get; private set; }
        public ValueProp DamageProps { get; } = ValueProp.Move;
        public string? HitFx { get; private set; }
        public string? AttackerAnim { get; private set; }
        public float AttackerAnimDelay { get; private set; }
        public int HitCount { get; private set; } = 1;

        public AttackCommand FromCard(CardModel card) { CardSource = card; Attacker = card.Owner?.Creature; return this; }
        public AttackCommand FromMonster(Creature monster) { Attacker = monster; return this; }
        public AttackCommand Targeting(Creature target) { Target = target; return this; }
        public AttackCommand WithHitFx(string vfx, string? sfx = null, string? tmpSfx = null) { HitFx = vfx; return this; }
        public AttackCommand WithAttackerAnim(string anim, float delay) { AttackerAnim = anim; AttackerAnimDelay = delay; return this; }

        public async Task<AttackCommand> Execute(PlayerChoiceContext choiceContext)
        {
            var target = Target ?? throw new InvalidOperationException("An attack needs a target.");
            var state = target.CombatState;
            HitCount = Hook.Listeners(state).Aggregate(1, (n, m) => m.ModifyAttackHitCount(this, n));
            await Hook.Each(state, m => m.BeforeAttack(this));
            if (AttackerAnim != null && Attacker != null) await CreatureCmd.TriggerAnim(Attacker, AttackerAnim, AttackerAnimDelay);
            for (var i = 0; i < HitCount && target.IsAlive; i++)
            {
                if (HitFx != null) VfxCmd.Play(HitFx);
                await CreatureCmd.Damage(choiceContext, target, Damage, DamageProps, Attacker, CardSource);
            }
            await Hook.Each(state, m => m.AfterAttack(this));
            return this;
        }
    }
}

namespace MegaCrit.Sts2.Core.Commands
{
    public static class DamageCmd
    {
        public static AttackCommand Attack(decimal damage) => new(damage);
    }

    public static class CreatureCmd
    {
        /// <summary>Damage after the hooks' additive then multiplicative modifiers, less block unless unblockable; then AfterDamageGiven.</summary>
        public static async Task<DamageResult> Damage(PlayerChoiceContext choiceContext, Creature target, decimal amount, ValueProp props, Creature? dealer, CardModel? cardSource = null)
        {
            var state = target.CombatState;
            if (target.IsDead) return new DamageResult();
            var listeners = Hook.Listeners(state);
            amount += listeners.Sum(m => m.ModifyDamageAdditive(target, amount, props, dealer, cardSource));
            amount = listeners.Aggregate(amount, (a, m) => a * m.ModifyDamageMultiplicative(target, a, props, dealer, cardSource));
            var total = Math.Max(0, (int)Math.Floor(amount));
            var blocked = props.HasFlag(ValueProp.Unblockable) ? 0 : Math.Min(target.Block, total);
            target.Block -= blocked;
            var lost = Math.Min(total - blocked, target.CurrentHp);
            target.CurrentHp -= lost;
            if (target.IsDead) await Die(target);
            else if (lost > 0 && !props.HasFlag(ValueProp.SkipHurtAnim)) await TriggerAnim(target, "Hit", 0f);
            var result = new DamageResult();
            await Hook.Each(state, m => m.AfterDamageGiven(choiceContext, dealer, result, props, target, cardSource));
            return result;
        }

        private static async Task Die(Creature creature)
        {
            await TriggerAnim(creature, "Dead", 0f);
            if (creature.Player != null) SfxCmd.Play(creature.Player.Character.DeathSfx);
            creature.PowerList.Clear();
        }

        public static Task GainBlock(Creature creature, BlockVar block, CardPlay? cardPlay, bool fast) =>
            GainBlock(creature, block.BaseValue, block.Props, cardPlay, fast);

        public static Task GainBlock(Creature creature, decimal amount, ValueProp props, CardPlay? cardPlay, bool fast = false)
        {
            // Block is added as given, with no hook modifiers, so powers that change block gained
            // do nothing in this stub, while the game adjusts the amount through such powers.
            if (creature.IsAlive && amount > 0) creature.Block += (int)amount;
            return Task.CompletedTask;
        }

        /// <summary>Sets the creature's animation trigger; a player's attack and cast play the character's sound.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Task TriggerAnim(Creature creature, string triggerName, float waitTime)
        {
            creature.Animator?.SetTrigger(triggerName);
            if (creature.Player is { } p && triggerName.StartsWith("Attack")) SfxCmd.Play(p.Character.AttackSfx);
            else if (creature.Player is { } q && triggerName.StartsWith("Cast")) SfxCmd.Play(q.Character.CastSfx);
            return Task.CompletedTask;
        }
    }

    public static class PowerCmd
    {
        /// <summary>Applies a power: the hooks may change the amount given; it stacks by its StackType; then AfterPowerAmountChanged.</summary>
        public static async Task<T?> Apply<T>(Creature target, decimal amount, Creature? applier, CardModel? cardSource) where T : PowerModel
        {
            if (target.IsDead || target.CombatState == null) return null;
            var canonical = ModelDb.Power<T>();
            if (applier != null)
            {
                var changed = new List<AbstractModel>();
                foreach (var m in Hook.Listeners(target.CombatState))
                {
                    var next = m.ModifyPowerAmountGiven(canonical, applier, amount, target, cardSource);
                    if (next != amount) changed.Add(m);
                    amount = next;
                }
                foreach (var m in changed) await m.AfterModifyingPowerAmountGiven(canonical);
            }
            var power = target.GetPower<T>();
            if (power == null)
            {
                power = (T)canonical.ToMutable();
                power.Owner = target;
                power.Amount = (int)amount;
                target.PowerList.Add(power);
            }
            else if (power.StackType == PowerStackType.Single) return power;
            else power.Amount += (int)amount;
            await Hook.Each(target.CombatState, m => m.AfterPowerAmountChanged(power, amount, applier, cardSource));
            return power;
        }

        public static async Task ModifyAmount(PowerModel power, decimal amount, Creature? applier, CardModel? cardSource)
        {
            var state = power.Owner.CombatState;
            power.Amount += (int)amount;
            if (power.Amount <= 0) power.Owner.PowerList.Remove(power);
            await Hook.Each(state, m => m.AfterPowerAmountChanged(power, amount, applier, cardSource));
        }

        public static Task Remove(PowerModel power)
        {
            power.Owner.PowerList.Remove(power);
            return Task.CompletedTask;
        }
    }

    public static class CardPileCmd
    {
        /// <summary>Draws from the top of the draw pile, shuffling the discard pile in when it is empty.</summary>
        public static Task<IEnumerable<CardModel>> Draw(PlayerChoiceContext choiceContext, decimal count, Player player)
        {
            var piles = player.Creature.CombatState!.Piles(player);
            var drawn = new List<CardModel>();
            for (var i = 0; i < count; i++)
            {
                var draw = piles[PileType.Draw].List;
                if (draw.Count == 0)
                {
                    draw.AddRange(piles[PileType.Discard].List);
                    piles[PileType.Discard].List.Clear();
                    player.RunState.Rng.Shuffle.Shuffle(draw);
                }
                if (draw.Count == 0) break;
                drawn.Add(draw[0]);
                draw.RemoveAt(0);
                piles[PileType.Hand].List.Add(drawn[^1]);
            }
            return Task.FromResult<IEnumerable<CardModel>>(drawn);
        }

        /// <summary>Moves a card from wherever it is in the combat to the pile.</summary>
        public static Task Add(CardModel card, PileType pile, CardPilePosition position = CardPilePosition.Bottom, AbstractModel? source = null, bool addedByPlayer = false)
        {
            var piles = card.CombatState!.Piles(card.Owner!);
            foreach (var p in piles.Values) p.List.Remove(card);
            var list = piles[pile].List;
            if (position == CardPilePosition.Top && pile == PileType.Draw) list.Insert(0, card);
            else list.Add(card);
            return Task.CompletedTask;
        }

        public static Task AddGeneratedCardToCombat(CardModel card, PileType pile, bool addedByPlayer, CardPilePosition position = CardPilePosition.Bottom) =>
            Add(card, pile, position, null, addedByPlayer);
    }

    public static class CardCmd
    {
        public static Task Exhaust(PlayerChoiceContext choiceContext, CardModel card, bool causedByEthereal = false, bool skipVisuals = false) =>
            CardPileCmd.Add(card, PileType.Exhaust);

        /// <summary>
        /// The preview style is ignored in this stub, so no upgrade preview is shown.
        /// </summary>
        public static void Upgrade(CardModel card, CardPreviewStyle style = CardPreviewStyle.None) => card.Upgrade();

        /// <summary>Plays the card without paying its cost, even an Unplayable one; queued for later, after the play in progress.</summary>
        public static Task AutoPlay(PlayerChoiceContext choiceContext, CardModel card, Creature? target, AutoPlayType type = AutoPlayType.Default, bool skipXCapture = false, bool queueForLater = false) =>
            queueForLater ? CombatManager.Instance.PlayLater(card, target) : CombatManager.Instance.Play(card, target);
    }

    public static class CardSelectCmd
    {
        /// <summary>Answers selections: the host's prompt or a test's choice.</summary>
        public static Func<CardSelectionRequest, Task<IReadOnlyList<CardModel>>>? Selector { get; set; }

        private static async Task<IReadOnlyList<CardModel>> Ask(LocString prompt, IReadOnlyList<CardModel> options, int min, int max, bool canSkip)
        {
            if (options.Count == 0 || max <= 0) return [];
            var selector = Selector ?? throw new InvalidOperationException("No card selector is set.");
            var chosen = await selector(new(prompt.LocEntryKey, options, Math.Min(min, options.Count), max, canSkip));
            if (chosen.Any(c => !options.Contains(c)) || chosen.Distinct().Count() != chosen.Count) throw new InvalidOperationException("Not one of the options.");
            if (chosen.Count > max || (chosen.Count < Math.Min(min, options.Count) && !(canSkip && chosen.Count == 0)))
                throw new InvalidOperationException($"Choose {min} to {max}.");
            return chosen;
        }

        public static async Task<IEnumerable<CardModel>> FromHand(PlayerChoiceContext choiceContext, Player player, CardSelectorPrefs prefs, Func<CardModel, bool>? filter, AbstractModel? source) =>
            await Ask(prefs.Prompt, PileType.Hand.GetPile(player).Cards.Where(filter ?? (_ => true)).ToList(), prefs.MinSelect, prefs.MaxSelect, prefs.Cancelable);

        public static async Task<IEnumerable<CardModel>> FromSimpleGrid(PlayerChoiceContext choiceContext, IReadOnlyList<CardModel> cards, Player player, CardSelectorPrefs prefs) =>
            await Ask(prefs.Prompt, cards.ToList(), prefs.MinSelect, prefs.MaxSelect, prefs.Cancelable);

        public static async Task<CardModel?> FromChooseACardScreen(PlayerChoiceContext choiceContext, IReadOnlyList<CardModel> cards, Player player, bool canSkip = false) =>
            (await Ask(new LocString("card_selection", "CHOOSE_A_CARD"), cards.ToList(), 1, 1, canSkip)).FirstOrDefault();
    }

    public static class PlayerCmd
    {
        public static Task GainEnergy(decimal amount, Player player)
        {
            player.Energy += (int)amount;
            return Task.CompletedTask;
        }
    }

    public static class RelicCmd
    {
        public static Task Obtain(RelicModel relic, Player player)
        {
            relic.Owner = player;
            player.RelicList.Add(relic);
            relic.SetupForPlayer(player);
            return Task.CompletedTask;
        }

        public static Task Replace(RelicModel relic, RelicModel replacement)
        {
            var list = relic.Owner.RelicList;
            replacement.Owner = relic.Owner;
            list[list.IndexOf(relic)] = replacement;
            return Task.CompletedTask;
        }
    }

    /// <summary>Effects are not shown.</summary>
    public static class VfxCmd
    {
        public static void Play(string path) { }
        public static void PlayFullScreenInCombat(string path) { }
    }

    /// <summary>Plays a sound event through the audio manager, which records it.</summary>
    public static class SfxCmd
    {
        public static void Play(string path) => Nodes.Audio.NAudioManager.Instance.PlayOneShot(path);
    }

    public static class Cmd
    {
        /// <summary>
        /// Both waits finish at once in this stub, while the game lets the given time pass.
        /// </summary>
        public static Task Wait(float seconds) => Task.CompletedTask;
        public static Task CustomScaledWait(float fastSeconds, float normalSeconds) => Task.CompletedTask;
    }
}
