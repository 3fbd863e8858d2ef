/*
 * Ryoshu's basic Defend card: a 1-cost, self-targeted Skill tagged Defend that plays the cast
 * animation and then grants block.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.ValueProps;

namespace RyoshuMod;

public sealed class RyoshuDefend : RyoshuCard
{
    public override bool GainsBlock => true;

    protected override HashSet<CardTag> CanonicalTags => new()
    {
        CardTag.Defend
    };

    protected override IEnumerable<DynamicVar> CanonicalVars => new DynamicVar[]
    {
        new BlockVar(5m, ValueProp.Move)
    };

    public RyoshuDefend()
        : base(1, CardType.Skill, CardRarity.Basic, TargetType.Self, true)
    {
    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The animation is awaited with the character's cast delay before any block is gained.
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
    }

    protected override void OnUpgrade()
    {
        // The base block of 5 becomes 8 after upgrade.
        DynamicVars.Block.UpgradeValueBy(3m);
    }
}
