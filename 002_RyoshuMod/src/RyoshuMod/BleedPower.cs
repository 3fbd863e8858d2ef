/*
 * Bleed is a counter debuff that hurts its owner after the owner deals move damage. On each such
 * hit it deals several ticks of unblockable, unpowered self-damage, each equal to the stack count
 * at that moment. Each tick removes one stack unless the owner has PreventHemostasisPower.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.ValueProps;

namespace RyoshuMod;

public sealed class BleedPower : PowerModel
{
    public override PowerType Type => PowerType.Debuff;

    public override PowerStackType StackType => PowerStackType.Counter;

    /// <summary>
    /// Number of ticks: 1 plus the Hemorrhage on living opponents, capped by the stack count. With
    /// 5 Bleed and opponents holding 1 and 2 Hemorrhage, this gives min(5, 4) = 4.
    /// </summary>
    private int TriggerCount => Math.Min(Amount, 1 + Owner.CombatState.GetOpponentsOf(Owner)
        .Where(c => c.IsAlive)
        .Sum(c => c.GetPowerAmount<HemorrhagePower>()));

    public override async Task AfterDamageGiven(
        PlayerChoiceContext choiceContext,
        Creature? dealer,
        DamageResult result,
        ValueProp props,
        Creature? target,
        CardModel? cardSource)
    {
        // Only move damage counts; unpowered damage, such as Bleed's own ticks, does not trigger
        // it again.
        if (dealer == Owner && props.HasFlag(ValueProp.Move) && !props.HasFlag(ValueProp.Unpowered))
        {
            var bleed = Amount;
            if (bleed <= 0)
                return;
            var triggerCount = TriggerCount;
            for (var i = 0; i < triggerCount; i++)
            {
                // The stack count is read again on each tick because the previous tick removed one
                // stack.
                var currentBleed = Amount;
                if (currentBleed <= 0)
                {
                    break;
                }

                if (Owner.HasPower<TraumaPower>())
                {
                    // Trauma multiplies the tick by 1.5, rounded up: 5 Bleed deals 8.
                    currentBleed = (int)Math.Ceiling(currentBleed * 1.5);
                }

                await CreatureCmd.Damage(new ThrowingPlayerChoiceContext(), Owner, currentBleed, ValueProp.Unblockable | ValueProp.Unpowered | ValueProp.SkipHurtAnim, Owner);
                if (!Owner.HasPower<PreventHemostasisPower>())
                {
                    await PowerCmd.ModifyAmount(this, -1m, null, null);
                }
            }
        }
    }
}
