/*
 * A skill that, after a cast animation, puts Cards new Determination cards on top of the owner's
 * hand, one at a time.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class EmbraceDetermination() : CardModel(1, CardType.Skill, CardRarity.Uncommon, TargetType.Self, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromCard<Determination>()];
    protected override IEnumerable<DynamicVar> CanonicalVars => [new CardsVar(2)];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The count is read from the var on each check. With the base value of 2 the loop runs
        // twice, and it runs three times once upgraded.
        for (int i = 0; i < DynamicVars.Cards.IntValue; i++)
        {
            // Each iteration creates its own Determination instance rather than reusing one.
            await CardPileCmd.AddGeneratedCardToCombat(Owner.Creature.CombatState.CreateCard<Determination>(Owner), PileType.Hand, true, CardPilePosition.Top);
        }
    }

    protected override void OnUpgrade()
    {
        // Cards 2 becomes 3.
        DynamicVars.Cards.UpgradeValueBy(1m);
    }
}
