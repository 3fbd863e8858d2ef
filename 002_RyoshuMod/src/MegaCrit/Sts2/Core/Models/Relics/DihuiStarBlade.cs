/*
 * Defines a rare relic that grants its owner 2 Poise whenever the owner's creature raises the
 * amount of a Muga power.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class DihuiStarBlade() : RyoshuRelic("dihuistarblade")
{
    public override RelicRarity Rarity => RelicRarity.Rare;

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new PowerVar<PoisePower>(2)
    ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromPower<MugaPower>(),
        HoverTipFactory.FromPower<PoisePower>()
    ];

    public override async Task AfterPowerAmountChanged(PowerModel power, decimal amount, Creature? applier, CardModel? cardSource)
    {
        // Skips decreases, zero changes, changes applied by anyone else and every other power. The
        // power's holder is not checked, so Muga that the owner puts on an enemy also counts. The
        // Poise gained here is not Muga, so it does not set the relic off again.
        if (amount <= 0m || applier != Owner.Creature || !(power is MugaPower))
        {
            return;
        }

        Flash();
        await RyoshuCombatHelper.GainPoisePower(Owner, DynamicVars["PoisePower"].IntValue, null);
    }
}
