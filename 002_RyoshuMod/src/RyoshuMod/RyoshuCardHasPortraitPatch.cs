/*
 * For RyoshuCardPool cards, HasPortrait reports whether PortraitPath loads a texture, and the
 * original getter is skipped; other cards keep the game's answer.
 */
using HarmonyLib;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

[HarmonyPatch(typeof(CardModel), "get_HasPortrait")]
internal static class RyoshuCardHasPortraitPatch
{
    private static bool Prefix(CardModel __instance, ref bool __result)
    {
        if (__instance.Pool is not RyoshuCardPool) return true;
        __result = RyoshuTextureHelper.LoadTexture(__instance.PortraitPath) != null;
        return false;
    }
}
