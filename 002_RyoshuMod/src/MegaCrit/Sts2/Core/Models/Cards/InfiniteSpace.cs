/*
 * Exhausting skill that passes the current size of the discard pile to the Erase helper, using the
 * DiscardPile source and Random mode. Upgrading lowers the cost from 2 to 1.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Models;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class InfiniteSpace() : CardModel(2, CardType.Skill, CardRarity.Rare, TargetType.Self, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => [CardKeyword.Exhaust];
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<ErasePower>()];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The count is taken at play time. With 7 cards in the discard pile the helper is asked
        // for 7, and with an empty pile it is passed 0.
        await RyoshuCombatHelper.Erase(choiceContext, Owner, PileType.Discard.GetPile(Owner).Cards.Count, RyoshuCombatHelper.EraseSource.DiscardPile, RyoshuCombatHelper.EraseMode.Random);
    }

    protected override void OnUpgrade()
    {
        EnergyCost.UpgradeBy(-1);
    }
}
