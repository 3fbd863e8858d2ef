/*
 * Defines a one-cost uncommon attack that hits a chosen enemy for 8 and applies 1 Vulnerable when
 * the card played before it was a skill. The same skill-before idea, checked against the combat
 * history, makes the card glow gold in hand, and upgrading raises both numbers.
 */
using System.Linq;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Combat.History.Entries;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.ValueProps;

namespace RyoshuMod;

public sealed class DestoryJoint : CardModel
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => new IHoverTip[]
    {
        HoverTipFactory.FromPower<VulnerablePower>()
    };

    /// <summary>
    /// The glow uses the local history check below, not the helper that OnPlay asks, so the two are
    /// separate reads of the previous card.
    /// </summary>
    protected override bool ShouldGlowGoldInternal => WasLastCardPlayedSkill;

    protected override IEnumerable<DynamicVar> CanonicalVars => new DynamicVar[]
    {
        new DamageVar(8, ValueProp.Move),
        new DynamicVar("VulnerablePower", 1m), 
    };

    public DestoryJoint() : base(1, CardType.Attack, CardRarity.Uncommon, TargetType.AnyEnemy)
    {
    }
    
    private bool WasLastCardPlayedSkill
    {
        get
        {
            // Takes the latest card play started this turn by the same owner, skipping this card
            // itself; with no such play the result is false, so the first card of a turn never
            // glows.
            CardPlayStartedEntry? cardPlayStartedEntry = CombatManager.Instance.History.CardPlaysStarted.LastOrDefault(e => e.CardPlay.Card.Owner == this.Owner && e.HappenedThisTurn(this.CombatState) && e.CardPlay.Card != this);
            return cardPlayStartedEntry != null && cardPlayStartedEntry.CardPlay.Card.Type == CardType.Skill;
        }
    }
    
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        // Damage comes from the base value of the Damage var: 8, or 10 once upgraded.
        await DamageCmd.Attack(this.DynamicVars.Damage.BaseValue).FromCard(this).Targeting(cardPlay.Target).WithHitFx("vfx/vfx_attack_blunt").WithAttackerAnim(RyoshuCombatHelper.GetRandomShortAttackAnim(Owner), 0.2f).Execute(choiceContext);
        
        // The Vulnerable bonus is decided only after the hit has resolved.
        if (RyoshuCardHelper.GetPreviousPlayedCardType(this) == CardType.Skill)
        {
            await PowerCmd.Apply<VulnerablePower>(cardPlay.Target, DynamicVars["VulnerablePower"].IntValue, Owner.Creature, this);
        }
    }

    protected override void OnUpgrade()
    {
        // After upgrade the card deals 10 damage and applies 2 Vulnerable.
        this.DynamicVars.Damage.UpgradeValueBy(2M);
        this.DynamicVars["VulnerablePower"].UpgradeValueBy(1m);
    }
}
