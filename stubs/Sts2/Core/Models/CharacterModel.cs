// Stand-in for the game's API: characters, two of the game's own, and the creature animation (skeleton sprite, states, animator).
using System.Runtime.CompilerServices;
using Godot;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Animation;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Entities.Characters;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Entities.Cards;

namespace MegaCrit.Sts2.Core.Entities.Characters
{
    public enum CharacterGender { Masculine, Feminine, Neutral }
}

namespace MegaCrit.Sts2.Core.Bindings.MegaSpine
{
    /// <summary>A skeleton sprite bound to a node; it knows the animations its skeleton holds.</summary>
    public class MegaSprite(GodotObject boundObject, IEnumerable<string>? animations = null)
    {
        public GodotObject BoundObject { get; } = boundObject;
        private readonly HashSet<string> _animations = new(animations ?? []);
        private MegaAnimationState? _state;
        public bool HasAnimation(string name) => _animations.Contains(name);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MegaAnimationState GetAnimationState() => _state ??= new MegaAnimationState(BoundObject);
    }

    /// <summary>Records the animations set on the sprite (nothing is drawn).</summary>
    public class MegaAnimationState(GodotObject boundObject)
    {
        public GodotObject BoundObject { get; } = boundObject;
        public List<string> Played { get; } = new();
        public string? Current => Played.LastOrDefault();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetAnimation(string animationName, bool loop = false) => Played.Add(animationName);
    }
}

namespace MegaCrit.Sts2.Core.Animation
{
    public class AnimState(string name, bool isLooping = false)
    {
        public string Name { get; } = name;
        public bool IsLooping { get; } = isLooping;
        public AnimState? NextState { get; set; }
    }

    /// <summary>Maps triggers to states and sets their animations on the sprite; a one-shot state goes on to its next.</summary>
    public class CreatureAnimator
    {
        private readonly Dictionary<string, AnimState> _any = new();
        public MegaSprite Sprite { get; }
        public AnimState State { get; private set; }

        public CreatureAnimator(AnimState initial, MegaSprite controller)
        {
            Sprite = controller;
            State = initial;
            Play(initial);
        }

        public void AddAnyState(string trigger, AnimState state) => _any[trigger] = state;

        public void SetTrigger(string trigger)
        {
            if (!_any.TryGetValue(trigger, out var state)) return;
            Play(state);
            if (!state.IsLooping && state.NextState != null) Play(state.NextState);
        }

        private void Play(AnimState state)
        {
            State = state;
            Sprite.GetAnimationState().SetAnimation(state.Name, state.IsLooping);
        }
    }
}

namespace MegaCrit.Sts2.Core.Models
{
    public abstract class CharacterModel : AbstractModel
    {
        public abstract CharacterGender Gender { get; }
        protected virtual CharacterModel? UnlocksAfterRunAs => null;
        public abstract Color NameColor { get; }
        public abstract int StartingHp { get; }
        public abstract int StartingGold { get; }
        public abstract CardPoolModel CardPool { get; }
        public abstract PotionPoolModel PotionPool { get; }
        public abstract RelicPoolModel RelicPool { get; }
        public abstract IEnumerable<CardModel> StartingDeck { get; }
        public abstract IReadOnlyList<RelicModel> StartingRelics { get; }
        public virtual int MaxEnergy => 3;
        public virtual float AttackAnimDelay => 0.2f;
        public virtual float CastAnimDelay => 0.2f;
        public virtual Color EnergyLabelOutlineColor => new(0, 0, 0);
        public virtual Color DialogueColor => new(1, 1, 1);
        public virtual Color MapDrawingColor => new(1, 1, 1);
        public virtual Color RemoteTargetingLineColor => new(1, 1, 1);
        public virtual Color RemoteTargetingLineOutline => new(0, 0, 0);
        private string Lower => Id.Entry.ToLowerInvariant();
        protected virtual string CharacterSelectIconPath => $"res://images/packed/character_select/char_select_{Lower}.png";
        protected virtual string CharacterSelectLockedIconPath => $"res://images/packed/character_select/char_select_{Lower}_locked.png";
        protected virtual string MapMarkerPath => $"res://images/packed/map/icons/map_marker_{Lower}.png";
        public virtual string CharacterSelectSfx => $"event:/sfx/characters/{Lower}/{Lower}_select";
        public virtual string CharacterTransitionSfx => $"event:/sfx/characters/{Lower}/{Lower}_transition";
        public virtual List<string> GetArchitectAttackVfx() => ["vfx/vfx_attack_slash"];

        public virtual string AttackSfx { [MethodImpl(MethodImplOptions.NoInlining)] get => $"event:/sfx/characters/{Lower}/{Lower}_attack"; }
        public virtual string CastSfx { [MethodImpl(MethodImplOptions.NoInlining)] get => $"event:/sfx/characters/{Lower}/{Lower}_cast"; }
        public virtual string DeathSfx { [MethodImpl(MethodImplOptions.NoInlining)] get => $"event:/sfx/characters/{Lower}/{Lower}_die"; }

        public virtual Texture2D CharacterSelectIcon { [MethodImpl(MethodImplOptions.NoInlining)] get => (Texture2D)ResourceLoader.Load(CharacterSelectIconPath)!; }
        public virtual Texture2D CharacterSelectLockedIcon { [MethodImpl(MethodImplOptions.NoInlining)] get => (Texture2D)ResourceLoader.Load(CharacterSelectLockedIconPath)!; }
        public virtual Texture2D? IconTexture { [MethodImpl(MethodImplOptions.NoInlining)] get => ResourceLoader.Load($"res://images/ui/top_panel/character_icon_{Lower}.png") as Texture2D; }
        public virtual Texture2D? IconOutlineTexture { [MethodImpl(MethodImplOptions.NoInlining)] get => ResourceLoader.Load($"res://images/ui/top_panel/character_icon_{Lower}_outline.png") as Texture2D; }

        /// <summary>The top panel's icon: the icon texture in a rect.</summary>
        public virtual Control Icon
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => new TextureRect { Name = "CharacterIcon", Texture = IconTexture };
        }

        public virtual CreatureAnimator GenerateAnimator(MegaSprite controller)
        {
            var idle = new AnimState("idle_loop", true);
            var animator = new CreatureAnimator(idle, controller);
            animator.AddAnyState("Idle", idle);
            animator.AddAnyState("Attack", new AnimState("attack") { NextState = idle });
            animator.AddAnyState("Cast", new AnimState("cast") { NextState = idle });
            animator.AddAnyState("Hit", new AnimState("hurt") { NextState = idle });
            animator.AddAnyState("Dead", new AnimState("die"));
            return animator;
        }
    }
}

namespace MegaCrit.Sts2.Core.Models.Characters
{
    /// <summary>The game's own characters, plainly: their cards and relics are absent here.</summary>
    public abstract class BasicCharacter : CharacterModel
    {
        public override CharacterGender Gender => CharacterGender.Neutral;
        public override Color NameColor => new(1, 1, 1);
        public override int StartingHp => 50;
        public override int StartingGold => 99;
        public override CardPoolModel CardPool => ModelDb.CardPool<BasicCardPool>();
        public override PotionPoolModel PotionPool => ModelDb.PotionPool<BasicPotionPool>();
        public override RelicPoolModel RelicPool => ModelDb.RelicPool<Models.RelicPools.EventRelicPool>();
        public override IEnumerable<CardModel> StartingDeck => [];
        public override IReadOnlyList<RelicModel> StartingRelics => [];
    }

    public sealed class Ironclad : BasicCharacter { }

    public sealed class Defect : BasicCharacter { }

    public sealed class BasicCardPool : CardPoolModel
    {
        public override string Title => "basic";
        public override string EnergyColorName => "colorless";
        public override string CardFrameMaterialPath => "card_frame_colorless";
        public override Color DeckEntryCardColor => new(1, 1, 1);
        public override bool IsColorless => true;
        protected override CardModel[] GenerateAllCards() => [];
    }

    public sealed class BasicPotionPool : PotionPoolModel
    {
        public override string EnergyColorName => "colorless";
        public override Color LabOutlineColor => new(1, 1, 1);
        protected override IEnumerable<PotionModel> GenerateAllPotions() => [];
    }
}
