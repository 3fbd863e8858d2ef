/*
 * A curse-rarity attack that exhausts. It hits one enemy for Damage, then applies Vulnerable to
 * that enemy only when RyoshuCardHelper.IsTargetAttacking returns true for it. Upgrading raises
 * the damage, and the Vulnerable amount stays fixed.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class ContemptAwe() : CardModel(0, CardType.Attack, CardRarity.Curse, TargetType.AnyEnemy, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => [CardKeyword.Exhaust];
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<VulnerablePower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(15, ValueProp.Move),
        new PowerVar<VulnerablePower>(3)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Both the hit and the conditional debuff use the target, so without one the play throws
        // here.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .WithHitFx("vfx/vfx_attack_slash")
            .WithAttackerAnim(RyoshuCombatHelper.GetRandomShortAttackAnim(Owner), 0.2f)
            .Execute(choiceContext);
        // The condition is checked after the awaited hit, so a target that is not judged to be
        // attacking at that point gets no Vulnerable.
        if (RyoshuCardHelper.IsTargetAttacking(cardPlay.Target))
        {
            // Reads the PowerVar<VulnerablePower> by its string key and applies 3 stacks, with the
            // owner as source and this card credited.
            await PowerCmd.Apply<VulnerablePower>(cardPlay.Target, DynamicVars["VulnerablePower"].IntValue, Owner.Creature, this);
        }
    }

    protected override void OnUpgrade()
    {
        // Damage 15 becomes 20.
        DynamicVars.Damage.UpgradeValueBy(5m);
    }
}
