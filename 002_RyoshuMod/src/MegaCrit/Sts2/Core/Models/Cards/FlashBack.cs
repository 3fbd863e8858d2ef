/*
 * An attack card that damages one enemy with a slash effect and a randomly chosen short attack
 * animation. It then lets the player select a card to erase from the discard pile. Finally it
 * moves randomly picked discard-pile cards into the hand. Upgrading raises only the damage, from
 * 11 to 15; the erase count and the number of returned cards stay at 1.
 */
using System.Collections.Generic;
using System.Linq;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Extensions;
using MegaCrit.Sts2.Core.Factories;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Hooks;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Rooms;
using MegaCrit.Sts2.Core.Nodes.Vfx;
using MegaCrit.Sts2.Core.Saves;
using MegaCrit.Sts2.Core.Settings;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Vfx;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class FlashBack()
    : CardModel(1, CardType.Attack, CardRarity.Rare, TargetType.AnyEnemy, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<ErasePower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(11, ValueProp.Move),
        new PowerVar<ErasePower>(1),
        new DynamicVar("CardNum", 1)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Throws before any visual or damage step if the play has no target, because the effect
        // and the attack both use it.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        NCombatRoom.Instance?.CombatVfxContainer.AddChildSafely(NThinSliceVfx.Create(cardPlay.Target));
        var attackAnimDelay = Owner.Character.AttackAnimDelay;
        // The Fast setting lengthens the delay by 0.2. For example, a base delay of 0.3 becomes
        // 0.5 before it reaches WithAttackerAnim.
        if (SaveManager.Instance.PrefsSave.FastMode == FastModeType.Fast) attackAnimDelay += 0.2f;
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .WithAttackerAnim(RyoshuCombatHelper.GetRandomShortAttackAnim(Owner), attackAnimDelay)
            .WithHitFx("vfx/vfx_attack_slash", null, "slash_attack.mp3")
            .Execute(choiceContext);
        await RyoshuCombatHelper.Erase(choiceContext, Owner, DynamicVars["ErasePower"].IntValue, RyoshuCombatHelper.EraseSource.DiscardPile, RyoshuCombatHelper.EraseMode.Select);
        // The random pick reads the discard pile only after the erase step has finished, so it
        // sees whatever that step left there. It uses the combat card-selection RNG from the run
        // state.
        var toHand = PileType.Discard.GetPile(Owner).Cards.TakeRandom(DynamicVars["CardNum"].IntValue, Owner.RunState.Rng.CombatCardSelection);
        foreach (var card in toHand)
        {
            // Each chosen card is added to the hand one at a time, awaiting each move before the
            // next.
            await CardPileCmd.Add(card, PileType.Hand);
        }
    }

    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(4m);
    }
}
