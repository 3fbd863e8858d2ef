/*
 * A self-target skill that plays a cast animation, grants Poise through the shared helper with
 * this card passed as the source, then draws cards.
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

public sealed class FogFilled() : CardModel(1, CardType.Skill, CardRarity.Uncommon, TargetType.Self, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<PoisePower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new PowerVar<PoisePower>(5),
        new DynamicVar("CardNum", 1)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay) {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The amount is read as an integer from the var keyed "PoisePower", so that key has to
        // match the name PowerVar<PoisePower> registers under.
        await RyoshuCombatHelper.GainPoisePower(Owner, DynamicVars["PoisePower"].IntValue, this);
        
        await CardPileCmd.Draw(choiceContext, DynamicVars["CardNum"].BaseValue, Owner);
    }

    protected override void OnUpgrade() {
        // Upgrading raises both values: Poise from 5 to 7 and draws from 1 to 2.
        DynamicVars["PoisePower"].UpgradeValueBy(2m);
        DynamicVars["CardNum"].UpgradeValueBy(1m);
    }
}
