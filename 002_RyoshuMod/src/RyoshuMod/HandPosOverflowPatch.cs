/*
 * Replaces the angle and position of each card in hand with Harmony prefixes once the hand holds
 * more than 10 cards. It spreads every card along two fixed 10-point tables by linear
 * interpolation between neighbouring entries.
 */
using System;
using Godot;
using HarmonyLib;
using MegaCrit.Sts2.Core.Helpers;

namespace RyoshuMod;

// 手牌超过 10 张时，按 10 点曲线插值计算手牌的角度与位置
// 10 张及以下使用原版函数逻辑
[HarmonyPatch(typeof(HandPosHelper), nameof(HandPosHelper.GetAngle))]
internal static class HandPosOverflowAnglePatch
{
    // 10张牌曲线
    private static readonly float[] Max =
    {
        -15f, -12f, -9f, -6f, -3f, 3f, 6f, 9f, 12f, 15f
    };

    private static bool Prefix(int handSize, int cardIndex, ref float __result)
    {
        // Returning true lets the original method run. Returning false, below, skips the original
        // method and keeps __result.
        if (handSize <= 10)
            return true;

        // Maps the card index onto the table range 0 to 9. For example, with 11 cards, index 5
        // gives 4.5, so segment is 4 and t is 0.5, and the angle is -3 + 6 × 0.5 = 0.
        float curveIndex = (float)cardIndex / (handSize - 1) * 9f;
        // The last card maps to 9. Clamping to 8 keeps segment + 1 inside the table, and t = 1
        // then gives exactly 15.
        int segment = Math.Clamp((int)curveIndex, 0, 8);
        float t = curveIndex - segment;

        __result = Max[segment] + (Max[segment + 1] - Max[segment]) * t;
        return false;
    }
}

[HarmonyPatch(typeof(HandPosHelper), nameof(HandPosHelper.GetPosition))]
internal static class HandPosOverflowPositionPatch
{
    // 10张牌曲线
    private static readonly Vector2[] Max =
    {
        new Vector2(-610, 38),
        new Vector2(-472, 5),
        new Vector2(-340, -21),
        new Vector2(-200, -41),
        new Vector2(-64, -50),
        new Vector2(64, -50),
        new Vector2(200, -41),
        new Vector2(340, -21),
        new Vector2(472, 5),
        new Vector2(610, 38)
    };

    private static bool Prefix(int handSize, int cardIndex, ref Vector2 __result)
    {
        if (handSize <= 10)
            return true;

        float curveIndex = (float)cardIndex / (handSize - 1) * 9f;
        int segment = Math.Clamp((int)curveIndex, 0, 8);
        float alpha = curveIndex - segment;

        // Uses the same mapping as the angle. With 11 cards, index 5 lies halfway between (-64,
        // -50) and (64, -50), giving (0, -50).
        __result = Max[segment].Lerp(Max[segment + 1], alpha);
        return false;
    }
}
