/*
 * Defines a colorless-styled card pool titled "ego" that holds a fixed list of eight cards, each
 * fetched from ModelDb. The title, energy color, frame material and grey deck-entry color set how
 * these cards are shown, and IsColorless marks the pool as colorless.
 */
using Godot;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;

namespace RyoshuMod;

public sealed class EgoCardPool : CardPoolModel
{
    public override string Title => "ego";
    public override string EnergyColorName => "colorless";
    public override string CardFrameMaterialPath => "card_frame_colorless";
    public override Color DeckEntryCardColor => new Color("A3A3A3FF");
    public override bool IsColorless => true;

    protected override CardModel[] GenerateAllCards()
    {
        return new CardModel[]
        {
            ModelDb.Card<ForestForTheFlames>(),
            ModelDb.Card<Soda>(),
            ModelDb.Card<FourthMatchFlame>(),
            ModelDb.Card<BlindObsession>(),
            ModelDb.Card<Thoracalgia>(),
            ModelDb.Card<RedEyes>(),
            ModelDb.Card<ContemptAwe>(),
            ModelDb.Card<GreatTrichiliocosm>()
        };
    }
}
