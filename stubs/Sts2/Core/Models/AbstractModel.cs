// Stand-in for the game's API: the model base with its hooks, model ids, the model database and pools.
using System.Reflection;
using Godot;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands.Builders;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Rooms;
using MegaCrit.Sts2.Core.Unlocks;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Models
{
    public record ModelId(string Category, string Entry)
    {
        public override string ToString() => $"{Category}.{Entry}";
    }

    /// <summary>A model: canonical in ModelDb, or a mutable copy of it. Every hook the game calls is a virtual here.</summary>
    public abstract class AbstractModel
    {
        public ModelId Id => ModelDb.GetId(GetType());
        public bool IsMutable { get; private set; }
        private DynamicVarSet? _vars;

        protected virtual IEnumerable<DynamicVar> CanonicalVars => [];
        protected virtual IEnumerable<IHoverTip> ExtraHoverTips => [];
        public DynamicVarSet DynamicVars => _vars ??= new DynamicVarSet(CanonicalVars);

        protected void AssertMutable()
        {
            if (!IsMutable) throw new InvalidOperationException($"{Id} is canonical and can't change.");
        }

        public AbstractModel ToMutableModel()
        {
            var copy = (AbstractModel)MemberwiseClone();
            copy.IsMutable = true;
            copy._vars = _vars?.Clone();
            copy.AfterCloned();
            return copy;
        }

        protected virtual void AfterCloned() { }

        public virtual decimal ModifyDamageAdditive(Creature? target, decimal amount, ValueProp props, Creature? dealer, CardModel? cardSource) => 0m;
        public virtual decimal ModifyDamageMultiplicative(Creature? target, decimal amount, ValueProp props, Creature? dealer, CardModel? cardSource) => 1m;
        public virtual int ModifyAttackHitCount(AttackCommand command, int current) => current;
        public virtual decimal ModifyPowerAmountGiven(PowerModel power, Creature giver, decimal amount, Creature? target, CardModel? cardSource) => amount;
        public virtual Task AfterModifyingPowerAmountGiven(PowerModel power) => Task.CompletedTask;
        public virtual Task BeforeAttack(AttackCommand command) => Task.CompletedTask;
        public virtual Task AfterAttack(AttackCommand command) => Task.CompletedTask;
        public virtual Task AfterDamageGiven(PlayerChoiceContext choiceContext, Creature? dealer, DamageResult result, ValueProp props, Creature? target, CardModel? cardSource) => Task.CompletedTask;
        public virtual Task AfterPowerAmountChanged(PowerModel power, decimal amount, Creature? applier, CardModel? cardSource) => Task.CompletedTask;
        public virtual Task BeforeSideTurnStart(PlayerChoiceContext choiceContext, CombatSide side, CombatState combatState) => Task.CompletedTask;
        public virtual Task AfterSideTurnStart(CombatSide side, CombatState combatState) => Task.CompletedTask;
        public virtual Task AfterPlayerTurnStart(PlayerChoiceContext choiceContext, Player player) => Task.CompletedTask;
        public virtual Task AfterTurnEnd(PlayerChoiceContext choiceContext, CombatSide side) => Task.CompletedTask;
        public virtual bool ShouldTakeExtraTurn(Player player) => false;
        public virtual Task AfterTakingExtraTurn(Player player) => Task.CompletedTask;
        public virtual Task AfterCardPlayed(PlayerChoiceContext context, CardPlay cardPlay) => Task.CompletedTask;
        public virtual Task AfterRoomEntered(AbstractRoom room) => Task.CompletedTask;
        public virtual Task AfterCombatVictory(CombatRoom room) => Task.CompletedTask;
        public virtual Task AfterCombatEnd(CombatRoom room) => Task.CompletedTask;
    }

    /// <summary>One canonical instance per model type, made on first use; ids are the type names.</summary>
    public static class ModelDb
    {
        private static readonly Dictionary<Type, AbstractModel> Canonical = new();

        public static ModelId GetId(Type type) => new(Category(type), type.Name);

        private static string Category(Type t) =>
            typeof(CardModel).IsAssignableFrom(t) ? "card" : typeof(PowerModel).IsAssignableFrom(t) ? "power"
            : typeof(RelicModel).IsAssignableFrom(t) ? "relic" : typeof(CharacterModel).IsAssignableFrom(t) ? "character" : "model";

        public static AbstractModel Get(Type type)
        {
            lock (Canonical)
                if (Canonical.TryGetValue(type, out var m)) return m;
            var made = (AbstractModel)Activator.CreateInstance(type, true)!;
            lock (Canonical) return Canonical.TryAdd(type, made) ? made : Canonical[type];
        }

        public static T Card<T>() where T : CardModel => (T)Get(typeof(T));
        public static T Relic<T>() where T : RelicModel => (T)Get(typeof(T));
        public static T Power<T>() where T : PowerModel => (T)Get(typeof(T));
        public static T Character<T>() where T : CharacterModel => (T)Get(typeof(T));
        public static T CardPool<T>() where T : CardPoolModel => (T)Get(typeof(T));
        public static T RelicPool<T>() where T : RelicPoolModel => (T)Get(typeof(T));
        public static T PotionPool<T>() where T : PotionPoolModel => (T)Get(typeof(T));

        private static (int Assemblies, Type[] Types) _types;

        /// <summary>Every concrete model type of the loaded assemblies, the game's and each add-on's.</summary>
        public static IEnumerable<Type> AllTypes
        {
            get
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (_types.Assemblies != assemblies.Length)
                    _types = (assemblies.Length, assemblies.Where(a => !a.IsDynamic)
                        .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.OfType<Type>(); } })
                        .Where(t => t.IsClass && !t.IsAbstract && typeof(AbstractModel).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null).ToArray());
                return _types.Types;
            }
        }

        public static T? GetByIdOrNull<T>(ModelId id) where T : AbstractModel =>
            AllTypes.FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && GetId(t) == id) is { } type ? (T)Get(type) : null;

        public static IEnumerable<CardPoolModel> AllCardPools => AllTypes.Where(t => typeof(CardPoolModel).IsAssignableFrom(t)).Select(t => (CardPoolModel)Get(t));

        /// <summary>The game's own characters; add-ons join through a patch of this getter.</summary>
        public static IEnumerable<CharacterModel> AllCharacters
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => [Character<Ironclad>(), Character<Defect>()];
        }
    }

    public abstract class CardPoolModel : AbstractModel
    {
        public abstract string Title { get; }
        public abstract string EnergyColorName { get; }
        public abstract string CardFrameMaterialPath { get; }
        public abstract Color DeckEntryCardColor { get; }
        public abstract bool IsColorless { get; }
        protected abstract CardModel[] GenerateAllCards();
        private CardModel[]? _all;
        public IReadOnlyList<CardModel> AllCards => _all ??= GenerateAllCards().Distinct().ToArray();
        public IEnumerable<CardModel> GetUnlockedCards(UnlockState unlockState, CardMultiplayerConstraint constraint) => AllCards;
    }

    public abstract class RelicPoolModel : AbstractModel
    {
        public abstract string EnergyColorName { get; }
        public abstract Color LabOutlineColor { get; }
        protected abstract IEnumerable<RelicModel> GenerateAllRelics();
        internal readonly List<RelicModel> Added = new();
        public IEnumerable<RelicModel> AllRelics => GenerateAllRelics().Concat(Added);
    }

    public abstract class PotionModel : AbstractModel { }

    public abstract class PotionPoolModel : AbstractModel
    {
        public abstract string EnergyColorName { get; }
        public abstract Color LabOutlineColor { get; }
        protected abstract IEnumerable<PotionModel> GenerateAllPotions();
    }
}

namespace MegaCrit.Sts2.Core.Models.RelicPools
{
    /// <summary>The pool of relics that events hand out; the game's own are absent here.</summary>
    public sealed class EventRelicPool : RelicPoolModel
    {
        public override string EnergyColorName => "colorless";
        public override Color LabOutlineColor => new(1, 1, 1);
        protected override IEnumerable<RelicModel> GenerateAllRelics() => [];
    }
}

namespace MegaCrit.Sts2.Core.Modding
{
    using MegaCrit.Sts2.Core.Models;

    public static class ModHelper
    {
        public static void AddModelToPool<TPool, TModel>() where TPool : RelicPoolModel where TModel : RelicModel
        {
            var pool = ModelDb.RelicPool<TPool>();
            if (!pool.Added.Contains(ModelDb.Relic<TModel>())) pool.Added.Add(ModelDb.Relic<TModel>());
        }
    }
}
