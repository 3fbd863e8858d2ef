/*
 * Declares a buff power that stacks as a counter and sets nothing beyond its type and stacking
 * mode.
 */
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

public sealed class HemorrhagePower : PowerModel
{
    public override PowerType Type => PowerType.Buff;

    public override PowerStackType StackType => PowerStackType.Counter;
}
