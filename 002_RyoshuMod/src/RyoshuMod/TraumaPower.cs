/*
 * A debuff whose stacks count up, with no behavior of its own.
 */
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

public sealed class TraumaPower : PowerModel
{
    public override PowerType Type => PowerType.Debuff;

    public override PowerStackType StackType => PowerStackType.Counter;
}
