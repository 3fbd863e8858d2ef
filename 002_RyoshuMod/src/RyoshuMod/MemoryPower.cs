/*
 * A buff power with multi stacking and no hooks, so it carries only an amount.
 */
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

public sealed class MemoryPower : PowerModel
{
    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Multi;
}
