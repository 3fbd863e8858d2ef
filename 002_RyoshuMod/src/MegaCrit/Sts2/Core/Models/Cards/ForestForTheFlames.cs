/*
 * A curse card carrying the Unplayable keyword, whose play handler shows an effect on its owner's
 * creature and grants energy. Upgrading raises the energy from 4 to 6.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.Rooms;
using MegaCrit.Sts2.Core.Nodes.Vfx.Cards;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class ForestForTheFlames() : CardModel(0, CardType.Skill, CardRarity.Curse, TargetType.Self, true)
{
    protected override IEnumerable<DynamicVar> CanonicalVars => [new EnergyVar(4)];
    public override IEnumerable<CardKeyword> CanonicalKeywords => [CardKeyword.Unplayable];
    /// <summary>
    /// The energy hover tip accompanies the energy amount that the EnergyVar supplies to the card.
    /// </summary>
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [EnergyHoverTip];
    
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The null-conditional skips the visual when no combat room instance exists, while the
        // energy gain below still runs.
        NCombatRoom.Instance?.CombatVfxContainer.AddChildSafely(NHellraiserVfx.Create(Owner.Creature));
        await PlayerCmd.GainEnergy(DynamicVars.Energy.BaseValue, Owner);
    }

    protected override void OnUpgrade()
    {
        DynamicVars.Energy.UpgradeValueBy(2m);
    }
}
