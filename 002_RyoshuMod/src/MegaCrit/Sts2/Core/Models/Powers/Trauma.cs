/*
 * Defines a one-cost uncommon card that applies Trauma and then Bleed to one chosen enemy. The
 * upgrade lowers the cost to zero and leaves 1 Trauma and 2 Bleed unchanged.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Powers;

public sealed class Trauma() : CardModel(1, CardType.Skill, CardRarity.Uncommon, TargetType.AnyEnemy, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<TraumaPower>(), HoverTipFactory.FromPower<BleedPower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new PowerVar<TraumaPower>(1),
        new PowerVar<BleedPower>(2)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Throws when the play has no target, before Trauma or Bleed is applied.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await PowerCmd.Apply<TraumaPower>(cardPlay.Target, DynamicVars["TraumaPower"].IntValue, Owner.Creature, this);
        // Here Bleed comes after Trauma, so Trauma is already on the enemy when the Bleed stacks
        // land.
        await PowerCmd.Apply<BleedPower>(cardPlay.Target, DynamicVars["BleedPower"].IntValue, Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        EnergyCost.UpgradeBy(-1);
    }
}
