/*
 * A single-target attack deals 7 damage, then asks the card helper for cards from the discard
 * pile. Each card the helper returns is moved into the hand, one at a time. Upgrading raises the
 * damage only.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class Boomerang() : CardModel(1, CardType.Attack, CardRarity.Common, TargetType.AnyEnemy, true)
{
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(7, ValueProp.Move),
        new CardsVar(1)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Throws before the attack or the discard retrieval when there is no target.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .WithHitFx("vfx/vfx_attack_slash")
            .WithAttackerAnim(RyoshuCombatHelper.GetRandomShortAttackAnim(Owner), 0.2f)
            .Execute(choiceContext);
        // The requested count is the Cards var, which is 1. If the helper returns no cards, the
        // loop below adds nothing to the hand.
        var cards = await RyoshuCardHelper.TakeFromDiscard(choiceContext, Owner, DynamicVars.Cards.IntValue);
        foreach (var card in cards)
        {
            // Each Add call is awaited before the next card is moved.
            await CardPileCmd.Add(card, PileType.Hand);
        }
    }

    protected override void OnUpgrade()
    {
        // Damage goes from 7 to 10. The card count stays at 1.
        DynamicVars.Damage.UpgradeValueBy(3m);
    }
}
