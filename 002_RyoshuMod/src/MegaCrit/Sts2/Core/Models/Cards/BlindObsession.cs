/*
 * A zero-cost, Curse-rarity attack with Exhaust hits the chosen enemy several times in a row. Each
 * hit is awaited before the next one starts. The number of hits comes from the "Repeat" var. With
 * the defaults that is 3 hits of 8, or 24 in total. After upgrading it is 3 hits of 11, or 33.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class BlindObsession() : CardModel(0, CardType.Attack, CardRarity.Curse, TargetType.AnyEnemy, true)
{
    /// <summary>
    /// Exhaust comes from the canonical keywords, and OnUpgrade does not remove it.
    /// </summary>
    public override IEnumerable<CardKeyword> CanonicalKeywords => [CardKeyword.Exhaust];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(8, ValueProp.Move),
        new DynamicVar("Repeat", 3)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        // The loop bound re-reads the "Repeat" var on each pass. The hit count is the var's
        // IntValue at that moment, and nothing in this file changes it.
        for (var i = 0; i < DynamicVars["Repeat"].IntValue; i++)
        {
            await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
                .FromCard(this)
                .Targeting(cardPlay.Target)
                .WithHitFx("vfx/vfx_attack_slash")
                .WithAttackerAnim(RyoshuCombatHelper.GetRandomShortAttackAnim(Owner), 0.2f)
                .Execute(choiceContext);
        }
    }

    protected override void OnUpgrade()
    {
        // Only the per-hit damage rises, by 3. The repeat count stays at 3.
        DynamicVars.Damage.UpgradeValueBy(3m);
    }
}
