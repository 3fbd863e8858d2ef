/*
 * Rewrites a request to play "die" into "Hit" for any animation state whose bound object was
 * recorded as lacking a die animation. The registry is a static set of instance ids that the
 * sprite patch fills and that is only ever added to.
 */
using HarmonyLib;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;

namespace RyoshuMod;

// 拦截对不存在动画的播放请求，对已知没有 die 动画的实例替换为 "Hit"
[HarmonyPatch(typeof(MegaAnimationState), nameof(MegaAnimationState.SetAnimation))]
internal static class DieAnimFallbackPatch
{
    private static void Prefix(MegaAnimationState __instance, ref string animationName)
    {
        if (animationName == "die" && DieAnimFallbackRegistry.NeedsFallback(__instance.BoundObject.GetInstanceId()))
        {
            animationName = "Hit";
        }
    }
}

internal static class DieAnimFallbackRegistry
{
    private static readonly HashSet<ulong> _needsFallback = new();

    public static void Register(ulong instanceId) => _needsFallback.Add(instanceId);
    public static bool NeedsFallback(ulong instanceId) => _needsFallback.Contains(instanceId);
}
