// Stand-in for the game's API: cards, their energy cost, piles and plays.
using System.Runtime.CompilerServices;
using Godot;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;

namespace MegaCrit.Sts2.Core.Entities.Cards
{
    public enum CardType { Attack, Skill, Power, Status, Curse }
    public enum CardRarity { Basic, Common, Uncommon, Rare, Special, Curse }
    public enum TargetType { None, Self, AnyEnemy, AllEnemies, AnyAlly, TargetedNoCreature }
    public enum CardKeyword { Exhaust, Unplayable, Retain, Ethereal }
    public enum CardTag { Strike, Defend }
    public enum PileType { Draw, Hand, Discard, Exhaust, Deck }
    public enum CardPilePosition { Top, Bottom, Random }
    public enum AutoPlayType { Default }
    public enum CardMultiplayerConstraint { None }

    public class CardPile
    {
        internal readonly List<CardModel> List = new();
        public IReadOnlyList<CardModel> Cards => List;
    }

    public static class PileTypeExtensions
    {
        /// <summary>The player's pile of that type; the combat piles exist only during a combat.</summary>
        public static CardPile GetPile(this PileType type, Player player) =>
            type == PileType.Deck ? player.Deck
            : player.Creature.CombatState?.Piles(player)[type] ?? throw new InvalidOperationException("Not in combat.");
    }

    public sealed class CardPlay(CardModel card, Creature? target)
    {
        public CardModel Card { get; } = card;
        public Creature? Target { get; } = target;
    }

    public class CardEnergyCost(int canonical)
    {
        public int Canonical { get; private set; } = canonical;
        public int? ThisTurn { get; private set; }
        public int Current => ThisTurn ?? Canonical;
        public void UpgradeBy(int amount) => Canonical = Math.Max(0, Canonical + amount);
        public void SetThisTurnOrUntilPlayed(int cost, bool reduceOnly) => ThisTurn = reduceOnly ? Math.Min(cost, Current) : cost;
        internal void ResetThisTurn() => ThisTurn = null;
    }
}

namespace MegaCrit.Sts2.Core.Models
{
    public abstract class CardModel : AbstractModel
    {
        protected CardModel(int canonicalEnergyCost, CardType type, CardRarity rarity, TargetType targetType, bool shouldShowInCardLibrary = true)
        {
            EnergyCost = new CardEnergyCost(canonicalEnergyCost);
            Type = type;
            Rarity = rarity;
            TargetType = targetType;
            ShouldShowInCardLibrary = shouldShowInCardLibrary;
        }

        public CardType Type { get; }
        public CardRarity Rarity { get; }
        public TargetType TargetType { get; }
        public bool ShouldShowInCardLibrary { get; }
        public CardEnergyCost EnergyCost { get; private set; }
        public Player? Owner { get; internal set; }
        public CombatState? CombatState => Owner?.Creature.CombatState;
        public int UpgradeLevel { get; private set; }
        public bool IsUpgraded => UpgradeLevel > 0;
        public virtual bool IsUpgradable => !IsUpgraded;
        public int BaseReplayCount { get; set; }
        public virtual bool GainsBlock => false;

        protected virtual HashSet<CardTag> CanonicalTags => [];
        public virtual IEnumerable<CardKeyword> CanonicalKeywords => [];
        private HashSet<CardKeyword>? _keywords;
        public IReadOnlySet<CardKeyword> Keywords => _keywords ??= new(CanonicalKeywords);
        public void AddKeyword(CardKeyword keyword) => ((HashSet<CardKeyword>)Keywords).Add(keyword);
        public void RemoveKeyword(CardKeyword keyword) => ((HashSet<CardKeyword>)Keywords).Remove(keyword);

        protected virtual bool ShouldGlowGoldInternal => false;
        protected IHoverTip EnergyHoverTip => new ModelHoverTip(new("static_hover_tips", "ENERGY.title"), () => new("static_hover_tips", "ENERGY.description"));

        /// <summary>The pool that lists this card: a character's card pool first, then any other.</summary>
        public virtual CardPoolModel Pool => ModelDb.AllCharacters.Select(ch => ch.CardPool).Concat(ModelDb.AllCardPools).FirstOrDefault(p => p.AllCards.Any(c => c.GetType() == GetType()))
            ?? throw new InvalidOperationException($"{Id} is in no pool.");

        public virtual string PortraitPath => $"res://images/packed/card_portraits/{Pool.Title}/{Id.Entry.ToLowerInvariant()}.png";
        public virtual string BetaPortraitPath => $"res://images/packed/card_portraits/{Pool.Title}/beta/{Id.Entry.ToLowerInvariant()}.png";
        public virtual IEnumerable<string> AllPortraitPaths => [PortraitPath, BetaPortraitPath];

        public virtual bool HasPortrait
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => ResourceLoader.Exists(PortraitPath);
        }

        public virtual bool HasBetaPortrait
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => ResourceLoader.Exists(BetaPortraitPath);
        }

        public virtual Texture2D Portrait
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => (Texture2D)AssetCache.Instance.LoadAsset(HasPortrait || !HasBetaPortrait ? PortraitPath : BetaPortraitPath)!;
        }

        protected abstract Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay);
        protected virtual void OnUpgrade() { }

        internal Task Play(PlayerChoiceContext choiceContext, CardPlay cardPlay) => OnPlay(choiceContext, cardPlay);

        internal void Upgrade()
        {
            if (!IsUpgradable) return;
            UpgradeLevel++;
            OnUpgrade();
        }

        public CardModel ToMutable() => (CardModel)ToMutableModel();

        protected override void AfterCloned()
        {
            EnergyCost = new CardEnergyCost(EnergyCost.Canonical);
            _keywords = _keywords == null ? null : new(_keywords);
        }
    }
}
