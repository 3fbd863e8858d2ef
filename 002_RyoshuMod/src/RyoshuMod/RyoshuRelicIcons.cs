/*
 * Harmony prefixes on RelicModel's Icon and IconOutline getters that load textures for RyoshuRelic
 * instances from their packed icon path. Returning false skips the game's getter and uses the
 * loaded texture. Returning true lets the original getter run, both for other relics and when
 * loading returns null.
 */
using HarmonyLib;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

[HarmonyPatch(typeof(RelicModel), "get_Icon")]
internal static class RyoshuRelicIconPatch
{
    private static bool Prefix(RelicModel __instance, ref Godot.Texture2D? __result)
    {
        if (__instance is not RyoshuRelic)
        {
            return true;
        }

        var texture = RyoshuTextureHelper.LoadTexture(__instance.PackedIconPath);
        if (texture != null)
        {
            __result = texture;
            return false;
        }

        return true;
    }
}

[HarmonyPatch(typeof(RelicModel), "get_IconOutline")]
internal static class RyoshuRelicIconOutlinePatch
{
    private static bool Prefix(RelicModel __instance, ref Godot.Texture2D? __result)
    {
        if (__instance is not RyoshuRelic)
        {
            return true;
        }

        var outlinePath = __instance.PackedIconPath.Replace("/relics/", "/relics/outline/");
        var texture = RyoshuTextureHelper.LoadTexture(outlinePath);
        if (texture != null)
        {
            __result = texture;
            return false;
        }

        return true;
    }
}
