/*
 * A self-targeted skill grants Block equal to its base value plus the sum of Bleed on every
 * hittable enemy. For example, with a base of 5 and enemies holding 3 and 4 Bleed, the card gives
 * 12 Block.
 */
using System.Collections.Generic;
using System.Linq;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class BloodBarrier() : CardModel(1, CardType.Skill, CardRarity.Uncommon, TargetType.Self, true)
{
    public override bool GainsBlock => true;
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<BleedPower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new BlockVar(5m, ValueProp.Move)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The Bleed total is summed once, before the Block is gained. When there are no hittable
        // enemies or none has Bleed, the sum is 0 and only the base Block is given.
        var bleed = Owner.Creature.CombatState.HittableEnemies.Sum(e => e.GetPowerAmount<BleedPower>());
        // Here a decimal amount is passed together with ValueProp.Move, rather than the BlockVar
        // itself, because the amount is base plus Bleed.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block.BaseValue + bleed, ValueProp.Move, cardPlay, false);
    }

    protected override void OnUpgrade()
    {
        // The base goes from 5 to 8, so the example above would give 15.
        DynamicVars.Block.UpgradeValueBy(3m);
    }
}
