/*
 * A zero-cost skill applies to the chosen enemy as much Bleed as that enemy already has. It has
 * Exhaust, and upgrading removes it.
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

public sealed class BloodDelight() : CardModel(0, CardType.Skill, CardRarity.Uncommon, TargetType.AnyEnemy, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => [CardKeyword.Exhaust];
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<BleedPower>()];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        // The Bleed is read from the target at play time. For example, a target with 4 Bleed gets
        // another 4 applied.
        var bleed = cardPlay.Target.GetPowerAmount<BleedPower>();
        // A target with no Bleed is skipped, so the apply call never receives an amount of 0.
        if (bleed > 0)
        {
            await PowerCmd.Apply<BleedPower>(cardPlay.Target, bleed, Owner.Creature, this);
        }
    }

    protected override void OnUpgrade()
    {
        // Once upgraded, the card no longer exhausts and can be played again in the same combat.
        RemoveKeyword(CardKeyword.Exhaust);
    }
}
