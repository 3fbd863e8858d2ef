/*
 * Power card costing 1 that plays the cast animation and then applies PungentSmellPower to the
 * owner. Upgrading raises the amount rather than lowering the cost.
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

public sealed class PungentSmell() : CardModel(1, CardType.Power, CardRarity.Uncommon, TargetType.Self, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<PungentSmellPower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars => [new PowerVar<PungentSmellPower>(15)];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The amount is the var's BaseValue: 15 normally, or 25 after the upgrade adds 10.
        await PowerCmd.Apply<PungentSmellPower>(Owner.Creature, DynamicVars["PungentSmellPower"].BaseValue, Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        DynamicVars["PungentSmellPower"].UpgradeValueBy(10m);
    }
}
