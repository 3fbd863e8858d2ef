/*
 * A plain defensive skill: after a cast animation, the owner gains Block from the card's BlockVar.
 * Upgrading raises the block.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class DeepRooted() : CardModel(2, CardType.Skill, CardRarity.Common, TargetType.Self, true)
{
    /// <summary>
    /// Tells the base model that playing this card grants block.
    /// </summary>
    public override bool GainsBlock => true;
    protected override IEnumerable<DynamicVar> CanonicalVars => [new BlockVar(12, ValueProp.Move)];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // Passes the BlockVar itself and the card play, not a raw number, so the block command
        // gets the var with its current value.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
    }

    protected override void OnUpgrade()
    {
        // Block 12 becomes 16.
        DynamicVars.Block.UpgradeValueBy(4m);
    }
}
