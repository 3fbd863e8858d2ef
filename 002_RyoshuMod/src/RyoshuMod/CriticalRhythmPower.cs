/*
 * A counter buff that draws cards whenever a Poise trigger happens. The number drawn equals the
 * stack amount, and it only responds to attacks made by its owner.
 */
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Commands.Builders;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

public sealed class CriticalRhythmPower : PowerModel, IOnPoisePowerTriggered
{
    public override PowerType Type => PowerType.Buff;

    public override PowerStackType StackType => PowerStackType.Counter;

    public async Task OnPoisePowerTriggered(AttackCommand command, PowerModel poisePower)
    {
        // Poise triggers from other attackers are ignored.
        if (command.Attacker != Owner)
        {
            return;
        }

        await CardPileCmd.Draw(new BlockingPlayerChoiceContext(), Amount, Owner.Player);
    }
}
