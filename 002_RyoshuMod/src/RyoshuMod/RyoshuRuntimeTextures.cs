/*
 * Builds card portrait paths from a card's id, and loads image files into Godot textures, caching
 * each result by path. LoadTexture reads a file once, and later calls with the same path return
 * the cached result. A failed load is cached as null, so a missing or broken file is not read
 * again for the life of the process.
 */
using System;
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
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Models.Orbs;
using MegaCrit.Sts2.Core.Models.Orbs.Square;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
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

namespace RyoshuMod;

/// <summary>
/// Static helper whose only state is one dictionary shared by every caller.
/// </summary>
internal static class RyoshuRuntimeTextures
{
    /// <summary>
    /// Maps a path to its loaded texture, or to null when loading failed; nothing in this class
    /// ever removes an entry.
    /// </summary>
    private static readonly Dictionary<string, Texture2D?> TextureCache = new();

    public static string GetCardPortraitPath(CardModel model)
    {
        return $"res://images/packed/card_portraits/ryoshu/{model.Id.Entry.ToLower()}.png";
    }

    public static Texture2D? LoadTexture(string path)
    {
        // TryGetValue also succeeds for stored nulls, so this early return covers both earlier
        // successes and earlier failures.
        if (TextureCache.TryGetValue(path, out var cached))
            return cached;

        Texture2D? texture = null;

        try
        {
            // Reads the file straight into an Image through Godot's image loader, without going
            // through ResourceLoader.
            var image = Godot.Image.LoadFromFile(path);

            // An image with zero width or zero height counts as a failure and leaves texture null.
            if (image.GetWidth() > 0 && image.GetHeight() > 0)
            {
                texture = ImageTexture.CreateFromImage(image);
            }
        }
        catch
        {
            // Any exception from reading or converting the file is swallowed and treated as a
            // failed load.
            texture = null;
        }

        // Stores the outcome whether or not loading worked, so the next call with this path skips
        // the file read entirely.
        TextureCache[path] = texture;
        return texture;
    }
}
