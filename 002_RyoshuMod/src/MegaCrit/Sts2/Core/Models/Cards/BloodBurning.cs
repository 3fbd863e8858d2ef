/*
 * A skill aimed at one enemy makes the owner pay 3 damage, which is Unblockable and Unpowered, and
 * then applies 8 Bleed to the target. Upgrading raises the Bleed alone.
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

public sealed class BloodBurning() : CardModel(1, CardType.Skill, CardRarity.Uncommon, TargetType.AnyEnemy, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<BleedPower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("HpLoss", 3),
        new PowerVar<BleedPower>(8)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The null check comes before the self-damage, so a play without a target throws before
        // the owner loses any HP.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        // The cost to the owner is taken first and awaited, and only then is the Bleed applied.
        await CreatureCmd.Damage(choiceContext, Owner.Creature, DynamicVars["HpLoss"].IntValue, ValueProp.Unblockable | ValueProp.Unpowered, Owner.Creature);
        await PowerCmd.Apply<BleedPower>(cardPlay.Target, DynamicVars["BleedPower"].IntValue, Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        // Bleed goes from 8 to 11. The HP loss stays at 3.
        DynamicVars["BleedPower"].UpgradeValueBy(3m);
    }
}
