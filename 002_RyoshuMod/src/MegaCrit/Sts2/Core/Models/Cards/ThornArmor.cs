/*
 * Defines a two-cost uncommon skill that gives its owner Block and then applies Bleed to every
 * hittable enemy. GainsBlock returns true because the card grants Block.
 */
using System.Collections.Generic;
using System.Linq;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;
using RyoshuMod;

namespace MegaCrit.Sts2.Core.Models.Cards;

public sealed class ThornArmor() : CardModel(2, CardType.Skill, CardRarity.Uncommon, TargetType.Self, true)
{
    public override bool GainsBlock => true;
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromPower<BleedPower>()];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new BlockVar(12m, ValueProp.Move),
        new PowerVar<BleedPower>(2)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The BlockVar itself is passed along with this card play. Block is 12, or 16 upgraded.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
        // The hittable list is copied first, so each enemy present at this point gets 2 Bleed even
        // if the live list changes mid-loop. With no hittable enemies, only the Block is gained.
        foreach (var enemy in Owner.Creature.CombatState.HittableEnemies.ToList())
        {
            await PowerCmd.Apply<BleedPower>(enemy, DynamicVars["BleedPower"].IntValue, Owner.Creature, this);
        }
    }

    protected override void OnUpgrade()
    {
        DynamicVars.Block.UpgradeValueBy(4m);
    }
}
