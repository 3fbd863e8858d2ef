/*
 * Skill that either grants block or builds Poise, depending on how much PoisePower the owner
 * already holds compared with a threshold kept as a dynamic variable. Each play runs only one of
 * the two branches. Upgrading raises both the block and the Poise amount.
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

public sealed class HoldBreath() : CardModel(1, CardType.Skill, CardRarity.Uncommon, TargetType.Self, true)
{
    public override bool GainsBlock => true;
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<PoisePower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new BlockVar(12, ValueProp.Move),
        new PowerVar<PoisePower>(6),
        new DynamicVar("PoiseThreshold", 20)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // Poise is read before anything is gained. At 20 or more Poise the card gives 12 block (16
        // upgraded). At 19 or less it instead passes 6 Poise (8 upgraded) to the shared helper,
        // and no block is given on that play.
        if (Owner.Creature.GetPowerAmount<PoisePower>() >= DynamicVars["PoiseThreshold"].IntValue)
        {
            await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
        }
        else
        {
            await RyoshuCombatHelper.GainPoisePower(Owner, DynamicVars["PoisePower"].IntValue, this);
        }
    }

    protected override void OnUpgrade()
    {
        DynamicVars.Block.UpgradeValueBy(4m);
        DynamicVars["PoisePower"].UpgradeValueBy(2m);
    }
}
