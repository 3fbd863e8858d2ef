/*
 * Defines the pool the mod's cards belong to: its title, energy colour name, frame material,
 * deck-list colour and full card list. RyoshuCard.Pool points every card deriving from it at this
 * pool, and the mod's Harmony patches test `Pool is RyoshuCardPool` to decide whether to load the
 * custom portrait textures instead of letting the game's getters answer. GenerateAllCards builds
 * the list by fetching each card model from ModelDb by its type.
 */
using Godot;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;

namespace RyoshuMod;

public sealed class RyoshuCardPool : CardPoolModel
{
    /// <summary>
    /// Lowercase "ryoshu" is the same word used for the portrait folder in RyoshuCard and in the
    /// character select image names.
    /// </summary>
    public override string Title => "ryoshu";
    /// <summary>
    /// The energy colour is chosen by name, reusing "colorless"; IsColorless below is a separate
    /// flag and is set to false.
    /// </summary>
    public override string EnergyColorName => "colorless";
    /// <summary>
    /// The frame material is looked up by this name, reusing "card_frame_curse".
    /// </summary>
    public override string CardFrameMaterialPath => "card_frame_curse";
    /// <summary>
    /// Godot reads this eight-digit hex string as red, green, blue and alpha pairs, so the final FF
    /// makes the deck entry colour fully opaque.
    /// </summary>
    public override Color DeckEntryCardColor => new("585B61FF");
    public override bool IsColorless => false;

    /// <summary>
    /// Returns a new array on each call, in the listed order; a new card class appears in this
    /// pool's list only once a ModelDb.Card entry for it is added here.
    /// </summary>
    protected override CardModel[] GenerateAllCards()
    {
        // One entry names its type in full as MegaCrit.Sts2.Core.Models.Powers.Trauma, which fixes
        // which Trauma type is meant whatever other types of that name are in scope.
        return new CardModel[]
        {
            ModelDb.Card<RyoshuStrike>(),
            ModelDb.Card<RyoshuDefend>(),
            ModelDb.Card<DeepBreath>(),

            ModelDb.Card<SmogForm>(),
            ModelDb.Card<DustWave>(),
            ModelDb.Card<DustExplosion>(),
            ModelDb.Card<Hemorrhage>(),
            ModelDb.Card<BloodBlade>(),
            ModelDb.Card<BloodFeast>(),
            ModelDb.Card<OpenWound>(),
            ModelDb.Card<TearTendons>(),
            ModelDb.Card<BleedingStrike>(),

            ModelDb.Card<Bizarre>(),
            ModelDb.Card<ThoughtStream>(),
            ModelDb.Card<ThoughtsOnNight>(),
            ModelDb.Card<ReviewToRefresh>(),
            ModelDb.Card<MemorySurge>(),
            ModelDb.Card<MentalBarriers>(),
            ModelDb.Card<ReclaimMemory>(),
            ModelDb.Card<SacrificeMemory>(),
            ModelDb.Card<SmokeOfBattle>(),

            ModelDb.Card<Emptiness>(),
            ModelDb.Card<CirculatoryRespiration>(),
            ModelDb.Card<HeartToHeart>(),
            ModelDb.Card<BloodBarrier>(),
            ModelDb.Card<RewriteDestiny>(),

            ModelDb.Card<BloodSheild>(),
            ModelDb.Card<BloodDefend>(),
            ModelDb.Card<BurstForth>(),
            ModelDb.Card<ThornArmor>(),
            ModelDb.Card<ScarletFever>(),
            ModelDb.Card<PreventHemostasis>(),

            ModelDb.Card<BloodDelight>(),
            ModelDb.Card<PungentSmell>(),
            ModelDb.Card<FogFilled>(),
            ModelDb.Card<ForLeisure>(),
            ModelDb.Card<MegaCrit.Sts2.Core.Models.Powers.Trauma>(),
            ModelDb.Card<BreatheIntoAbdomen>(),

            ModelDb.Card<BloodBurning>(),
            ModelDb.Card<SlowCook>(),
            ModelDb.Card<DeepRooted>(),
            ModelDb.Card<Sarcasm>(),
            ModelDb.Card<UnwillingToPart>(),
            
            ModelDb.Card<SuddenMind>(),

            ModelDb.Card<StoreMemory>(),
            ModelDb.Card<RevolvingLantern>(),
            ModelDb.Card<EmbraceDetermination>(),
            ModelDb.Card<PresevingMemories>(),
            ModelDb.Card<InfiniteSpace>(),
            ModelDb.Card<Faded>(),
            ModelDb.Card<OldToNew>(),
            ModelDb.Card<PainfulRecall>(),

            ModelDb.Card<ShortMemory>(),
            ModelDb.Card<Determination>(),
            ModelDb.Card<AirBladeAlpha>(),
            ModelDb.Card<AirBladeBeta>(),
            ModelDb.Card<AirBladeOmega>(),
            ModelDb.Card<AirBladeStrike>(),
            ModelDb.Card<AirBladeUltimate>(),

            ModelDb.Card<BleedingDagger>(),
            ModelDb.Card<BloodAddiction>(),
            ModelDb.Card<BloodFountain>(),
            ModelDb.Card<BloodPhobia>(),
            ModelDb.Card<Boomerang>(),
            ModelDb.Card<BreatheShortly>(),
            ModelDb.Card<BreezeStrike>(),
            ModelDb.Card<CeremonyMaterial>(),
            ModelDb.Card<CoughingUpBlood>(),
            ModelDb.Card<Deboning>(),
            ModelDb.Card<DestoryJoint>(),
            ModelDb.Card<DeterminationStrike>(),
            ModelDb.Card<Dihuixing>(),
            ModelDb.Card<DrinkingBlood>(),
            ModelDb.Card<EraseMe>(),
            ModelDb.Card<FlashBack>(),
            ModelDb.Card<Foresee>(),
            ModelDb.Card<FullOfDetermination>(),
            ModelDb.Card<HoldBreath>(),
            ModelDb.Card<Ilai>(),
            ModelDb.Card<IngeniousIdea>(),
            ModelDb.Card<Laceration>(),
            ModelDb.Card<LoseMemory>(),
            ModelDb.Card<QuadrupleStrike>(),
            ModelDb.Card<RedBladeSlash>(),
            ModelDb.Card<SliceSlash>(),
            ModelDb.Card<SwiftStrike>(),
            ModelDb.Card<Typhoon>(),
            ModelDb.Card<ForestForTheFlames>(),
            ModelDb.Card<Soda>(),
            ModelDb.Card<FourthMatchFlame>(),
            ModelDb.Card<BlindObsession>(),
            ModelDb.Card<Thoracalgia>(),
            ModelDb.Card<RedEyes>(),
            ModelDb.Card<ContemptAwe>(),
            ModelDb.Card<GreatTrichiliocosm>(),
            ModelDb.Card<CriticalRhythm>(),
            ModelDb.Card<DistributeAmpule>(),
            ModelDb.Card<GoodTimes>(),
            ModelDb.Card<EraseMemory>(),
            ModelDb.Card<VoidBarrier>(),
            ModelDb.Card<WindShield>(),
            ModelDb.Card<WeepInGrief>(),
            ModelDb.Card<ForgottenBone>(),
            ModelDb.Card<BloodWave>()
        };
    }
}
