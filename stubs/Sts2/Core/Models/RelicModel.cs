// Stand-in for the game's API: relics, and the game's relics and card that add-ons patch or name.
using System.Runtime.CompilerServices;
using Godot;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;

namespace MegaCrit.Sts2.Core.Entities.Relics
{
    public enum RelicRarity { Starter, Common, Uncommon, Rare, Shop, Event, Ancient }
    public enum RelicStatus { Normal, Active, Disabled }
}

namespace MegaCrit.Sts2.Core.Saves.Runs
{
    /// <summary>Marks a model property that a run save keeps.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SavedPropertyAttribute : Attribute { }
}

namespace MegaCrit.Sts2.Core.Models
{
    public abstract class RelicModel : AbstractModel
    {
        public abstract RelicRarity Rarity { get; }
        public Player Owner { get; internal set; } = null!;
        public virtual bool ShowCounter => false;
        public virtual int DisplayAmount => 0;
        public RelicStatus Status { get; set; }
        public virtual string FlashSfx => "event:/sfx/ui/relic_activate_general";
        public event Action? DisplayAmountChanged;

        public void Flash() => Commands.SfxCmd.Play(FlashSfx);

        protected void InvokeDisplayAmountChanged() => DisplayAmountChanged?.Invoke();

        public virtual string PackedIconPath => $"res://images/relics/{Id.Entry.ToLowerInvariant()}.png";
        protected virtual string PackedIconOutlinePath => $"res://images/relics/outline/{Id.Entry.ToLowerInvariant()}.png";
        protected virtual string BigIconPath => $"res://images/relics/big/{Id.Entry.ToLowerInvariant()}.png";

        public virtual Texture2D? Icon
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => ResourceLoader.Load(PackedIconPath) as Texture2D;
        }

        public virtual Texture2D? IconOutline
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => ResourceLoader.Load(PackedIconOutlinePath) as Texture2D;
        }

        /// <summary>Called once when a player obtains the relic.</summary>
        public virtual void SetupForPlayer(Player player) { }

        public RelicModel ToMutable() => (RelicModel)ToMutableModel();
    }
}

namespace MegaCrit.Sts2.Core.Models.Cards
{
    /// <summary>The card that DustyTome's patch names; its effect is not called here.</summary>
    public sealed class Apotheosis() : CardModel(2, CardType.Skill, CardRarity.Rare, TargetType.Self)
    {
        protected override Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay) => Task.CompletedTask;
    }
}

namespace MegaCrit.Sts2.Core.Models.Relics
{
    /// <summary>Holds an ancient card, picked for its player from the rare cards of the player's pool.</summary>
    public sealed class DustyTome : RelicModel
    {
        public override RelicRarity Rarity => RelicRarity.Ancient;
        public ModelId? AncientCard { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetupForPlayer(Player player)
        {
            var rares = player.Character.CardPool.AllCards.Where(c => c.Rarity == CardRarity.Rare).ToList();
            AncientCard = player.RunState.Rng.Niche.NextItem(rares)?.Id;
        }
    }

    /// <summary>Replaces the player's starter relic by its upgraded form.</summary>
    public sealed class TouchOfOrobas : RelicModel
    {
        public override RelicRarity Rarity => RelicRarity.Ancient;

        public override void SetupForPlayer(Player player)
        {
            var starter = player.Relics.FirstOrDefault(r => r.Rarity == RelicRarity.Starter);
            if (starter == null) return;
            var upgraded = GetUpgradedStarterRelic(starter);
            upgraded.Owner = player;
            player.RelicList[player.RelicList.IndexOf(starter)] = upgraded;
        }

        /// <summary>The game's own starters have no upgraded form here: the starter itself is kept.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private RelicModel GetUpgradedStarterRelic(RelicModel starterRelic) => starterRelic;
    }
}
