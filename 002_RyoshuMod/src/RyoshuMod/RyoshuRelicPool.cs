/*
 * Defines the relic pool for this mod's character. It sets the energy color name and lab outline
 * color the pool reports, and lists the relics the pool contains. GenerateAllRelics fills the
 * pool, and each entry is fetched from ModelDb by type, so every listed relic type has to be a
 * model the database can return.
 */
using System.Collections.Generic;
using Godot;
using MegaCrit.Sts2.Core.Audio.Debug;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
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
using MegaCrit.Sts2.Core.Map;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Models.Orbs;
using MegaCrit.Sts2.Core.Models.Orbs.Square;
using MegaCrit.Sts2.Core.Models.Pools;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Models.Relics;
using MegaCrit.Sts2.Core.Nodes;
using MegaCrit.Sts2.Core.Nodes.Audio;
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

namespace RyoshuMod
{
    /// <summary>
    /// Sealed subclass of RelicPoolModel that holds no state of its own and only overrides two
    /// properties and one method.
    /// </summary>
    public sealed class RyoshuRelicPool : RelicPoolModel
    {
        /// <summary>
        /// Reports the pool's energy color by name, as the plain string "colorless", rather than as
        /// a Color value like the outline below.
        /// </summary>
        public override string EnergyColorName => "colorless";

        /// <summary>
        /// Godot's Color(string) constructor parses the six-digit hex code as RGB with no alpha
        /// part, so the resulting color is fully opaque.
        /// </summary>
        public override Color LabOutlineColor => new Color("9E68FF");

        /// <summary>
        /// Builds a new array on every call, holding thirteen relics in a fixed order; nothing here
        /// filters them by rarity, owner or unlock state.
        /// </summary>
        protected override IEnumerable<RelicModel> GenerateAllRelics()
        {
            // Both TianshaStarBladeArayashiki and TianshaStarBladeWound are listed here.
            // RyoshuTouchOfOrobasPatch swaps the first for the second when TouchOfOrobas upgrades
            // a starter relic. Adding a relic to the pool means adding its ModelDb.Relic call to
            // this array.
            return new RelicModel[]
            {
                ModelDb.Relic<Ampule>(),
                ModelDb.Relic<ClearMirrorCalmWater>(),
                ModelDb.Relic<DihuiStarBlade>(),
                ModelDb.Relic<Laevatain>(),
                ModelDb.Relic<Nebulizer>(),
                ModelDb.Relic<Prescript>(),
                ModelDb.Relic<RedStainedGossypium>(),
                ModelDb.Relic<SealedSword>(),
                ModelDb.Relic<SmokesAndWires>(),
                ModelDb.Relic<TianshaStarBladeArayashiki>(),
                ModelDb.Relic<Veil>(),
                ModelDb.Relic<WoundClerid>(),
                ModelDb.Relic<TianshaStarBladeWound>(),
            };
        }
    }
}
