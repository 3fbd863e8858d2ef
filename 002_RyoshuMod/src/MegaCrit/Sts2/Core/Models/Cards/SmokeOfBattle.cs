/*
 * Defines a one-cost common skill that gives each hittable enemy Vulnerable and then grants its
 * owner Poise through RyoshuCombatHelper.
 */
using System.Collections.Generic;
using System.Linq;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class SmokeOfBattle() : CardModel(1, CardType.Skill, CardRarity.Common, TargetType.AllEnemies, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<VulnerablePower>(), HoverTipFactory.FromPower<PoisePower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new PowerVar<VulnerablePower>(1),
        new PowerVar<PoisePower>(4)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // ToList copies the hittable enemies first, so the loop walks a fixed list even if the
        // live set changes during an await. With no hittable enemies the loop is skipped and Poise
        // is still gained.
        foreach (var enemy in Owner.Creature.CombatState.HittableEnemies.ToList())
        {
            await PowerCmd.Apply<VulnerablePower>(enemy, DynamicVars["VulnerablePower"].IntValue, Owner.Creature, this);
        }
        await RyoshuCombatHelper.GainPoisePower(Owner, DynamicVars["PoisePower"].IntValue, this);
    }

    protected override void OnUpgrade()
    {
        // Only Poise improves, from 4 to 6. Vulnerable stays at 1 per enemy.
        DynamicVars["PoisePower"].UpgradeValueBy(2m);
    }
}
