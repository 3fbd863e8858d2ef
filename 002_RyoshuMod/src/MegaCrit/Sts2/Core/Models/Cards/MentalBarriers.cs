/*
 * Skill costing 1 that grants block first and then calls the Erase helper on the discard pile in
 * Select mode. Upgrading raises only the block.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class MentalBarriers() : CardModel(1, CardType.Skill, CardRarity.Common, TargetType.Self, true)
{
    public override bool GainsBlock => true;
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<ErasePower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new BlockVar(7m, ValueProp.Move),
        new PowerVar<ErasePower>(1)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // Grants 7 block, or 10 after the upgrade. It is given before the erase helper is awaited.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
        // The erase amount comes from the ErasePower var and stays 1 after the upgrade. The source
        // is the discard pile, where PresevingMemories uses the draw pile.
        await RyoshuCombatHelper.Erase(choiceContext, Owner, DynamicVars["ErasePower"].IntValue, RyoshuCombatHelper.EraseSource.DiscardPile, RyoshuCombatHelper.EraseMode.Select);
    }

    protected override void OnUpgrade()
    {
        DynamicVars.Block.UpgradeValueBy(3m);
    }
}
