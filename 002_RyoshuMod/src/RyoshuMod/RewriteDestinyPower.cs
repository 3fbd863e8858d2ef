/*
 * At the start of the owner's turn, it picks a random card from the hand Amount times with the
 * combat card-selection RNG and raises that card's BaseReplayCount by one each time. The same card
 * can be picked again, so it can gain several replays. An empty hand skips the whole step.
 */
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Entities.Powers;

namespace RyoshuMod;

public sealed class RewriteDestinyPower : PowerModel
{
    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Counter;

    public override async Task AfterPlayerTurnStart(PlayerChoiceContext choiceContext, Player player)
    {
        if (player != Owner.Player) return;

        var pile = PileType.Hand.GetPile(Owner.Player);
        if (pile.Cards.Count == 0) return;

        for (int i = 0; i < Amount; i++)
        {
            var card = Owner.Player.RunState.Rng.CombatCardSelection.NextItem(pile.Cards);
            if (card != null)
            {
                card.BaseReplayCount++;
            }
        }
    }
}
