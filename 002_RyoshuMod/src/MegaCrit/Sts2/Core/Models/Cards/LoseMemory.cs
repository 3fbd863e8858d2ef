/*
 * Skill costing 1 that calls the Erase helper on the hand in Select mode and then grants block.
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

public sealed class LoseMemory() : CardModel(1, CardType.Skill, CardRarity.Common, TargetType.Self, true)
{
    /// <summary>
    /// Flags the card as granting block, matching the BlockVar and the GainBlock call in OnPlay.
    /// </summary>
    public override bool GainsBlock => true;
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<ErasePower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new PowerVar<ErasePower>(2),
        new BlockVar(4m, ValueProp.Move)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The erase amount is 2, or 3 after the upgrade. The block below is given only after this
        // awaited call returns.
        await RyoshuCombatHelper.Erase(choiceContext, Owner, DynamicVars["ErasePower"].IntValue, RyoshuCombatHelper.EraseSource.Hand, RyoshuCombatHelper.EraseMode.Select);
        // Grants 4 block. The upgrade changes only the erase amount, so this stays 4.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
    }

    protected override void OnUpgrade()
    {
        DynamicVars["ErasePower"].UpgradeValueBy(1m);
    }
}
