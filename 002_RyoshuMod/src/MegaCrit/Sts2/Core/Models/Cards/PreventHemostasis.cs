/*
 * Rare skill costing 1 that applies two powers to one enemy in a fixed order: Bleed first, then
 * PreventHemostasisPower. Upgrading raises only the Bleed.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class PreventHemostasis() : CardModel(1, CardType.Skill, CardRarity.Rare, TargetType.AnyEnemy, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<PreventHemostasisPower>(), HoverTipFactory.FromPower<BleedPower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new PowerVar<BleedPower>(3),
        new PowerVar<PreventHemostasisPower>(1)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // One enemy receives both powers, so a missing target throws before either is applied.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        // Applies 3 Bleed, or 5 after the upgrade.
        await PowerCmd.Apply<BleedPower>(cardPlay.Target, DynamicVars["BleedPower"].IntValue, Owner.Creature, this);
        // Applied after the Bleed call completes. The amount is 1, and the upgrade does not change
        // it.
        await PowerCmd.Apply<PreventHemostasisPower>(cardPlay.Target, DynamicVars["PreventHemostasisPower"].IntValue, Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        DynamicVars["BleedPower"].UpgradeValueBy(2m);
    }
}
