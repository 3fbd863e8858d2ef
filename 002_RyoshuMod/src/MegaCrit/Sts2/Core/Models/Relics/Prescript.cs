/*
 * At the start of the owner's side turn in the first round of combat, puts generated Determination
 * cards on top of the hand. The number of cards comes from CardsVar, which is 1 here. Later rounds
 * and the other side's turns do nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Cards;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class Prescript() : RyoshuMod.RyoshuRelic("prescript")
{
    public override RelicRarity Rarity => RelicRarity.Common;

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromCard<Determination>()
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new CardsVar(1)
    ];


    public override async Task AfterSideTurnStart(CombatSide side, CombatState combatState)
    {
        // Any RoundNumber above 1 returns early, so the relic fires in the opening round only.
        if (side != Owner.Creature.Side || combatState.RoundNumber > 1)
        {
            return;
        }

        // Flashes once per card. With a CardsVar of 2 it would flash twice and add two cards.
        for (int i = 0; i < DynamicVars.Cards.IntValue; i++)
        {
            Flash();
            await CardPileCmd.AddGeneratedCardToCombat(Owner.Creature.CombatState.CreateCard<Determination>(Owner), PileType.Hand, true, CardPilePosition.Top);
        }
    }
}
