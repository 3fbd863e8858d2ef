/*
 * After a sprite returns a non-null animation state, records that state's bound object if the
 * sprite has no "die" animation; repeat calls re-add the same id harmlessly.
 */
using HarmonyLib;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;

namespace RyoshuMod;

// 动态探测动画可用性
[HarmonyPatch(typeof(MegaSprite), nameof(MegaSprite.GetAnimationState))]
internal static class MegaSpriteGetAnimStatePatch
{
    static void Postfix(MegaSprite __instance, MegaAnimationState? __result)
    {
        // 如果角色没有 die 动画，记录该实例需要 fallback
        if (__result != null && !__instance.HasAnimation("die"))
        {
            DieAnimFallbackRegistry.Register(__result.BoundObject.GetInstanceId());
        }
    }
}
