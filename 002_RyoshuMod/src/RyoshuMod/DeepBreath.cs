/*
 * A one-cost Rare power card that plays a cast animation and then gives its owner DeepBreathPower
 * from the "DeepBreathPower" dynamic var. That value starts at 25, and the upgrade raises it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;

namespace RyoshuMod;

public sealed class DeepBreath : RyoshuCard
{
    protected override IEnumerable<DynamicVar> CanonicalVars =>
        new[] { new PowerVar<DeepBreathPower>(25m) };

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new IHoverTip[]
    {
        HoverTipFactory.FromPower<PoisePower>()
    };

    public DeepBreath() : base(1, CardType.Power, CardRarity.Rare, TargetType.Self, true)
    {
    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The applied amount is the var's base value: 25, or 50 after the upgrade.
        await PowerCmd.Apply<DeepBreathPower>(
            Owner.Creature,
            DynamicVars["DeepBreathPower"].BaseValue,
            Owner.Creature,
            this);
    }

    protected override void OnUpgrade()
    {
        // Raises the applied amount from 25 to 50.
        DynamicVars["DeepBreathPower"].UpgradeValueBy(25m);
    }
}
