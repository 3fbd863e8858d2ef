/*
 * Mod entry point named by ModInitializer. Init runs only once, guarded by _initialized. It
 * patches each HarmonyPatch-marked class in this assembly one at a time, logs how many were
 * applied and how many failed, and then adds the starting relic to the event relic pool.
 */
using System;
using HarmonyLib;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Modding;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.RelicPools;
using MegaCrit.Sts2.Core.Models.Relics;
using System.Reflection;

namespace RyoshuMod;

[ModInitializer(nameof(Init))]
public static class RyoshuBootstrap
{
    private static bool _initialized;

    public static void Init()
    {
        if (_initialized) return;
        _initialized = true;

        var harmony = new Harmony("telsarel.ryoshu");
        int applied = 0;
        int failed = 0;
        // Patching class by class, instead of all at once, lets one failing patch be logged while
        // the others are still applied.
        foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
        {
            // 只 patch 带有 HarmonyPatch 特性的类
            if (type.GetCustomAttributes(typeof(HarmonyPatch), true).Length > 0)
            {
                try
                {
                    new PatchClassProcessor(harmony, type).Patch();
                    applied++;
                }
                catch (Exception ex)
                {
                    failed++;
                    // Reports the inner exception's message when there is one, falling back to the
                    // outer message.
                    Log.Error($"[Ryoshu] Harmony patch failed for {type.Name}: {ex.InnerException?.Message ?? ex.Message}");
                }
            }
        }
        Log.Info($"[Ryoshu] Harmony patches: {applied} applied, {failed} failed.");
        
        ModHelper.AddModelToPool<EventRelicPool, TianshaStarBladeArayashiki>();
        Log.Info("[Ryoshu] 已初始化良秀模组。");
    }
}
