/*
 * Skill costing 1 that applies Bleed to every hittable enemy, one after another: 3 each, or 5
 * after the upgrade adds 2.
 */
using System.Collections.Generic;
using System.Linq;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class ScarletFever() : CardModel(1, CardType.Skill, CardRarity.Uncommon, TargetType.AllEnemies, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<BleedPower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new PowerVar<BleedPower>(3)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // ToList copies the enemy set before the loop, so changes to it during the awaited applies
        // don't disturb the iteration. No target check is needed, because the card targets all
        // enemies.
        foreach (var enemy in Owner.Creature.CombatState.HittableEnemies.ToList())
        {
            await PowerCmd.Apply<BleedPower>(enemy, DynamicVars["BleedPower"].IntValue, Owner.Creature, this);
        }
    }

    protected override void OnUpgrade()
    {
        DynamicVars["BleedPower"].UpgradeValueBy(2m);
    }
}
