/*
 * An attack on all enemies works in two passes. The first pass hits each hittable enemy for 8.
 * Only after every hit has finished does the second pass apply 1 Bleed to each enemy that is
 * hittable at that point. Upgrading raises only the damage.
 */
using System.Collections.Generic;
using System.Linq;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class BloodWave() : CardModel(2, CardType.Attack, CardRarity.Uncommon, TargetType.AllEnemies, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<BleedPower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(8, ValueProp.Move),
        new PowerVar<BleedPower>(1)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The first pass snapshots the enemy list with ToList. Each hit is awaited before the next
        // one.
        foreach (var enemy in Owner.Creature.CombatState.HittableEnemies.ToList())
        {
            // Each enemy gets its own attack command, so the attack animation is chosen again for
            // every target.
            await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
                .FromCard(this)
                .Targeting(enemy)
                .WithHitFx("vfx/vfx_attack_slash")
                .WithAttackerAnim(RyoshuCombatHelper.GetRandomShortAttackAnim(Owner), 0.2f)
                .Execute(choiceContext);
        }
        // The second pass takes a fresh snapshot, so the Bleed follows the combat state as it
        // stands after all the hits. It does not reuse the list from the first pass.
        foreach (var enemy in Owner.Creature.CombatState.HittableEnemies.ToList())
        {
            await PowerCmd.Apply<BleedPower>(enemy, DynamicVars["BleedPower"].IntValue, Owner.Creature, this);
        }
    }

    protected override void OnUpgrade()
    {
        // Damage per enemy goes from 8 to 11. The Bleed stays at 1.
        DynamicVars.Damage.UpgradeValueBy(3m);
    }
}
