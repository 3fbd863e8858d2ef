using HarmonyLib;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

// ============================================================================
// 通用"Powers.{id}.description"本地化变量：{Amount}
// ============================================================================
// 很多自定义动力（如 PoisePower、DeepBreathPower、PungentSmellPower）的卡牌
// 描述里会用到 {Amount:diff()} 来显示动态层数。若原始 PowerModel.AddDumbVariablesToDescription()
// 没有被原版调用填充 "Amount"，本地化渲染会留下原始文字 "Amount"。
// 这里通过 Harmony Postfix 统一补上，避免每个 power 自己再写一份。
[HarmonyPatch(typeof(PowerModel), nameof(PowerModel.AddDumbVariablesToDescription))]
internal static class PowerDumbAmountPatch
{
    private static void Postfix(PowerModel __instance, LocString description)
    {
        description.Add("Amount", (decimal)__instance.Amount);
    }
}
