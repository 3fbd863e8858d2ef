/*
 * Hidden, single-stack buff that grants its owning player one extra turn. ShouldTakeExtraTurn
 * answers true only for that player, and the power removes itself once that extra turn is over, so
 * each application yields one extra turn.
 */
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

/// <summary>
/// 额外回合Power - 获得后本回合结束时额外执行一回合
/// </summary>
public sealed class RyoshuExtraTurnPower : PowerModel
{
    protected override bool IsVisibleInternal => false;

    public override PowerType Type => PowerType.Buff;

    public override PowerStackType StackType => PowerStackType.Single;

    public override bool ShouldTakeExtraTurn(Player player)
    {
        return player == this.Owner.Player;
    }

    public override async Task AfterTakingExtraTurn(Player player)
    {
        if (player == this.Owner.Player)
        {
            await PowerCmd.Remove(this);
        }
    }
}
