/*
 * Skips the game's fifteen-elites progress check whenever the local player's character is Ryoshu,
 * because returning false from the Harmony prefix stops the original method from running.
 */
using HarmonyLib;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Saves.Managers;

namespace RyoshuMod;

/// <summary>
/// 为本角色屏蔽杀死15个精英的进度成就检查
/// </summary>
[HarmonyPatch(typeof(ProgressSaveManager), nameof(ProgressSaveManager.CheckFifteenElitesDefeatedEpoch))]
internal static class RyoshuEliteEpochPatch
{
    private static bool Prefix(ProgressSaveManager __instance, Player localPlayer)
    {
        // 对本角色禁用此成就检查
        return localPlayer.Character is not Ryoshu;
    }
}
