/*
 * A hidden buff with single stacking that holds one integer total, read and written through
 * TotalPoisePowerGainedThisCombat, whose setter calls AssertMutable before storing.
 */
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

public sealed class RyoshuStatePower : PowerModel
{
    private int _totalPoisePowerGainedThisCombat;

    protected override bool IsVisibleInternal => false;

    public override PowerType Type => PowerType.Buff;

    public override PowerStackType StackType => PowerStackType.Single;

    public int TotalPoisePowerGainedThisCombat
    {
        get => _totalPoisePowerGainedThisCombat;
        set
        {
            AssertMutable();
            _totalPoisePowerGainedThisCombat = value;
        }
    }
}
