/*
 * A skill that, after a cast animation, grants the owner Poise equal to half the total that
 * RyoshuCombatHelper.GetTotalPoisePowerGained reports. It exhausts unless upgraded.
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

public sealed class CirculatoryRespiration() : CardModel(1, CardType.Skill, CardRarity.Rare, TargetType.Self, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => [CardKeyword.Exhaust];
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<PoisePower>()];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // Integer division rounds down, so a total of 7 gives 3, and a total of 0 or 1 gives 0.
        await RyoshuCombatHelper.GainPoisePower(Owner, RyoshuCombatHelper.GetTotalPoisePowerGained(Owner) / 2, this);
    }

    protected override void OnUpgrade()
    {
        // The upgrade changes no number. Dropping Exhaust lets the card return to the piles and be
        // played again.
        RemoveKeyword(CardKeyword.Exhaust);
    }
}
