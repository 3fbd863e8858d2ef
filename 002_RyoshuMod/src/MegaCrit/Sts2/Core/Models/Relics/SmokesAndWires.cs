/*
 * Scales down damage the owner takes from powered attacks by a dealer that currently has Bleed. It
 * returns the DamageDecrease multiplier of 0.75 in that case and 1, which leaves damage unchanged,
 * in all other cases.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class SmokesAndWires() : RyoshuRelic("smokesandwires")
{
    public override RelicRarity Rarity => RelicRarity.Shop;

    private const string _damageDecrease = "DamageDecrease";

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar(_damageDecrease, 0.75m)
    ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromPower<BleedPower>()
    ];
    public override decimal ModifyDamageMultiplicative(Creature? target, decimal amount, MegaCrit.Sts2.Core.ValueProps.ValueProp props, Creature? dealer, CardModel? cardSource)
    {
        if (dealer == null)
        {
            // Damage with no dealer, such as from sources that are not creatures, is left
            // unchanged.
            return 1m;
        }

        // Only Move damage that is not also Unpowered gets past this check.
        if (!props.HasFlag(ValueProp.Move) || (props.HasFlag(ValueProp.Unpowered) && props.HasFlag(ValueProp.Move)))
        {
            return 1m;
        }

        if (target != Owner.Creature)
        {
            return 1m;
        }

        // The owner hurting itself is excluded, even if the owner has Bleed.
        if (dealer == Owner.Creature)
        {
            return 1m;
        }

        if (!(dealer.GetPowerAmount<BleedPower>() > 0))
        {
            return 1m;
        }

        // Example: a bleeding enemy's 20-damage attack on the owner is multiplied by 0.75 to 15.
        return DynamicVars[_damageDecrease].BaseValue;
    }
}
