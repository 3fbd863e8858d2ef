/*
 * Lets the owner pick cards out of their discard pile through a simple grid selection and returns
 * the picked cards to the caller. This is one part of the partial RyoshuCardHelper class. The
 * method reads the pile, clamps the requested count to what the pile holds, and builds selection
 * prefs the player cannot cancel. It then hands off to CardSelectCmd.FromSimpleGrid and awaits the
 * player's choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.CardSelection;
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
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Map;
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
using MegaCrit.Sts2.Core.Random;
using MegaCrit.Sts2.Core.Timeline;
using MegaCrit.Sts2.Core.Timeline.Epochs;
using MegaCrit.Sts2.Core.Timeline.Taunts;
using MegaCrit.Sts2.Core.Unlocks;

namespace RyoshuMod;

internal static partial class RyoshuCardHelper
{
    /// <summary>
    /// Resolves to the selected cards, or to an empty sequence when there is nothing to pick; the
    /// caller decides what happens to the returned cards.
    /// </summary>
    public static async Task<IEnumerable<CardModel>> TakeFromDiscard(PlayerChoiceContext context, Player owner, int count)
    {
        // Copies the pile's cards into a list, so the count check and the grid both work from one
        // snapshot taken at call time.
        var discardCards = PileType.Discard.GetPile(owner).Cards.ToList();
        
        // Returns early without opening any screen when the pile is empty or the request is zero
        // or negative, so FromSimpleGrid is never asked to choose from nothing.
        if (discardCards.Count == 0 || count <= 0)
        {
            return Array.Empty<CardModel>();
        }

        // Clamps the request to the pile size. For example, asking for 3 with 2 cards in the
        // discard pile gives 2, so the selection can always be completed.
        var pickCount = Math.Min(count, discardCards.Count);

        // The minimum and maximum selection are both pickCount, so the player must choose exactly
        // that many cards. Cancelable false removes the option to back out of the grid.
        var prefs = new CardSelectorPrefs(new LocString("card_selection", "TO_UPGRADE"), pickCount, pickCount)
        {
            Cancelable = false
        };

        // Awaits the player's choice within the supplied choice context and returns whatever
        // FromSimpleGrid yields.
        return await CardSelectCmd.FromSimpleGrid(
            context,
            discardCards,
            owner,
            prefs
        );
    }
}
