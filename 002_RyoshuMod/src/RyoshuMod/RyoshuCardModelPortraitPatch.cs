/*
 * Supplies the Portrait texture for RyoshuCardPool cards by loading it from PortraitPath.
 */
using Godot;
using HarmonyLib;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

[HarmonyPatch(typeof(CardModel), "get_Portrait")]
internal static class RyoshuCardModelPortraitPatch
{
    private static bool Prefix(CardModel __instance, ref Texture2D __result)
    {
        if (__instance.Pool is not RyoshuCardPool) return true;
        // An empty path, or a load that returns null, returns true so that the game's own getter
        // computes the result instead.
        if (string.IsNullOrEmpty(__instance.PortraitPath)) return true;
        var texture = RyoshuTextureHelper.LoadTexture(__instance.PortraitPath);
        if (texture != null) { __result = texture; return false; }
        return true;
    }
}
