/*
 * Defines a one-cost uncommon skill that takes cards from the owner's discard pile through
 * RyoshuCardHelper.TakeFromDiscard and moves each one into the hand.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class UnwillingToPart() : CardModel(1, CardType.Skill, CardRarity.Uncommon, TargetType.Self, true)
{
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("CardNum", 1)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // Asks for "CardNum" cards, 1 or 2 when upgraded. If the helper returns none, the loop
        // adds nothing.
        var cards = await RyoshuCardHelper.TakeFromDiscard(choiceContext, Owner, DynamicVars["CardNum"].IntValue);
        foreach (var card in cards)
        {
            // Each card is added and awaited before the next one.
            await CardPileCmd.Add(card, PileType.Hand);
        }
    }

    protected override void OnUpgrade()
    {
        DynamicVars["CardNum"].UpgradeValueBy(1m);
    }
}
