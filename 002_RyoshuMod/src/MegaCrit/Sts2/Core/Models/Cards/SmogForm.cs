/*
 * Defines a three-cost rare power card aimed at its owner. It plays the cast animation, grants
 * Poise through RyoshuCombatHelper, then applies Pungent Smell to the owner's own creature. Both
 * amounts are 10, and the upgrade changes neither; it only lowers the cost to two.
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

public sealed class SmogForm() : CardModel(3, CardType.Power, CardRarity.Rare, TargetType.Self, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<PoisePower>(), HoverTipFactory.FromPower<PungentSmellPower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new PowerVar<PoisePower>(10),
        new PowerVar<PungentSmellPower>(10)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        await RyoshuCombatHelper.GainPoisePower(Owner, DynamicVars["PoisePower"].IntValue, this);
        // Pungent Smell is applied with the decimal BaseValue, while Poise above takes the integer
        // value. The owner is both the target and the applier.
        await PowerCmd.Apply<PungentSmellPower>(Owner.Creature, DynamicVars["PungentSmellPower"].BaseValue, Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        EnergyCost.UpgradeBy(-1);
    }
}
