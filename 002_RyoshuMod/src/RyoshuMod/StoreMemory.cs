/*
 * Defines a rare skill card that erases, at random, as many hand cards as the hand holds, then
 * draws that many cards. On play it triggers the cast animation, counts the hand, and asks
 * RyoshuCombatHelper.Erase to erase that many random hand cards. It then draws the same count, so
 * the count has to be taken before erasing. The card exhausts, shows the ErasePower tooltip, and
 * its upgrade lowers the energy cost.
 */
namespace RyoshuMod;

using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.Core.Debug;
using MegaCrit.Sts2.Core.Debug.Editor;
using MegaCrit.Sts2.Core.DevConsole;
using MegaCrit.Sts2.Core.Entities.Ascension;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Merchant;
using MegaCrit.Sts2.Core.Entities.Multiplayer;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Potions;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Entities.Rewards;
using MegaCrit.Sts2.Core.Entities.Rooms;
using MegaCrit.Sts2.Core.Entities.UI;
using MegaCrit.Sts2.Core.Events;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Map;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Models.Orbs;
using MegaCrit.Sts2.Core.Models.Orbs.Square;
using MegaCrit.Sts2.Core.Models.Pools;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes;
using MegaCrit.Sts2.Core.Nodes.Cards;
using MegaCrit.Sts2.Core.Nodes.Cards.Holders;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Combat.Multiplayer;
using MegaCrit.Sts2.Core.Nodes.Combat.TargetingArrow;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.Nodes.Cutscene.Arena;
using MegaCrit.Sts2.Core.Nodes.Cutscene.DeathMultiplayer;
using MegaCrit.Sts2.Core.Nodes.Debug;
using MegaCrit.Sts2.Core.Nodes.Debug.ConfigSelectors;
using MegaCrit.Sts2.Core.Nodes.Debug.Multiplayer;
using MegaCrit.Sts2.Core.Nodes.Events.Act2.Ftue;
using MegaCrit.Sts2.Core.Nodes.Events.Custom.CrystalSphere;
using MegaCrit.Sts2.Core.Nodes.Events.Custom.CrystalSphere.Buttons;
using MegaCrit.Sts2.Core.Nodes.Events.Ending;
using MegaCrit.Sts2.Core.Nodes.Events.Multiplayer;
using MegaCrit.Sts2.Core.Nodes.GodotExtensions;
using MegaCrit.Sts2.Core.Nodes.Help;
using MegaCrit.Sts2.Core.Nodes.Help.Keywords;
using MegaCrit.Sts2.Core.Nodes.Helpers;
using MegaCrit.Sts2.Core.Nodes.Map;
using MegaCrit.Sts2.Core.Nodes.OS;
using MegaCrit.Sts2.Core.Nodes.Osk;
using MegaCrit.Sts2.Core.Nodes.PauseMenu;
using MegaCrit.Sts2.Core.Nodes.Relics;
using MegaCrit.Sts2.Core.Nodes.Relics.Inspect;
using MegaCrit.Sts2.Core.Nodes.Rewards;
using MegaCrit.Sts2.Core.Nodes.Rewards.Custom.CrystalSphere;
using MegaCrit.Sts2.Core.Nodes.Rewards.RelicPopup;
using MegaCrit.Sts2.Core.Nodes.Rooms;
using MegaCrit.Sts2.Core.Nodes.Rooms.Ftue;
using MegaCrit.Sts2.Core.Nodes.Rooms.Sts2;
using MegaCrit.Sts2.Core.Nodes.Screens;
using MegaCrit.Sts2.Core.Nodes.Screens.Capstones;
using MegaCrit.Sts2.Core.Nodes.Screens.CardSelection;
using MegaCrit.Sts2.Core.Nodes.Screens.CharacterUnlockScreen;
using MegaCrit.Sts2.Core.Nodes.Screens.CreditsScreen;
using MegaCrit.Sts2.Core.Nodes.Screens.GameOverScreen;
using MegaCrit.Sts2.Core.Nodes.Screens.InspectScreens;
using MegaCrit.Sts2.Core.Nodes.Screens.MainMenu;
using MegaCrit.Sts2.Core.Nodes.Screens.MainMenu.Timeline;
using MegaCrit.Sts2.Core.Nodes.Screens.ModdingScreen;
using MegaCrit.Sts2.Core.Nodes.Screens.Overlays;
using MegaCrit.Sts2.Core.Nodes.Screens.ScreenContext;
using MegaCrit.Sts2.Core.Nodes.Screens.ShopInventory;
using MegaCrit.Sts2.Core.Nodes.Screens.Timeline;
using MegaCrit.Sts2.Core.Nodes.TopBar;
using MegaCrit.Sts2.Core.Nodes.Transitions;
using MegaCrit.Sts2.Core.Nodes.Vfx;
using MegaCrit.Sts2.Core.TestSupport;
using MegaCrit.Sts2.Core.Timeline;
using MegaCrit.Sts2.Core.Timeline.Epochs;
using MegaCrit.Sts2.Core.Timeline.Taunts;
using MegaCrit.Sts2.Core.Unlocks;
using System.Linq;

/// <summary>
/// Derives from RyoshuCard rather than directly from CardModel, and its constructor arguments go to
/// that base type.
/// </summary>
public sealed class StoreMemory : RyoshuCard
{
    /// <summary>
    /// Adds the ErasePower hover tip, so the erase mechanic's description appears next to the card.
    /// </summary>
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [
        HoverTipFactory.FromPower<ErasePower>()
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("CardNum", 1)
    ];

    /// <summary>
    /// The Exhaust keyword means the card is exhausted after play rather than discarded.
    /// </summary>
    public override IEnumerable<CardKeyword> CanonicalKeywords => [
        CardKeyword.Exhaust
    ];

    public StoreMemory() : base(1, CardType.Skill, CardRarity.Rare, TargetType.Self)
    {

    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Awaits the owner's cast animation, using the character's cast delay, before any cards
        // move.
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);

        // The hand size is read once, before erasing. With 4 cards in hand, Erase is asked for 4
        // random hand cards and Draw then draws 4; an empty hand gives 0 for both calls.
        var handCards = PileType.Hand.GetPile(Owner).Cards.ToList();
        var cardCount = handCards.Count;

        // Erases from the Hand source in Random mode, and cardCount here equals the whole hand as
        // counted above.
        await RyoshuCombatHelper.Erase(
            choiceContext,
            Owner,
            cardCount,
            RyoshuCombatHelper.EraseSource.Hand,
            RyoshuCombatHelper.EraseMode.Random
        );

        // Draws cardCount, the hand size before erasing, rather than a count returned from Erase,
        // so the draw does not depend on how many cards Erase actually removed.
        await CardPileCmd.Draw(
            choiceContext,
            cardCount,
            Owner
        );
    }

    /// <summary>
    /// Upgrading changes only the energy cost, reducing it by one; the erase and draw behavior is
    /// the same for both versions.
    /// </summary>
    protected override void OnUpgrade()
    {
        EnergyCost.UpgradeBy(-1);
    }
}
