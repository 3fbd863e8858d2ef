/*
 * Provides static condition checks that cards can call while they are being played.
 * GetPreviousPlayedCardType scans the combat manager's history of started card plays for the last
 * entry from this turn that belongs to the same owner and is not the current card instance, then
 * reports that card's type. An earlier play of this same card instance this turn is skipped as
 * well, so a card played twice in one turn never finds itself. IsTargetAttacking reads the target
 * monster's current intent. Neither method keeps state of its own, so each answer reflects the
 * game as it stands at the moment of the call.
 */
using System;
using System.Linq;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Combat.History;
using MegaCrit.Sts2.Core.Combat.History.Entries;
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.Core.Debug;
using MegaCrit.Sts2.Core.Debug.Editor;
using MegaCrit.Sts2.Core.DevConsole;
using MegaCrit.Sts2.Core.Entities.Ascension;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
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
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.HoverTips;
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
using MegaCrit.Sts2.Core.Random;
using MegaCrit.Sts2.Core.Timeline;
using MegaCrit.Sts2.Core.Timeline.Epochs;
using MegaCrit.Sts2.Core.Timeline.Taunts;
using MegaCrit.Sts2.Core.Unlocks;

namespace RyoshuMod;

internal static partial class RyoshuCardHelper
{
    /// <summary>
    /// Returns the type of the latest card this owner started playing this turn, other than
    /// currentCard. Returns null outside combat or when there is no such play.
    /// </summary>
    public static CardType? GetPreviousPlayedCardType(CardModel currentCard)
    {
        // Without a combat state HappenedThisTurn has nothing to compare against, so no history is
        // read.
        if (currentCard.CombatState == null)
        {
            // Callers cannot tell this null apart from the null returned when no history entry
            // matches, so an out-of-combat card reads as if nothing else had been played this
            // turn. CombatManager.Instance is not touched on this path.
            return null;
        }

        // Example: this turn the owner played an Attack, then a Skill, then currentCard. The
        // result is CardType.Skill.
        var previousCard = CombatManager.Instance.History.CardPlaysStarted
            .LastOrDefault(entry =>
            entry.CardPlay.Card.Owner == currentCard.Owner &&
            entry.HappenedThisTurn(currentCard.CombatState) &&
            entry.CardPlay.Card != currentCard
        );

        // Null when no entry matched.
        return previousCard?.CardPlay.Card.Type;
    }

    /// <summary>
    /// The answer follows the monster's intent as it stands at the call, so the same target can
    /// give a different result after its intent changes.
    /// </summary>
    public static bool IsTargetAttacking(Creature? target)
    {
        // The == true comparison folds a null target, or a creature with no Monster, into false.
        return target?.Monster?.IntendsToAttack == true;
    }
}
