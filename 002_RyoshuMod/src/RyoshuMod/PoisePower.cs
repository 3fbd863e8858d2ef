/*
 * Gives the owner a counter buff that, from 20 stacks upward, multiplies the owner's own powered
 * Move damage and then halves its stacks once that attack ends. BeforeAttack checks the attack and
 * stores the command and the multiplier in the per-instance Data. It then notifies every
 * IOnPoisePowerTriggered power on the owner. While the attack runs, ModifyDamageMultiplicative
 * returns the stored multiplier. AfterAttack acts only for that same command: it halves the
 * stacks, plays sound, a full-screen effect and a screen shake, and then resets Data.
 */
using Godot;
using System;
using System.Linq;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Commands.Builders;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes;
using MegaCrit.Sts2.Core.Nodes.Rooms;
using MegaCrit.Sts2.Core.Nodes.Vfx;
using MegaCrit.Sts2.Core.Nodes.Vfx.Utilities;
using MegaCrit.Sts2.Core.ValueProps;

namespace RyoshuMod;

public sealed class PoisePower : PowerModel
{
    /// <summary>
    /// Per-instance state created by InitInternalData that carries one attack from BeforeAttack
    /// through ModifyDamageMultiplicative to AfterAttack.
    /// </summary>
    private class Data
    {
        /// <summary>
        /// AfterAttack compares the incoming command with this one, so only the attack that set the
        /// trigger consumes it.
        /// </summary>
        public AttackCommand? command;
        public bool triggered;
        public decimal multiplier;
    }

    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Counter;

    protected override object InitInternalData() => new Data();

    protected override System.Collections.Generic.IEnumerable<IHoverTip> ExtraHoverTips =>
        [HoverTipFactory.FromPower<PoisePower>()];

    /// <summary>
    /// Example: 25 stacks gives 2 + 5 × 0.02 = 2.10, and a DeepBreathPower of 3 on the owner raises
    /// that to 2.16.
    /// </summary>
    private decimal CalculateMultiplier(AttackCommand? command = null)
    {
        // command 可为 null（ModifyDamageMultiplicative 场景）。
        int stacks = Amount;
        // Below 20 stacks the result is a flat 1, so the DeepBreath and PungentSmell bonuses below
        // only count once the threshold is met.
        if (stacks < 20) return 1m;

        // 20 层起跳：×2.00，每超过 20 层再 +0.02，无上限
        decimal mult = 2m;
        if (stacks > 20)
            mult += (stacks - 20) * 0.02m;

        // Each DeepBreathPower or PungentSmellPower on the owner adds 0.02 per stack of its own,
        // with no upper bound.
        foreach (var power in Owner.Powers)
        {
            if (power is DeepBreathPower deepBreath)
            {
                mult += deepBreath.Amount * 0.02m;
            }
            if (power is PungentSmellPower pungentSmell)
            {
                mult += pungentSmell.Amount * 0.02m;
            }
        }

        return mult;
    }

    public override async System.Threading.Tasks.Task BeforeAttack(AttackCommand command)
    {
        // 只对 Ryoshu 自己发起的攻击生效
        if (command.Attacker != Owner) return;

        // 非 Move 伤害或 Unpowered 伤害跳过
        if (!command.DamageProps.HasFlag(ValueProp.Move) ||
            command.DamageProps.HasFlag(ValueProp.Move) && command.DamageProps.HasFlag(ValueProp.Unpowered)) return;

        var data = GetInternalData<Data>();
        int stacks = Amount;
        // This threshold check keeps Data untouched below 20 stacks, so such attacks fall back to
        // CalculateMultiplier, which returns 1.
        if (stacks < 20) return;

        data.triggered = true;
        data.command = command;
        // The multiplier is fixed before listeners run, so this attack's damage uses the stack
        // count at this moment.
        data.multiplier = CalculateMultiplier(command);

        await NotifyPoisePowerTriggered(command);
    }

    private async System.Threading.Tasks.Task NotifyPoisePowerTriggered(AttackCommand command)
    {
        // 只通知 Owner 自己身上的监听器（天罚星刃等）
        foreach (var power in Owner.Powers.ToList())
        {
            if (power is IOnPoisePowerTriggered listener)
            {
                await listener.OnPoisePowerTriggered(command, this);
            }
        }
    }

    public override decimal ModifyDamageMultiplicative(
        Creature? target, decimal amount, ValueProp props, Creature? dealer, CardModel? cardSource)
    {
        // 只影响 Ryoshu 自己发出的伤害
        if (dealer != Owner) return 1m;

        // 非 Move 伤害或 Unpowered 伤害跳过
        if (!props.HasFlag(ValueProp.Move) ||
            props.HasFlag(ValueProp.Move) && props.HasFlag(ValueProp.Unpowered)) return 1m;

        var data = GetInternalData<Data>();
        // While the triggered attack is in progress, the value cached in BeforeAttack is returned.
        if (data.triggered) return data.multiplier;

        // 兜底：未经 BeforeAttack 设置 triggered 时，重算一次倍率
        return CalculateMultiplier();
    }

    public override async System.Threading.Tasks.Task AfterAttack(AttackCommand command)
    {
        var data = GetInternalData<Data>();
        // Attacks other than the stored one return here and leave the pending trigger in place.
        if (data.command != command) return;

        if (data.triggered)
        {
            int stacks = Amount;

            // 触发后层数减半（向下取整）
            int newStacks = stacks / 2;
            await PowerCmd.ModifyAmount(this, newStacks - stacks, Owner, null);

            RyoshuAudioHelper.PlayOneShot("res://audio/ryoshu/crit.ogg", 1.2f);

            VfxCmd.PlayFullScreenInCombat("vfx/vfx_adrenaline");
            NGame.Instance?.ScreenShake(ShakeStrength.Strong, ShakeDuration.Short, 90f);
        }

        // After the reset, later damage takes the recalculation path in ModifyDamageMultiplicative
        // until the next trigger.
        data.command = null;
        data.triggered = false;
        data.multiplier = 1m;
    }

    public override async Task AfterCardPlayed(PlayerChoiceContext context, CardPlay cardPlay)
    {
        if (cardPlay.Card.Owner != Owner.Player)
        {
            return;
        }

        // After each card its owner's player plays at 20 or more stacks, it waits 0.2 s and then
        // switches to the looping "Idle2" animation.
        if (Amount >= 20)
        {
            await Cmd.Wait(0.2f);
            await CreatureCmd.TriggerAnim(Owner, "Idle2", 0.2f);
        }

    }

    public override async Task AfterPowerAmountChanged(PowerModel power, decimal amount, Creature? applier, CardModel? cardSource)
    {
        // Plays the burst only when Poise gains stacks that the owner applied to itself.
        if (power is PoisePower && amount > 0m && applier == Owner)
        {
            var child = NGaseousImpactVfx.Create(Owner, new Color("ffffff"));
            NCombatRoom.Instance!.CombatVfxContainer.AddChildSafely(child);
        }
    }
}
