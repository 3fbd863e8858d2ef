/*
 * Base class for the mod's cards: it places each card in RyoshuCardPool and derives every portrait
 * path, beta included, from the card's lowercased Id entry.
 */
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

public abstract class RyoshuCard : CardModel
{
    public override CardPoolModel Pool => ModelDb.CardPool<RyoshuCardPool>();

    /// <summary>
    /// For an Id entry "Foo" this yields ".../card_portraits/ryoshu/foo.png".
    /// </summary>
    public override string PortraitPath => $"res://images/packed/card_portraits/ryoshu/{Id.Entry.ToLower()}.png";
    public override string BetaPortraitPath => PortraitPath;
    public override IEnumerable<string> AllPortraitPaths => new[] { PortraitPath };

    protected RyoshuCard(int canonicalEnergyCost, CardType type, CardRarity rarity, TargetType targetType,
        bool shouldShowInCardLibrary = true)
        : base(canonicalEnergyCost, type, rarity, targetType, shouldShowInCardLibrary)
    {
    }
}
