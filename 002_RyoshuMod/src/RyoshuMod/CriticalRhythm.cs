/*
 * A one-cost Uncommon power card that plays a cast animation and then gives its owner
 * CriticalRhythmPower with an amount of 2. The upgrade lowers the energy cost and keeps the
 * amount.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;

namespace RyoshuMod;

public sealed class CriticalRhythm : RyoshuCard
{
    protected override IEnumerable<DynamicVar> CanonicalVars =>
        new[] { new DynamicVar("CriticalRhythmPower", 2m) };

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new IHoverTip[]
    {
        HoverTipFactory.FromPower<PoisePower>()
    };

    public CriticalRhythm() : base(1, CardType.Power, CardRarity.Uncommon, TargetType.Self, true)
    {
    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The stack amount comes from the "CriticalRhythmPower" dynamic var, which is 2 as
        // declared above.
        await PowerCmd.Apply<CriticalRhythmPower>(
            Owner.Creature,
            DynamicVars["CriticalRhythmPower"].BaseValue,
            Owner.Creature,
            this);
    }

    protected override void OnUpgrade()
    {
        // Lowers the cost from 1 to 0.
        EnergyCost.UpgradeBy(-1);
    }
}
