/*
 * On entering a combat room, flashes and gives the owner Poise through
 * RyoshuCombatHelper.GainPoisePower. The amount is 20, from CanonicalVars. Rooms that are not
 * combat rooms do nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Relics;

public sealed class Nebulizer() : RyoshuRelic("nebulizer")
{
    public override RelicRarity Rarity => RelicRarity.Common;

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new PowerVar<PoisePower>(20)
    ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromPower<PoisePower>()
    ];
    public override async Task AfterRoomEntered(Rooms.AbstractRoom room)
    {
        if (room is not Rooms.CombatRoom)
        {
            return;
        }

        Flash();
        // The value is read under the key PoisePower, which is the only entry in CanonicalVars.
        await RyoshuCombatHelper.GainPoisePower(
            Owner,
            DynamicVars["PoisePower"].IntValue,
            null);
    }
}
