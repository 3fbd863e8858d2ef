using System.Reflection;
using Godot;
using HarmonyLib;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

[HarmonyPatch(typeof(CharacterModel), nameof(CharacterModel.DeathSfx), MethodType.Getter)]
internal static class RyoshuDeathSfxPatch
{
    private static void Postfix(CharacterModel __instance, ref string __result)
    {
        // Only Ryoshu instances are affected, and every other character keeps the value the
        // original getter returned.
        if (__instance is Ryoshu)
            __result = "event:/sfx/characters/necrobinder/necrobinder_die";
    }
}

[HarmonyPatch(typeof(CharacterModel), nameof(CharacterModel.Icon), MethodType.Getter)]
internal static class RyoshuIconScenePatch
{
    private static bool Prefix(CharacterModel __instance, ref Control __result)
    {
        if (__instance is not Ryoshu)
            return true;

        // The path lowercases Id.Entry, so an entry of ABC maps to character_icon_abc.png.
        // IconTexture below loads the same file.
        var texture = RyoshuTextureHelper.LoadTexture($"res://images/ui/top_panel/character_icon_{__instance.Id.Entry.ToLower()}.png");
        if (texture != null)
        {
            // A new TextureRect is built on every call. Anchors of 1 on the right and bottom, with
            // the default 0 on the left and top, make it fill its parent. IgnoreSize lets it
            // shrink below the texture size, and Ignore lets mouse events reach controls
            // underneath.
            var result = new TextureRect
            {
                Texture = texture,
                ExpandMode = TextureRect.ExpandModeEnum.IgnoreSize,
                StretchMode = TextureRect.StretchModeEnum.KeepAspectCentered,
                AnchorRight = 1f,
                AnchorBottom = 1f,
                GrowHorizontal = Control.GrowDirection.Both,
                GrowVertical = Control.GrowDirection.Both,
                MouseFilter = Control.MouseFilterEnum.Ignore,
            };
            __result = result;
            return false;
        }
        return true;
    }
}

[HarmonyPatch(typeof(CharacterModel), nameof(CharacterModel.IconTexture), MethodType.Getter)]
internal static class RyoshuIconTexturePatch
{
    private static bool Prefix(CharacterModel __instance, ref Texture2D? __result)
    {
        if (__instance is not Ryoshu)
            return true;
        var texture = RyoshuTextureHelper.LoadTexture($"res://images/ui/top_panel/character_icon_{__instance.Id.Entry.ToLower()}.png");
        if (texture != null)
        {
            __result = texture;
            return false;
        }
        return true;
    }
}

[HarmonyPatch(typeof(CharacterModel), nameof(CharacterModel.IconOutlineTexture), MethodType.Getter)]
internal static class RyoshuIconOutlineTexturePatch
{
    private static bool Prefix(CharacterModel __instance, ref Texture2D? __result)
    {
        if (__instance is not Ryoshu)
            return true;
        // Same lookup as the icon, with an _outline suffix before the extension.
        var texture = RyoshuTextureHelper.LoadTexture($"res://images/ui/top_panel/character_icon_{__instance.Id.Entry.ToLower()}_outline.png");
        if (texture != null)
        {
            __result = texture;
            return false;
        }
        return true;
    }
}

[HarmonyPatch(typeof(PowerModel), nameof(PowerModel.Icon), MethodType.Getter)]
internal static class RyoshuPowerIconPatch
{
    private static readonly Assembly RyoshuAssembly = typeof(Ryoshu).Assembly;

    private static bool Prefix(PowerModel __instance, ref Texture2D? __result)
    {
        // Matches by assembly rather than by type, so any PowerModel subclass defined alongside
        // Ryoshu gets its icon from images/powers.
        if (__instance.GetType().Assembly != RyoshuAssembly)
            return true;
        var texture = RyoshuTextureHelper.LoadTexture($"res://images/powers/{__instance.Id.Entry.ToLower()}.png");
        if (texture != null)
        {
            __result = texture;
            return false;
        }
        return true;
    }
}

[HarmonyPatch(typeof(PowerModel), nameof(PowerModel.BigIcon), MethodType.Getter)]
internal static class RyoshuPowerBigIconPatch
{
    private static readonly Assembly RyoshuAssembly = typeof(Ryoshu).Assembly;

    private static bool Prefix(PowerModel __instance, ref Texture2D? __result)
    {
        if (__instance.GetType().Assembly != RyoshuAssembly)
            return true;
        // Loads the same file as the small icon, so both sizes show one image.
        var texture = RyoshuTextureHelper.LoadTexture($"res://images/powers/{__instance.Id.Entry.ToLower()}.png");
        if (texture != null)
        {
            __result = texture;
            return false;
        }
        return true;
    }
}
