/*
 * A single-target attack deals 6 damage and then may grant the owner 5 Poise through the combat
 * helper. The Poise is granted only when the helper reports that the previously played card was an
 * Attack. Upgrading raises the damage but leaves the Poise amount unchanged.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class AirBladeBeta() : CardModel(1, CardType.Attack, CardRarity.Common, TargetType.AnyEnemy, true)
{
    /// <summary>
    /// Shows the Poise tooltip on the card, because the card can grant that power.
    /// </summary>
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<PoisePower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(6, ValueProp.Move),
        new PowerVar<PoisePower>(5)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .WithHitFx("vfx/vfx_attack_slash")
            .WithAttackerAnim(RyoshuCombatHelper.GetRandomShortAttackAnim(Owner), 0.2f)
            .Execute(choiceContext);
        // This check runs only after this card's own attack has fully resolved. If the previous
        // card type is anything other than Attack, no Poise is gained.
        if (RyoshuCardHelper.GetPreviousPlayedCardType(this) == CardType.Attack)
        {
            // The Poise amount is read by the string key "PoisePower", which must match the
            // PowerVar declared in CanonicalVars. Otherwise the lookup fails.
            await RyoshuCombatHelper.GainPoisePower(Owner, DynamicVars["PoisePower"].IntValue, this);
        }
    }

    protected override void OnUpgrade()
    {
        // Only the damage goes up, from 6 to 9. The Poise stays at 5.
        DynamicVars.Damage.UpgradeValueBy(3m);
    }
}
