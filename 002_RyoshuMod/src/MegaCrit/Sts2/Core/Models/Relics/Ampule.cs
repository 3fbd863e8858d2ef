/*
 * Defines a common relic that gives its owner 8 Block when the owner's side starts its turn in the
 * first round of combat.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class Ampule() : RyoshuRelic("ampule")
{
    public override RelicRarity Rarity => RelicRarity.Common;

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new BlockVar(8m, ValueProp.Unpowered)
    ];

    public override async Task AfterSideTurnStart(CombatSide side, CombatState combatState)
    {
        // Returns early for the other side's turn starts and for any round after the first, so
        // Block is granted only at a round-1 turn start of the owner's side.
        if (side != Owner.Creature.Side || combatState.RoundNumber > 1)
        {
            return;
        }

        Flash();
        // No card play is passed, since the Block comes from the relic and not from a card.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, null, false);
    }
}
