/*
 * Gives the owner 3 energy the first time per combat that the owner applies a positive amount of
 * MugaPower. The trigger rules and flag handling are the same as TianshaStarBladeArayashiki; only
 * the Energy value is larger.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Saves.Runs;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class TianshaStarBladeWound() : RyoshuRelic("tianshastarbladewound")
{
    private bool _usedThisCombat;
    public override RelicRarity Rarity => RelicRarity.Starter;

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("Energy", 3)
    ];
    public override string FlashSfx => "event:/sfx/ui/relic_activate_draw";

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromPower<MugaPower>()
    ];

    public bool UsedThisCombat
    {
        get => _usedThisCombat;
        // A private setter. Outside code can read UsedThisCombat but only this relic changes it,
        // and only when the value differs.
        private set
        {
            if (_usedThisCombat != value)
            {
                AssertMutable();
                _usedThisCombat = value;
            }
        }
    }
    public override async Task AfterPowerAmountChanged(MegaCrit.Sts2.Core.Models.PowerModel power, decimal amount, MegaCrit.Sts2.Core.Entities.Creatures.Creature? applier, MegaCrit.Sts2.Core.Models.CardModel? cardSource)
    {
        // All four conditions must pass. The relic must not have fired yet this combat, the amount
        // must be above zero, the applier must be the owner, and the power must be MugaPower.
        if (UsedThisCombat || amount <= 0m || applier != Owner.Creature || !(power is MugaPower))
        {
            return;
        }

        Flash();
        // Marking the relic used before the await keeps a nested MugaPower change from paying out
        // 3 more energy.
        UsedThisCombat = true;
        await PlayerCmd.GainEnergy(DynamicVars["Energy"].BaseValue, Owner);
    }

    public override Task AfterCombatEnd(MegaCrit.Sts2.Core.Rooms.CombatRoom c)
    {
        // Without this reset the relic would stay spent for the rest of the run.
        UsedThisCombat = false;
        return Task.CompletedTask;
    }
}
