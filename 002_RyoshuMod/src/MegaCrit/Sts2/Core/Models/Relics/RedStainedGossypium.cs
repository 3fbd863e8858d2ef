/*
 * Before the owner's side begins its first-round turn, shows a green smoke puff on every hittable
 * enemy. It then waits briefly and applies 4 Bleed, with the owner as applier, to each hittable
 * enemy. In later rounds and on the other side's turn it does nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Nodes.Rooms;
using MegaCrit.Sts2.Core.Nodes.Vfx;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class RedStainedGossypium() : RyoshuRelic("redstainedgossypium")
{
    public override RelicRarity Rarity => RelicRarity.Uncommon;

    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<BleedPower>()];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("BleedPower", 4)
    ];

    public override async Task BeforeSideTurnStart(PlayerChoiceContext choiceContext, CombatSide side, CombatState combatState)
    {
        if (side != Owner.Creature.Side || combatState.RoundNumber > 1)
        {
            return;
        }

        // The visuals come first for all enemies together, then one wait, then Bleed one enemy at
        // a time. The puffs therefore appear at once, not staggered by each apply.
        Flash();
        foreach (Creature enemy in Owner.Creature.CombatState.HittableEnemies)
        {
            // The null-conditional skips the puff when no combat room node exists, but Bleed is
            // still applied.
            NCombatRoom.Instance?.CombatVfxContainer.AddChildSafely(
                NSmokePuffVfx.Create(enemy, NSmokePuffVfx.SmokePuffColor.Green));
        }
        await Cmd.CustomScaledWait(0.2f, 0.4f);
        // HittableEnemies is read again here rather than reusing the first loop's result.
        foreach (Creature enemy in Owner.Creature.CombatState.HittableEnemies)
        {
            await PowerCmd.Apply<BleedPower>(enemy, DynamicVars["BleedPower"].IntValue, Owner.Creature, null);
        }
    }
}
