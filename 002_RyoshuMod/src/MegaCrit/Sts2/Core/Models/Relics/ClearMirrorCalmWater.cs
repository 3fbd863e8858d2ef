/*
 * Defines a rare relic that grants its owner 3 Poise through RyoshuCombatHelper at the start of
 * each of that player's turns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class ClearMirrorCalmWater() : RyoshuRelic("clearmirrorcalmwater")
{
    public override RelicRarity Rarity => RelicRarity.Rare;

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new PowerVar<PoisePower>(3)
    ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromPower<PoisePower>()
    ];

    public override async Task AfterPlayerTurnStart(PlayerChoiceContext choiceContext, Player player)
    {
        // Turn starts of other players are ignored, so the relic acts only on its own owner's
        // turn.
        if (player != Owner)
        {
            return;
        }

        Flash();
        // A null source is passed because no card is involved.
        await RyoshuCombatHelper.GainPoisePower(Owner, DynamicVars["PoisePower"].IntValue, null);
    }
}
