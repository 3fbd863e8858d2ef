/*
 * A heavier attack that hits one enemy for Damage using a long attack animation, unlike the short
 * one the other attacks here use. It then applies Muga to the owner. Upgrading raises only the
 * damage.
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

public sealed class Dihuixing() : CardModel(2, CardType.Attack, CardRarity.Rare, TargetType.AnyEnemy, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<MugaPower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(14, ValueProp.Move),
        new PowerVar<MugaPower>(6)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .WithHitFx("vfx/vfx_attack_slash")
            .WithAttackerAnim(RyoshuCombatHelper.GetRandomLongAttackAnim(Owner), 0.2f)
            .Execute(choiceContext);
        // Muga goes on the owner, not the target. The owner is both recipient and source, at 6
        // stacks per play.
        await PowerCmd.Apply<MugaPower>(Owner.Creature, DynamicVars["MugaPower"].IntValue, Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        // Damage 14 becomes 18.
        DynamicVars.Damage.UpgradeValueBy(4m);
    }
}
