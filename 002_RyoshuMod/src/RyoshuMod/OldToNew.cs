/*
 * Defines a one-cost common skill that plays the cast animation, lets the player Erase one chosen
 * card from the draw pile, then draws two cards, or three once upgraded. Erasing comes before
 * drawing, so the draw comes from what is left of the pile.
 */
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.ValueProps;

namespace RyoshuMod;

public sealed class OldToNew : RyoshuCard
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromPower<ErasePower>()
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("ErasePower", 1M), //从抽牌堆选择消除的牌数
        new DynamicVar("CardNum",2M), //抽到的牌数
    ];

    public OldToNew() : base(1, CardType.Skill, CardRarity.Common, TargetType.Self)
    {
    }
    
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature!, "Cast", Owner.Character.CastAnimDelay);
        // In Select mode the player chooses which draw-pile card to Erase; the count comes from
        // the "ErasePower" var, 1.
        await RyoshuCombatHelper.Erase(
            choiceContext,
            Owner,
            DynamicVars["ErasePower"].IntValue,
            RyoshuCombatHelper.EraseSource.DrawPile,
            RyoshuCombatHelper.EraseMode.Select);
        
        // The draw count is the base value of "CardNum": 2, and 3 after upgrade.
        await CardPileCmd.Draw(choiceContext,DynamicVars["CardNum"].BaseValue,Owner);
    }

    protected override void OnUpgrade()
    {
        this.DynamicVars["CardNum"].UpgradeValueBy(1M);
    }
}
