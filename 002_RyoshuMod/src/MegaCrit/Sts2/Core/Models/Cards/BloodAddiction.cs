/*
 * A self-targeted skill plays the cast animation, deals 3 damage to the owner, then gives the
 * owner 2 Strength. Upgrading raises the Strength only.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class BloodAddiction() : CardModel(1, CardType.Skill, CardRarity.Rare, TargetType.Self, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<StrengthPower>()];
    /// <summary>
    /// "HpLoss" is a plain named var, and the Strength var is reached through the typed
    /// DynamicVars.Strength accessor.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("HpLoss", 3),
        new PowerVar<StrengthPower>(2m)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The self-damage is flagged Unblockable and Unpowered, with the owner as its own source.
        // It is awaited before the Strength is applied.
        await CreatureCmd.Damage(choiceContext, Owner.Creature, DynamicVars["HpLoss"].IntValue, ValueProp.Unblockable | ValueProp.Unpowered, Owner.Creature);
        await PowerCmd.Apply<StrengthPower>(Owner.Creature, DynamicVars.Strength.BaseValue, Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        // Strength goes from 2 to 3. The HP loss stays at 3.
        DynamicVars.Strength.UpgradeValueBy(1m);
    }
}
