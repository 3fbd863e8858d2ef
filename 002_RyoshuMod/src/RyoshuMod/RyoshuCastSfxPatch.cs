/*
 * Replaces the Ryoshu character's CastSfx with an empty string after the getter runs; other
 * characters keep theirs.
 */
using HarmonyLib;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

[HarmonyPatch(typeof(CharacterModel), "get_CastSfx")]
internal static class RyoshuCastSfxPatch
{
    private static void Postfix(CharacterModel __instance, ref string __result)
    {
        if (__instance is Ryoshu)
            __result = "";
    }
}
