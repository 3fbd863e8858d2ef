/*
 * Returning false skips ObtainCharUnlockEpoch when the local player's character is Ryoshu; for
 * every other character it runs unchanged.
 */
using HarmonyLib;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Saves.Managers;

namespace RyoshuMod;

[HarmonyPatch(typeof(ProgressSaveManager), "ObtainCharUnlockEpoch")]
internal static class RyoshuCharUnlockEpochPatch
{
    private static bool Prefix(ProgressSaveManager __instance, Player localPlayer)
    {
        return localPlayer.Character is not Ryoshu;
    }
}
