/*
 * Basic skill that plays the cast animation and then calls MemoryChoose for the owner with amount
 * 1. Upgrading lowers the cost from 1 to 0.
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

public sealed class ReclaimMemory() : CardModel(1, CardType.Skill, CardRarity.Basic, TargetType.Self, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<MemoryPower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new PowerVar<MemoryPower>(1)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // This card uses the choose form of the helper, where RevolvingLantern and PainfulRecall
        // call MemoryRandom. The amount stays 1 after the upgrade.
        await RyoshuCombatHelper.MemoryChoose(choiceContext, Owner, DynamicVars["MemoryPower"].IntValue);
    }

    protected override void OnUpgrade()
    {
        EnergyCost.UpgradeBy(-1);
    }
}
