/*
 * Postfix on the AttackSfx getter that returns an empty string for Ryoshu instances and leaves
 * every other character's value unchanged.
 */
using HarmonyLib;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

// 攻击动画的音效由 RyoshuAnimPatch 播放，这里把 CharacterModel.AttackSfx 置空，防止重复播放音效。
[HarmonyPatch(typeof(CharacterModel), "get_AttackSfx")]
internal static class RyoshuAttackSfxPatch
{
    private static void Postfix(CharacterModel __instance, ref string __result)
    {
        if (__instance is Ryoshu)
            __result = "";
    }
}
