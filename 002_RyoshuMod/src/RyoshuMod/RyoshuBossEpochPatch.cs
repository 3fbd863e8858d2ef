/*
 * Prefix that skips ProgressSaveManager.CheckFifteenBossesDefeatedEpoch entirely when the local
 * player's character is Ryoshu. For every other character, the original method runs.
 */
using HarmonyLib;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Saves;
using MegaCrit.Sts2.Core.Saves.Managers;

namespace RyoshuMod;

// 良秀没有专属的十五首领纪元解锁，直接跳过。
[HarmonyPatch(typeof(ProgressSaveManager), nameof(ProgressSaveManager.CheckFifteenBossesDefeatedEpoch))]
internal static class RyoshuBossEpochPatch
{
    static bool Prefix(ProgressSaveManager __instance, Player localPlayer)
    {
        if (localPlayer.Character is Ryoshu)
        {
            return false; // 完全跳过原方法
        }
        return true;
    }
}
