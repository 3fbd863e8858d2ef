/*
 * A skill that, after a cast animation, gives the owner Block and then Poise. It has the same
 * shape as DistributeAmpule, with smaller base numbers and a larger block upgrade.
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

public sealed class ForLeisure() : CardModel(1, CardType.Skill, CardRarity.Common, TargetType.Self, true)
{
    public override bool GainsBlock => true;
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<PoisePower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new BlockVar(5, ValueProp.Move),
        new PowerVar<PoisePower>(5)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // Block comes first, then Poise through RyoshuCombatHelper.GainPoisePower, with each step
        // awaited.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
        await RyoshuCombatHelper.GainPoisePower(Owner, DynamicVars["PoisePower"].IntValue, this);
    }

    protected override void OnUpgrade()
    {
        // Block 5 becomes 8, and Poise 5 becomes 7.
        DynamicVars.Block.UpgradeValueBy(3m);
        DynamicVars["PoisePower"].UpgradeValueBy(2m);
    }
}
