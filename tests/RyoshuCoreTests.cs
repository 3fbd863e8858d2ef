/*
 * Tests of the Ryoshu character mod through the host. They check that the mod loads and registers
 * its character and event relic, what a new run holds, and how its cards, powers and relics change
 * combat. Tests run commands with Do, expect refusals with Fails, and read the player, hand, piles
 * and powers through RyoshuTest's helpers. "combat N H" fights N dummies of H HP, optionally as an
 * elite.
 */
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Models.RelicPools;
using MegaCrit.Sts2.Core.Models.Relics;
using RyoshuMod;

public class RyoshuCoreTests : RyoshuTest
{
    [Fact]
    public void LoadAppliesEveryPatchAndJoinsTheGame()
    {
        // The patch count is pinned here, so adding or removing a Harmony patch in the mod means
        // changing this string.
        Assert.Contains("[INFO] [Ryoshu] Harmony patches: 33 applied, 0 failed.", Log.Lines);
        Assert.Contains(ModelDb.AllCharacters, c => c is Ryoshu);
        Assert.Contains(ModelDb.RelicPool<EventRelicPool>().AllRelics, r => r is TianshaStarBladeArayashiki);
    }

    [Fact]
    public void RunAsRyoshuHasHerHpGoldDeckAndRelic()
    {
        Assert.Equal((75, 99, 12), (Me.Creature.CurrentHp, Me.Gold, Me.Deck.Cards.Count));
        Assert.Equal(5, Me.Deck.Cards.Count(c => c is RyoshuStrike));
        Assert.IsType<TianshaStarBladeArayashiki>(Assert.Single(Me.Relics));
        var ch = Me.Character;
        Assert.Equal((typeof(RyoshuCardPool), typeof(RyoshuRelicPool), typeof(RyoshuPotionPool)), (ch.CardPool.GetType(), ch.RelicPool.GetType(), ch.PotionPool.GetType()));
        Fight();
        Do("play RyoshuDefend", "play RyoshuStrike");
        // Defend plays the cast animation between idle loops. The fourth entry only has to start
        // with "attack", so any attack variant passes.
        Assert.Equal(["idle_loop", "cast", "idle_loop"], Me.Creature.Animator!.Sprite.GetAnimationState().Played.Take(3));
        Assert.StartsWith("attack", Me.Creature.Animator.Sprite.GetAnimationState().Played[3]);
    }

    [Fact]
    public void CombatTurnsDrawFiveGiveThreeEnergyAndDummiesAttack()
    {
        Do("combat 2 30");
        // The draw pile of 7 is the 12-card deck less the 5 cards drawn, and Defend costs 1 of the
        // 3 energy.
        Assert.Equal((5, 3, 7), (Hand.Count, Me.Energy, Pile(PileType.Draw).Count));
        Do("play RyoshuDefend");
        Assert.Equal(2, Me.Energy);
        Do("end");
        Assert.Equal(12 - 5, Lost(Me.Creature));
        // Block is back to 0 in round 2 and the hand is refilled to 5.
        Assert.Equal((0, 2, 5), (Me.Creature.Block, CombatManager.Instance.State!.RoundNumber, Hand.Count));
        Fails("play RyoshuStrike 5");
    }

    [Fact]
    public void StrikeDefendAndDestoryJointUpgraded()
    {
        Fight();
        // Each added card goes to index 5, after the five in hand, and is upgraded and played from
        // there. Playing it brings the hand back to five for the next card.
        Do("card RyoshuStrike", "upgrade 5", "play 5", "card RyoshuDefend", "upgrade 5", "play 5", "card DestoryJoint", "upgrade 5", "play 5");
        Assert.Equal((9 + 10, 8, 2), (Lost(Dummy), Me.Creature.Block, Of<VulnerablePower>(Dummy)));
    }

    [Fact]
    public void FlashBackAndForeseeEraseAChosenCard()
    {
        Fight();
        // After two Defends, 3 cards remain, so FlashBack is added at index 3; choosing option 0
        // puts one card in the exhaust pile.
        Do("play RyoshuDefend", "play RyoshuDefend", "card FlashBack", "upgrade 3", "play FlashBack", "choose 0");
        Assert.Equal((15, 4, 1), (Lost(Dummy), Hand.Count, Pile(PileType.Exhaust).Count));
        Do("card Foresee", "upgrade 4", "play Foresee", "choose 0");
        Assert.Equal((24, 6, 6), (Lost(Dummy), Hand.Count, Of<MugaPower>(Me.Creature)));
    }

    [Fact]
    public void SkillsGainBlockPoiseAndEraseThenDraw()
    {
        Fight();
        // Choosing two cards for ForgottenBone leaves 3 in hand, which is why FogFilled is added
        // and upgraded at index 3.
        Do("card ForgottenBone", "upgrade 5", "play 5", "choose 0 1", "card FogFilled", "upgrade 3", "play 3");
        Assert.Equal((16, 7, 5, 6), (Me.Creature.Block, Of<PoisePower>(Me.Creature), Hand.Count, Of<MugaPower>(Me.Creature)));
        Do("card Faded", "upgrade 5", "play 5", "card OldToNew", "upgrade 7", "play 7", "choose 0");
        Assert.Equal((10, 12), (Hand.Count, Of<MugaPower>(Me.Creature)));
        Do("card StoreMemory", "upgrade 10");
        var exhausted = Pile(PileType.Exhaust).Count;
        // With 10 cards in hand, StoreMemory lands at index 10 and costs 0 once upgraded. The
        // exhaust pile then grows by 11, matching the ten other cards plus StoreMemory itself.
        Assert.Equal(0, Hand[10].EnergyCost.Current);
        Do("play StoreMemory");
        Assert.Equal(exhausted + 10 + 1, Pile(PileType.Exhaust).Count);
    }

    [Fact]
    public void DeepBreathAndCriticalRhythmApplyTheirPowers()
    {
        Fight();
        Do("card DeepBreath", "upgrade 5", "play 5", "card CriticalRhythm", "upgrade 5");
        // The upgraded CriticalRhythm costs 0.
        Assert.Equal(0, Hand[5].EnergyCost.Current);
        Do("play 5");
        Assert.Equal((50, 2), (Of<DeepBreathPower>(Me.Creature), Of<CriticalRhythmPower>(Me.Creature)));
    }

    [Fact]
    public void ForestForTheFlamesIsUnplayableButRecalledItGivesEnergy()
    {
        Fight();
        Do("card ForestForTheFlames", "upgrade 5");
        Fails("play ForestForTheFlames");
        Do("card ForgottenBone", "play ForgottenBone", "choose 5", "power ReviewToRefreshPower 1", "card ReclaimMemory", "play ReclaimMemory");
        // Energy is read just before the choice, so the +6 is exactly what choosing brings. The
        // card is then found in the exhaust pile without the Exhaust keyword.
        var energy = Me.Energy;
        Do("choose 0");
        Assert.Equal(energy + 6, Me.Energy);
        Assert.DoesNotContain(Pile(PileType.Exhaust).Single(c => c is ForestForTheFlames).Keywords, k => k == CardKeyword.Exhaust);
    }

    [Fact]
    public void APlayedPowerCardLeavesThePiles()
    {
        Fight();
        Do("card PungentSmell");
        var card = Hand[^1];
        Do("play PungentSmell", "end");
        // After it is played and the turn ends, the power card is in none of the four piles.
        Assert.DoesNotContain(new[] { PileType.Hand, PileType.Draw, PileType.Discard, PileType.Exhaust }, t => Pile(t).Contains(card));
    }

    [Fact]
    public void PoiseFrom20CritsThenHalvesAndTellsCriticalRhythm()
    {
        Fight();
        Do("power PoisePower 25", "power DeepBreathPower 25", "power PungentSmellPower 10", "power CriticalRhythmPower 2", "play RyoshuStrike");
        // Poise 25 is at least 20, so the first strike deals 16 and Poise drops to 25 / 2 = 12 by
        // integer halving. The second strike, at Poise 12, adds only 22 - 16 = 6 and leaves Poise
        // at 12.
        Assert.Equal((16, 12, 6), (Lost(Dummy), Of<PoisePower>(Me.Creature), Hand.Count));
        Do("play RyoshuStrike");
        Assert.Equal((22, 12), (Lost(Dummy), Of<PoisePower>(Me.Creature)));
    }

    [Fact]
    public void BleedHurtsTheAttackerOncePerHemorrhageAndTraumaAddsHalf()
    {
        Fight();
        Do("power BleedPower 5 0", "power TraumaPower 1 0", "power HemorrhagePower 1", "play RyoshuStrike", "end");
        // The first turn costs the dummy 6 + 8 + 6 = 20 HP and Bleed falls from 5 to 3. With
        // PreventHemostasisPower, the next end costs 5 + 5 more and Bleed stays at 3.
        Assert.Equal((6 + 8 + 6, 3), (Lost(Dummy), Of<BleedPower>(Dummy)));
        Do("power PreventHemostasisPower 1 0", "end");
        Assert.Equal((20 + 5 + 5, 3), (Lost(Dummy), Of<BleedPower>(Dummy)));
    }

    [Fact]
    public void MugaScalesDamageAndCardGainsAndOffersEgoOnce()
    {
        Fight();
        Do("power MugaPower 10", "play RyoshuStrike", "card FogFilled", "play FogFilled", "card OpenWound", "play OpenWound", "end");
        // Each expected value is written as a base plus or minus a change: 7 + 6 HP lost by the
        // dummy, Poise 5 + 2, Bleed 6 - 1.
        Assert.Equal((7 + 6, 5 + 2, 6 - 1, 5), (Lost(Dummy), Of<PoisePower>(Me.Creature), Of<BleedPower>(Dummy), Lost(Me.Creature)));
        // "choose 1-1" asks for exactly one pick. Option 2 adds a 0-cost Curse-rarity card to the
        // hand, and the following end offers nothing, so the offer comes only once.
        Assert.Contains("choose 1-1", Do("power MugaPower 21", "end"));
        Do("choose 2");
        Assert.Equal(0, Hand[^1].EnergyCost.Current);
        Assert.Equal(CardRarity.Curse, Hand[^1].Rarity);
        Assert.DoesNotContain("choose 1-1", Do("end"));
    }

    [Fact]
    public void TyphoonAddsAHitThisTurnAndRewriteDestinyReplays()
    {
        Fight();
        Do("card Typhoon", "play Typhoon", "play RyoshuStrike");
        Assert.Equal(12, Lost(Dummy));
        Do("power RewriteDestinyPower 1", "end");
        // MultiAttackPower is gone after the turn ends. RewriteDestiny leaves exactly one hand
        // card with a replay count of 1, SacrificeMemory, whose play then asks for two choices.
        Assert.False(Me.Creature.HasPower<MultiAttackPower>());
        Assert.IsType<SacrificeMemory>(Assert.Single(Hand, c => c.BaseReplayCount == 1));
        Do("play SacrificeMemory", "choose 0", "choose 0");
        Assert.Equal((2, 4), (Pile(PileType.Exhaust).Count, Hand.Count));
    }

    [Fact]
    public void GreatTrichiliocosmGivesAnExtraTurnOnce()
    {
        Fight();
        Do("card GreatTrichiliocosm", "upgrade 5", "play GreatTrichiliocosm", "end");
        // The first end costs no HP yet still reaches round 2 with Poise 10. The second end costs
        // 6, so the extra turn is granted only once.
        Assert.Equal((0, 2, 10), (Lost(Me.Creature), CombatManager.Instance.State!.RoundNumber, Of<PoisePower>(Me.Creature)));
        Do("end");
        Assert.Equal(6, Lost(Me.Creature));
    }

    [Fact]
    public void TurnStartRelicsTrigger()
    {
        // The relics are obtained before Fight, so their turn-start effects apply to the first
        // turn checked below.
        Do("relic Ampule", "relic ClearMirrorCalmWater", "relic Nebulizer", "relic Prescript", "relic RedStainedGossypium", "relic WoundClerid");
        Fight();
        Assert.Equal((8, 23, 6, 5), (Me.Creature.Block, Of<PoisePower>(Me.Creature), Hand.Count, Of<BleedPower>(Dummy)));
        Assert.IsType<Determination>(Hand[^1]);
    }

    [Fact]
    public void MugaRelicsTrigger()
    {
        Do("relic DihuiStarBlade", "relic Laevatain", "relic Veil");
        Fight();
        Do("power MugaPower 10", "power MugaPower 1");
        Assert.Equal((51, 4, 1, 4), (Me.Energy, Of<PoisePower>(Me.Creature), Of<StrengthPower>(Me.Creature), Me.Creature.Block));
        Do("relic TouchOfOrobas", "power MugaPower 1");
        Assert.IsType<TianshaStarBladeWound>(Me.Relics[0]);
        // TouchOfOrobas replaces the starting relic at Relics[0] with TianshaStarBladeWound. The
        // next Muga gain then adds 3 energy over the 51 checked before.
        Assert.Equal(51 + 3, Me.Energy);
    }

    [Fact]
    public void SmokesAndWiresShrinksBleedingAttackers()
    {
        Do("relic SmokesAndWires");
        Fight();
        Do("power BleedPower 1 0", "end");
        Assert.Equal(4, Lost(Me.Creature));
    }

    [Fact]
    public void SealedSwordBecomesLaevatainAfterTwoEliteWins()
    {
        // Each fight is against a single 5-HP dummy. Only elite wins count, so after one normal
        // and one elite fight the relic holds 1.
        Do("relic SealedSword", "combat 1 5", "card BlindObsession", "play BlindObsession", "combat 1 5 elite", "card BlindObsession", "play BlindObsession");
        Assert.Equal(1, Me.Relics.OfType<SealedSword>().Single().ElitesDefeated);
        Do("combat 1 5 elite", "card BlindObsession", "play BlindObsession");
        // The second elite win turns SealedSword into Laevatain at Relics[1], behind the starting
        // relic.
        Assert.IsType<Laevatain>(Me.Relics[1]);
    }
}
