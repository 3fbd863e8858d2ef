/*
 * Gives the owner Strength the first time in each of its side's turns that the owner applies a
 * positive amount of MugaPower. A private flag blocks any more triggers that turn. The flag is
 * cleared at the start of the owner's side turn and at combat end.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class Laevatain() : RyoshuRelic("laevatain")
{
    private bool _usedThisTurn;
    public override RelicRarity Rarity => RelicRarity.Event;

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new PowerVar<StrengthPower>(1m)
    ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromPower<StrengthPower>()
    ];

    private bool UsedThisTurn
    {
        get => _usedThisTurn;
        // The setter calls AssertMutable before each write.
        set
        {
            AssertMutable();
            _usedThisTurn = value;
        }
    }
    public override async Task AfterPowerAmountChanged(PowerModel power, decimal amount, Creature? applier, CardModel? cardSource)
    {
        // Skips if it has already fired this turn, if the amount is zero or less (a reduction), if
        // someone other than the owner applied it, or if the power is not MugaPower.
        if (UsedThisTurn || amount <= 0m || applier != Owner.Creature || !(power is MugaPower))
        {
            return;
        }

        // The flag is set before the await. A MugaPower change raised while Strength is being
        // applied then finds it set and does not fire a second time.
        UsedThisTurn = true;
        Flash();
        await PowerCmd.Apply<StrengthPower>(Owner.Creature, DynamicVars.Strength.BaseValue, Owner.Creature, null);
    }

    public override Task BeforeSideTurnStart(MegaCrit.Sts2.Core.GameActions.Multiplayer.PlayerChoiceContext choiceContext, CombatSide side, CombatState combatState)
    {
        // Turn starts on the other side are ignored, so the flag resets only for the owner's side.
        if (side != Owner.Creature.Side)
        {
            return Task.CompletedTask;
        }
        UsedThisTurn = false;
        return Task.CompletedTask;
    }

    public override Task AfterCombatEnd(MegaCrit.Sts2.Core.Rooms.CombatRoom c)
    {
        UsedThisTurn = false;
        return Task.CompletedTask;
    }
}
