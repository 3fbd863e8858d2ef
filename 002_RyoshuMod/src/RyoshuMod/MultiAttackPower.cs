/*
 * A debuff that adds its amount to the hit count of its owner's direct attacks and removes itself
 * when its owner's side ends a turn.
 */
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Commands.Builders;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace RyoshuMod;

public sealed class MultiAttackPower : PowerModel
{
    public override PowerType Type => PowerType.Debuff;
    public override PowerStackType StackType => PowerStackType.Multi;

    // 命中算子
    public override int ModifyAttackHitCount(AttackCommand command, int current)
    {
        Log.Info("尝试修改攻击段数");
        // 仅对 owner 的攻击
        if (command.Attacker != Owner) 
            return current;

        // 仅对可格挡的攻击伤害生效
        Log.Info("是否属于powerAttack");
        // Attacks that are not Move, or that are Move and Unblockable, keep their hit count.
        if (!command.DamageProps.HasFlag(ValueProp.Move) || (command.DamageProps.HasFlag(ValueProp.Move) && command.DamageProps.HasFlag(ValueProp.Unblockable)))
            return current;
        
        Log.Info("修改攻击段数完成");
        // With an amount of 2, a single-hit attack becomes 3 hits.
        return current + Amount;
    }

    public override async Task AfterTurnEnd(PlayerChoiceContext choiceContext, CombatSide side)
    {
        // Removal at the end of the owner's side's turn means the extra hits last for that turn
        // only.
        if (side == Owner.Side)
        {
            await PowerCmd.Remove(this);
        }
    }
}
