/*
 * A buff whose stack amount adds up across applications, with a DeepBreathPower var of 25. No
 * combat hooks are declared here.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

public sealed class DeepBreathPower : PowerModel
{
    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Counter;

    protected override IEnumerable<DynamicVar> CanonicalVars => new[]
    {
        new PowerVar<DeepBreathPower>(25m)
    };
}
