/*
 * Defines a zero-cost curse that exhausts when played. It plays the cast animation, gives the
 * owner energy, then draws cards. Energy stays at 2, and the draw rises from 2 to 3 when upgraded.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class Soda() : CardModel(0, CardType.Skill, CardRarity.Curse, TargetType.Self, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => [CardKeyword.Exhaust];
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [EnergyHoverTip];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new EnergyVar(2),
        new DynamicVar("CardNum", 2)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        await PlayerCmd.GainEnergy(DynamicVars.Energy.BaseValue, Owner);
        // Energy is read through the typed Energy accessor, but the draw count uses the "CardNum"
        // string key, which must match the name given in CanonicalVars.
        await CardPileCmd.Draw(choiceContext, DynamicVars["CardNum"].BaseValue, Owner);
    }

    protected override void OnUpgrade()
    {
        DynamicVars["CardNum"].UpgradeValueBy(1m);
    }
}
