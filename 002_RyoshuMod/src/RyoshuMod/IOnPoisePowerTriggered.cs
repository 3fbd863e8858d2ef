/*
 * Declares one async hook that implementers receive with an attack command and the power passed as
 * poisePower.
 */
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands.Builders;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

public interface IOnPoisePowerTriggered
{
    Task OnPoisePowerTriggered(AttackCommand command, PowerModel poisePower);
}
