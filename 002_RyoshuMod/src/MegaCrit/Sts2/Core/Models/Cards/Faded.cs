/*
 * Plays a cast animation, calls the shared Erase helper in random mode on the hand, then draws
 * cards. Only the draw count changes on upgrade.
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

public sealed class Faded() : CardModel(1, CardType.Skill, CardRarity.Uncommon, TargetType.Self, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<ErasePower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new PowerVar<ErasePower>(1),
        new DynamicVar("CardNum", 2)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay) {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        await RyoshuCombatHelper.Erase(choiceContext, Owner, DynamicVars["ErasePower"].IntValue, RyoshuCombatHelper.EraseSource.Hand, RyoshuCombatHelper.EraseMode.Random);
        
        // The draw comes after the awaited erase, so cards drawn here were not yet in the hand
        // when the random erase ran. Upgrading raises the draw from 2 to 3.
        await CardPileCmd.Draw(choiceContext, DynamicVars["CardNum"].BaseValue, Owner);
    }

    protected override void OnUpgrade() {
        DynamicVars["CardNum"].UpgradeValueBy(1m);
    }
}
