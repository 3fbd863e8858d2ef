/// <summary>
/// Data-driven checks of Ryoshu's memory cards as plain and upgraded copies. Each row gives the
/// card, a setup string of host commands joined by semicolons, the expected changes for the plain
/// copy and then for the upgraded copy, and an optional chooseAll flag; rows are handed unchanged
/// to Check from the RyoshuCardTest base. Expected changes are space-separated tokens such as
/// "energy+1", "Muga+3", "e0.hp-6" or a bare "exhausted". One hand-written fact backs the
/// ContemptAwe row by reading the dummy directly.
/// </summary>
public class RyoshuMemoryCardTests : RyoshuCardTest
{
    /// <summary>
    /// Setup runs before the card is played, so rows such as "card Soda;play Soda" or "play
    /// RyoshuDefend" put the combat into the state the card reacts to. The same card can appear in
    /// two rows with different setups, as IngeniousIdea does: after a Defend neither version costs
    /// energy, while after a Strike both show "energy-1". chooseAll is true only for LoseMemory and
    /// UnwillingToPart.
    /// </summary>
    [Theory]
    [InlineData("Bizarre", "power BleedPower 100 1;end", "draw-1 exhaust+1 Muga+3 e0.hp-6", "energy+1 draw-1 exhaust+1 Muga+3 e0.hp-6")]
    [InlineData("CeremonyMaterial", "", "hp-4 energy+2 exhausted", "hp-2 energy+2 exhausted")]
    [InlineData("Emptiness", "", "draw-2 exhaust+2 Muga+6", "draw-3 exhaust+3 Muga+9")]
    [InlineData("EraseMe", "end", "discard-3 exhaust+3 Muga+9", "discard-5 exhaust+5 Muga+15")]
    [InlineData("EraseMemory", "", "energy+1 hand+1 draw-2 exhaust+1 Muga+3", "energy+1 hand+2 draw-3 exhaust+1 Muga+3")]
    [InlineData("HeartToHeart", "", "energy+1 hand-1 exhaust+1 Muga+3", "energy+2 hand-1 exhaust+1 Muga+3")]
    [InlineData("InfiniteSpace", "end", "energy-1 discard-5 exhaust+5 Muga+15 exhausted", "discard-5 exhaust+5 Muga+15 exhausted")]
    [InlineData("IngeniousIdea", "play RyoshuDefend", "hand+3 draw-3", "hand+4 draw-4")]
    [InlineData("IngeniousIdea", "play RyoshuStrike", "energy-1 hand+3 draw-3", "energy-1 hand+4 draw-4")]
    [InlineData("LoseMemory", "", "block+4 hand-2 exhaust+2 Muga+6", "block+4 hand-3 exhaust+3 Muga+9", true)]
    [InlineData("MemorySurge", "card RedEyes;play RedEyes;card Soda;play Soda", "hand+2 draw-2 discard+1 exhaust-1 Poise+20 exhausted", "energy+1 hand+2 draw-2 discard+1 exhaust-1 Poise+20 exhausted")]
    [InlineData("MentalBarriers", "play RyoshuDefend", "block+7 discard-1 exhaust+1 Muga+3", "block+10 discard-1 exhaust+1 Muga+3")]
    [InlineData("PainfulRecall", "card Soda;play Soda", "energy+1 hand+2 draw-2 e0.hp-8", "energy+1 hand+2 draw-2 e0.hp-11")]
    [InlineData("PresevingMemories", "", "block+5 draw-1 exhaust+1 Muga+3", "block+8 draw-1 exhaust+1 Muga+3")]
    [InlineData("ReclaimMemory", "card Soda;play Soda", "energy+1 hand+2 draw-2", "energy+2 hand+2 draw-2")]
    [InlineData("ReviewToRefresh", "", "energy-1 ReviewToRefresh+1", "ReviewToRefresh+1")]
    [InlineData("RevolvingLantern", "card RedEyes;play RedEyes;card RedEyes;play RedEyes;card RedEyes;play RedEyes", "energy-1 discard+1 exhaust-1 Poise+40 exhausted", "energy-1 discard+2 exhaust-2 Poise+60 exhausted")]
    [InlineData("RewriteDestiny", "", "energy-2 RewriteDestiny+1", "energy-1 RewriteDestiny+1")]
    [InlineData("SacrificeMemory", "", "draw-1 exhaust+1 Muga+3", "hand+1 draw-2 exhaust+1 Muga+3")]
    [InlineData("ShortMemory", "play RyoshuDefend", "energy+1 hand+1 draw-1 discard-1 exhaust+1 Muga+3", "energy+1 hand+2 draw-2 discard-1 exhaust+1 Muga+3")]
    [InlineData("SuddenMind", "", "energy+1 hand+1 draw-2 exhaust+1 Muga+3", "energy+1 hand+2 draw-3 exhaust+1 Muga+3")]
    [InlineData("ThoughtStream", "", "hand+1 draw-2 exhaust+1 Muga+3", "hand+2 draw-3 exhaust+1 Muga+3")]
    [InlineData("ThoughtsOnNight", "card Soda;play Soda", "block+4 energy+1 hand+2 draw-2", "block+7 energy+1 hand+2 draw-2")]
    [InlineData("UnwillingToPart", "card RyoshuDefend;play RyoshuDefend;card RyoshuDefend;play RyoshuDefend", "energy-1 hand+1 discard-1", "energy-1 hand+2 discard-2", true)]
    [InlineData("VoidBarrier", "", "block+6 draw-1 exhaust+1 Muga+3", "block+9 draw-1 exhaust+1 Muga+3")]
    [InlineData("WeepInGrief", "card Soda;play Soda", "block+8 energy+1 hand+2 draw-2", "block+11 energy+1 hand+2 draw-2")]
    [InlineData("BlindObsession", "", "e0.hp-24 exhausted", "e0.hp-33 exhausted")]
    [InlineData("ContemptAwe", "", "e0.hp-15 e0.Vulnerable+3 exhausted", "e0.hp-20 e0.Vulnerable+3 exhausted")]
    [InlineData("FourthMatchFlame", "", "e0.hp-20 e0.Bleed+5 exhausted", "e0.hp-26 e0.Bleed+5 exhausted")]
    [InlineData("GreatTrichiliocosm", "", "exhausted", "Poise+10 exhausted")]
    [InlineData("RedEyes", "", "Poise+20 exhausted", "Poise+30 exhausted")]
    [InlineData("Soda", "", "energy+2 hand+2 draw-2 exhausted", "energy+2 hand+3 draw-3 exhausted")]
    [InlineData("Thoracalgia", "", "e0.Bleed+10 e0.Trauma+1 exhausted", "e0.Bleed+15 e0.Trauma+1 exhausted")]
    public void CardDoesItsRowAndMoreUpgraded(string card, string setup, string plain, string upgraded, bool chooseAll = false) => Check(card, setup, plain, upgraded, chooseAll);

    /// <summary>
    /// The ContemptAwe row expects "e0.hp-15 e0.Vulnerable+3" for the plain card; this fact sets up
    /// a different fight and expects the same damage with no Vulnerable at all.
    /// </summary>
    [Fact]
    public void ContemptAweGivesNoVulnerableToATargetThatWontAttack()
    {
        // Fight runs "combat 1 100 0" and then sets energy to 50; the trailing "0" is the only
        // difference from an ordinary fight, and it is the condition the test name points to.
        Fight(100, "0");
        Do("card ContemptAwe", "play ContemptAwe 0");
        // Lost is MaxHp minus CurrentHp, so 15 here matches the plain row's "e0.hp-15". The
        // difference lies only in the Vulnerable amount, 0 instead of 3.
        Assert.Equal((15, 0), (Lost(Dummy), Of<MegaCrit.Sts2.Core.Models.Powers.VulnerablePower>(Dummy)));
    }
}
