/*
 * Counts elite combats won while the relic is held and shows the count as its counter. When the
 * count reaches the Elites value, which is 2, the relic replaces itself with a new mutable
 * Laevatain. The count is a saved property, and its setter updates the counter display on every
 * change.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Rooms;
using MegaCrit.Sts2.Core.Saves.Runs;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class SealedSword() : RyoshuMod.RyoshuRelic("sealedsword")
{
    private const string _elitesKey = "Elites";
    private int _elitesDefeated;
    public override RelicRarity Rarity => RelicRarity.Uncommon;

    public override bool ShowCounter => true;

    public override int DisplayAmount => ElitesDefeated;

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar(_elitesKey, 2m)
    ];

    [SavedProperty]
    public int ElitesDefeated
    {
        get => _elitesDefeated;
        set
        {
            AssertMutable();
            _elitesDefeated = value;
            InvokeDisplayAmountChanged();
        }
    }

    public override async Task AfterCombatVictory(CombatRoom room)
    {
        // Victories in non-elite rooms leave the count unchanged.
        if (room.RoomType != RoomType.Elite)
        {
            return;
        }
        ElitesDefeated++;
        Flash();

        // Example: after the first elite the count is 1, which is below 2, so it returns. After
        // the second elite the count is 2 and the relic is replaced.
        if (ElitesDefeated < DynamicVars[_elitesKey].BaseValue)
        {
            return;
        }

        await RelicCmd.Replace(this, ModelDb.Relic<Laevatain>().ToMutable());
    }

}
