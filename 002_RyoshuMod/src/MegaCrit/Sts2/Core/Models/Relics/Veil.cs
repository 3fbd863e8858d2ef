/*
 * Keeps a saved running total of the MugaPower the owner applies. Each full MugaPower threshold,
 * which is 10, becomes 4 Unpowered block, and the total keeps only the remainder. Every change to
 * the total or to the activation flag goes through UpdateDisplay, which resets the relic status
 * and refreshes the counter. During the one-second activation visual, the counter shows the full
 * threshold instead of the remainder.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Godot;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Saves.Runs;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class Veil() : RyoshuRelic("veil")
{
    private bool _isActivating;
    private int _mugaApplied;

    public override bool ShowCounter => true;

    public override int DisplayAmount
    {
        get
        {
            // While activating, the counter shows the threshold (10), so the player sees a
            // completed count before it drops back.
            if (IsActivating)
            {
                return DynamicVars["MugaPower"].IntValue;
            }
            var threshold = DynamicVars["MugaPower"].IntValue;

            // Example: a total of 13 would show 3.
            return MugaApplied % threshold;
        }
    }

    private bool IsActivating
    {
        get => _isActivating;
        set
        {
            AssertMutable();
            _isActivating = value;
            UpdateDisplay();
        }
    }

    [SavedProperty]
    public int MugaApplied
    {
        get => _mugaApplied;
        set
        {
            AssertMutable();
            _mugaApplied = value;
            UpdateDisplay();
        }
    }
    public override RelicRarity Rarity => RelicRarity.Uncommon;

    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new DynamicVar("MugaPower", 10m),
        new BlockVar(4m, ValueProp.Unpowered)
    ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromPower<MugaPower>()
    ];

    private void UpdateDisplay()
    {
        if (IsActivating)
        {
            Status = RelicStatus.Normal;
        }
        else
        {
            int interval = DynamicVars["MugaPower"].IntValue;
            // The status turns Active when the total sits exactly one below the threshold, that is
            // at 9.
            Status = MugaApplied == interval - 1 ? RelicStatus.Active : RelicStatus.Normal;
        }

        InvokeDisplayAmountChanged();
    }
    public override async Task AfterPowerAmountChanged(PowerModel power, decimal amount, Creature? applier, CardModel? cardSource)
    {
        if (amount <= 0m || applier != Owner.Creature || !(power is MugaPower))
        {
            return;
        }

        // The (int) cast drops any fractional part of the applied amount.
        MugaApplied += (int)amount;
        int interval = DynamicVars["MugaPower"].IntValue;

        if (MugaApplied >= interval)
        {
            // The visuals run without being awaited, so the block gain goes ahead at once while
            // IsActivating is set.
            TaskHelper.RunSafely(DoActivateVisuals());
            // Example: the total is 7 and the owner applies 25, so the total becomes 32. The floor
            // of 32 divided by 10 is 3, giving 12 block, and the next line leaves 2.
            await CreatureCmd.GainBlock(Owner.Creature, Mathf.FloorToInt((float)MugaApplied / interval) * DynamicVars.Block.IntValue, ValueProp.Unpowered, null, false);
            // The remainder is taken only after the block is computed, so the block uses the full
            // total.
            MugaApplied %= interval;
        }

        InvokeDisplayAmountChanged();
    }

    private async Task DoActivateVisuals()
    {
        // Setting IsActivating runs UpdateDisplay, which forces the status to Normal and refreshes
        // the counter. Clearing it after the wait restores both.
        IsActivating = true;
        Flash();
        await Cmd.Wait(1f);
        IsActivating = false;
    }
}
