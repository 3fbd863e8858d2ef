/*
 * Prefix on TheArchitect.WinRun. If the private _dialogue field is set, the original runs.
 * Otherwise the original is skipped: the local player is marked ready for the act change when this
 * event belongs to this client, and a completed task is returned.
 */
using System.Threading.Tasks;
using HarmonyLib;
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Events;
using MegaCrit.Sts2.Core.Runs;

namespace RyoshuMod;

[HarmonyPatch(typeof(TheArchitect), "WinRun")]
internal static class RyoshuArchitectWinRunPatch
{
    private static bool Prefix(TheArchitect __instance, ref Task __result)
    {
        // 若已经存在 _dialogue，继续原版流程。
        var dialogueField = AccessTools.Field(typeof(TheArchitect), "_dialogue");
        if (dialogueField?.GetValue(__instance) != null) return true;

        if (LocalContext.IsMe(__instance.Owner))
        {
            RunManager.Instance.ActChangeSynchronizer.SetLocalPlayerReady();
        }

        __result = Task.CompletedTask;

        return false;
    }
}
