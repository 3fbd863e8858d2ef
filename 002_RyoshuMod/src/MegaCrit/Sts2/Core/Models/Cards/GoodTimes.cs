/*
 * An exhausting skill that, after a cast animation, gives the owner Energy and then Poise.
 * Upgrading raises the Poise, and the energy gain stays the same.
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

public sealed class GoodTimes() : CardModel(0, CardType.Skill, CardRarity.Uncommon, TargetType.Self, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => [CardKeyword.Exhaust];
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [EnergyHoverTip, HoverTipFactory.FromPower<PoisePower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new EnergyVar(1),
        new PowerVar<PoisePower>(4)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // Energy is granted before Poise, and each step is awaited in turn.
        await PlayerCmd.GainEnergy(DynamicVars.Energy.BaseValue, Owner);
        await RyoshuCombatHelper.GainPoisePower(Owner, DynamicVars["PoisePower"].IntValue, this);
    }

    protected override void OnUpgrade()
    {
        // Poise 4 becomes 7, and energy stays at 1.
        DynamicVars["PoisePower"].UpgradeValueBy(3m);
    }
}
