/*
 * Defines the playable character: stats, card, potion and relic pools, a 12-card starting deck,
 * the starting relic, colours, asset paths and attack effects. GenerateAnimator builds the
 * animation states from the spine controller and returns every one-shot state to the idle loop. It
 * then registers the trigger names that CreatureCmd.TriggerAnim calls use. Among these are
 * "Idle2", which PoisePower triggers, and the "Attack…" and "Cast…" names, which RyoshuAnimPatch
 * also uses to pick sounds.
 */
using Godot;
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Animation;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Entities.Characters;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Relics;
using MegaCrit.Sts2.Core.Nodes.Vfx;

namespace RyoshuMod;

public sealed class Ryoshu : CharacterModel
{
    public override CharacterGender Gender => CharacterGender.Feminine;

    protected override CharacterModel? UnlocksAfterRunAs => ModelDb.Character<MegaCrit.Sts2.Core.Models.Characters.Defect>();

    public override Color NameColor => new Color("9E68FF");
    public override int StartingHp => 75;
    public override int StartingGold => 99;

    public override CardPoolModel CardPool => ModelDb.CardPool<RyoshuCardPool>();
    /// <summary>
    /// EgoPool is a plain property, not an override, so the base character logic does not see it
    /// the way it sees CardPool.
    /// </summary>
    public CardPoolModel EgoPool => ModelDb.CardPool<EgoCardPool>();

    public override PotionPoolModel PotionPool => ModelDb.PotionPool<RyoshuPotionPool>();
    public override RelicPoolModel RelicPool => ModelDb.RelicPool<RyoshuRelicPool>();

    /// <summary>
    /// Five RyoshuStrike, five RyoshuDefend, and one each of SacrificeMemory and ReclaimMemory.
    /// </summary>
    public override IEnumerable<CardModel> StartingDeck =>
    [
        ModelDb.Card<RyoshuStrike>(),
        ModelDb.Card<RyoshuStrike>(),
        ModelDb.Card<RyoshuStrike>(),
        ModelDb.Card<RyoshuStrike>(),
        ModelDb.Card<RyoshuStrike>(),
        ModelDb.Card<RyoshuDefend>(),
        ModelDb.Card<RyoshuDefend>(),
        ModelDb.Card<RyoshuDefend>(),
        ModelDb.Card<RyoshuDefend>(),
        ModelDb.Card<RyoshuDefend>(),
        ModelDb.Card<SacrificeMemory>(),
        ModelDb.Card<ReclaimMemory>(),
    ];

    public override IReadOnlyList<RelicModel> StartingRelics =>
    [
        ModelDb.Relic<TianshaStarBladeArayashiki>(),
    ];

    public override float AttackAnimDelay => 0.15f;
    public override float CastAnimDelay => 0.25f;

    /// <summary>
    /// Black with a very small alpha, so the energy label outline is nearly invisible.
    /// </summary>
    public override Color EnergyLabelOutlineColor => new("0000000D");
    public override Color DialogueColor => new Color("000000");

    public override Color MapDrawingColor => new Color("000000");

    public override Color RemoteTargetingLineColor => new Color("000000");
    public override Color RemoteTargetingLineOutline => new Color("000000FF");

    protected override string CharacterSelectIconPath =>
        "res://images/packed/character_select/char_select_ryoshu.png";

    protected override string CharacterSelectLockedIconPath =>
        "res://images/packed/character_select/char_select_ryoshu_locked.png";

    protected override string MapMarkerPath => "res://images/packed/map/icons/map_marker_ryoshu.png";

    /// <summary>
    /// An empty string gives no path for a character-select sound here; the select voice lines are
    /// in RyoshuAudioHelper.PlayRandomSelect.
    /// </summary>
    public override string CharacterSelectSfx => "";

    public override string CharacterTransitionSfx => "event:/sfx/characters/regent/regent_sovereign_blade";

    /// <summary>
    /// EnergyCounterPath is a public property, not an override, and it has no file extension.
    /// </summary>
    public string EnergyCounterPath => "res://scenes/combat/energy_counters/ryoshu_energy_counter";

    /// <summary>
    /// A new list of three effect names is returned on each call.
    /// </summary>
    public override List<string> GetArchitectAttackVfx()
    {
        return ["vfx/vfx_attack_slash", "vfx/vfx_bloody_impact", "vfx/vfx_attack_blunt"];
    }

    // ---------- 动画系统 ----------

    public override CreatureAnimator GenerateAnimator(MegaSprite controller)
    {
        // The sprite is scaled to 0.8 only when the bound object is a Node2D; otherwise its scale
        // is left as it is.
        if (controller.BoundObject is Node2D node)
        {
            node.Scale = Vector2.One * 0.8f;
        }

        // The variable "relaxed" holds the "idle_loop" animation, which is the start state and the
        // return state. The "relaxed_loop" animation is held by relaxedLoop under the "Relaxed"
        // trigger.
        var relaxed = new AnimState("idle_loop", isLooping: true);
        var idle2 = new AnimState("idle_loop2", isLooping: true);
        var cast = new AnimState("cast", isLooping: false);
        var cast1 = new AnimState("cast1", isLooping: false);
        var attack1 = new AnimState("attack1", isLooping: false);
        var attack2 = new AnimState("attack2", isLooping: false);
        var attack3 = new AnimState("attack3", isLooping: false);
        var attack4 = new AnimState("attack4", isLooping: false);
        var longAttack1 = new AnimState("long_attack1", isLooping: false);
        var longAttack2 = new AnimState("long_attack2", isLooping: false);
        var hurt = new AnimState("hurt", isLooping: false);
        var dead = new AnimState("die", isLooping: false);
        var relaxedLoop = new AnimState("relaxed_loop", isLooping: true);
        var ego = new AnimState("ego", isLooping: false);

        // Each non-looping state except "die" falls back to idle_loop. Death has no next state and
        // stays on its last frame. The looping idle2 and relaxedLoop states last until another
        // trigger fires.
        cast.NextState = relaxed;
        cast1.NextState = relaxed;
        attack1.NextState = relaxed;
        attack2.NextState = relaxed;
        attack3.NextState = relaxed;
        attack4.NextState = relaxed;
        longAttack1.NextState = relaxed;
        longAttack2.NextState = relaxed;
        hurt.NextState = relaxed;
        ego.NextState = relaxed;

        var animator = new CreatureAnimator(relaxed, controller);


        // Each trigger name maps to a state that can be entered from any other state. These
        // strings must match the names passed to TriggerAnim exactly.
        animator.AddAnyState("Idle", relaxed);
        animator.AddAnyState("Idle2", idle2);
        animator.AddAnyState("Hit", hurt);
        // The plain "Attack" trigger plays attack1; the numbered triggers play the other attack
        // animations.
        animator.AddAnyState("Attack", attack1);
        animator.AddAnyState("Attack2", attack2);
        animator.AddAnyState("Attack3", attack3);
        animator.AddAnyState("Attack4", attack4);
        animator.AddAnyState("LongAttack1", longAttack1);
        animator.AddAnyState("LongAttack2", longAttack2);
        animator.AddAnyState("Cast", cast);
        animator.AddAnyState("Cast1", cast1);
        animator.AddAnyState("Dead", dead);
        animator.AddAnyState("Relaxed", relaxedLoop);
        animator.AddAnyState("Ego", ego);

        return animator;
    }
}
