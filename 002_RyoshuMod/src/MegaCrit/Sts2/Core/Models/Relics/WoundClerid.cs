/*
 * Adds 1 to every Bleed amount the owner gives, whatever the source. Amounts of other powers, and
 * Bleed from other givers, pass through unchanged. The relic flashes in the after-modification
 * hook.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class WoundClerid() : RyoshuRelic("woundclerid")
{
    public override RelicRarity Rarity => RelicRarity.Common;

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromPower<BleedPower>()
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("BleedPower", 1)
    ];

    public override decimal ModifyPowerAmountGiven(PowerModel power, Creature giver, decimal amount, Creature? target, CardModel? cardSource)
    {
        if (!(power is BleedPower))
        {
            return amount;
        }

        // Only the owner's own Bleed is boosted. Enemies that apply Bleed get no bonus.
        if (!(giver == Owner.Creature))
        {
            return amount;
        }

        // The bonus is added, not multiplied. Example: the owner applies 3 Bleed and 4 lands.
        return amount + DynamicVars["BleedPower"].BaseValue;
    }
    public override Task AfterModifyingPowerAmountGiven(PowerModel power)
    {
        // This method has no condition of its own and flashes every time the hook is called.
        Flash();
        return Task.CompletedTask;
    }
}
