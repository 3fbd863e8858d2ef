using HarmonyLib;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Relics;

namespace RyoshuMod;

// 给 DustyTome 设置的补丁，如果玩家是本mod的角色，则 AncientCard 固定为 Apotheosis
[HarmonyPatch(typeof(DustyTome), "SetupForPlayer")]
internal static class DustyTomeSetupPatch
{
    // 前置补丁：在 SetupForPlayer 真正执行前先替换 AncientCard
    private static bool Prefix(DustyTome __instance, Player player)
    {
        // 如果不是自定义角色，让原逻辑正常执行
        if (player.Character is not Ryoshu)
        {
            return true;   // true = 继续执行原方法
        }

        // 如果是Ryoshu本人，把 AncientCard 替换成 Apotheosis
        __instance.AncientCard = ModelDb.Card<Apotheosis>().Id;

        // 返回 false，跳过原方法，避免二次随机选择
        return false;
    }
}
