/*
 * Two Harmony patches add a Ryoshu entry to the card library's character pool filters, reading the
 * library's private dictionaries by reflection. The prefix on OnSubmenuOpened only acts when
 * Ryoshu has no entry yet: it maps Ryoshu to the Ironclad filter node and makes that node visible.
 * The _Ready postfix builds a separate filter button with its own icon, registers it in both
 * private dictionaries with a card predicate, and copies the Toggled handlers of an existing
 * filter before refreshing the view. Both patches test for an existing Ryoshu key, so whichever
 * runs second leaves the dictionary as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Godot;
using HarmonyLib;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary;
using RyoshuMod;

[HarmonyPatch(typeof(NCardLibrary), "OnSubmenuOpened")]
class PatchCardLibraryInjectRyoshu
{
    static void Prefix(NCardLibrary __instance)
    {
        var field = typeof(NCardLibrary).GetField("_cardPoolFilters", BindingFlags.Instance | BindingFlags.NonPublic);
        // A null field from GetField would throw here, since the prefix has no try/catch.
        var dictObj = field.GetValue(__instance);

        // If the field holds another dictionary type, the pattern fails and the prefix changes
        // nothing.
        if (dictObj is IDictionary<CharacterModel, NCardPoolFilter> dict)
        {
            var ryoshu = ModelDb.Character<Ryoshu>();

            if (!dict.ContainsKey(ryoshu))
            {
                // 借 Ironclad 的 filter UI，临时偷梁换柱
                var ironclad = ModelDb.Character<Ironclad>();
                var ryoshuFilter = dict[ironclad];
                // Ryoshu and Ironclad now share one node object, so the Visible change below also
                // applies to Ironclad's button.
                dict[ryoshu] = ryoshuFilter;

                // 强制可见
                dict[ryoshu].Visible = true;
                Log.Info("[Ryoshu] 已将 Ryoshu 注入图鉴 _cardPoolFilters", 2);
            }
        }
    }
}
// ================== 注入图鉴 ==================

[HarmonyPatch(typeof(MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary.NCardLibrary), "_Ready")]
public class Patch_NCardLibrary_Ready
{
    static void Postfix(MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary.NCardLibrary __instance)
    {
        try
        {
            var filtersContainer = __instance.GetNode<GridContainer>("Sidebar/MarginContainer/TopVBox/PoolFilters");
            
            var cardPoolFiltersField = typeof(MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary.NCardLibrary)
                .GetField("_cardPoolFilters", BindingFlags.NonPublic | BindingFlags.Instance);
            var cardPoolFilters = (Dictionary<MegaCrit.Sts2.Core.Models.CharacterModel, MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary.NCardPoolFilter>)cardPoolFiltersField.GetValue(__instance);

            var ryoshuModel = MegaCrit.Sts2.Core.Models.ModelDb.Character<RyoshuMod.Ryoshu>();

            // Stops a second injection when _Ready runs again or the prefix has already added a
            // key; a duplicate key would make Dictionary.Add throw.
            if (cardPoolFilters.ContainsKey(ryoshuModel))
            {
                return; // 已经注入过了，直接返回
            }
            
            // 1. 克隆常规过滤器
            PackedScene poolFilterScene = GD.Load<PackedScene>("res://scenes/screens/card_library/library_pool_toggle.tscn");
            var ryoshuFilter = poolFilterScene.Instantiate<MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary.NCardPoolFilter>();
            ryoshuFilter.Name = "RyoshuPool";

            // 2. 替换成圆形人头！
            var iconRect = ryoshuFilter.GetNode<TextureRect>("Image");
            iconRect.Texture = GD.Load<Texture2D>("res://images/ui/top_panel/character_icon_ryoshu.png");

            filtersContainer.AddChild(ryoshuFilter);
            cardPoolFilters.Add(ryoshuModel, ryoshuFilter);

            // 3. 注册过滤逻辑
            var poolFiltersField = typeof(MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary.NCardLibrary)
                .GetField("_poolFilters", BindingFlags.NonPublic | BindingFlags.Instance);
            var poolFilters = (Dictionary<MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary.NCardPoolFilter, Func<CardModel, bool>>)poolFiltersField.GetValue(__instance);

            // Toggling this button filters the library to cards whose Pool is a RyoshuCardPool.
            poolFilters.Add(ryoshuFilter, c => c.Pool is RyoshuCardPool);

            // 4. 复制连接信号（和其他角色一模一样）
            var originalFilter = cardPoolFilters.Values.First();
            // Each Toggled handler of that filter is also connected to the new button, so both
            // buttons call the same library callbacks.
            var connections = originalFilter.GetSignalConnectionList("Toggled");
            foreach (var conn in connections)
            {
                // Connection entries without a "callable" key are skipped, because the cast below
                // would fail on them.
                if (!conn.ContainsKey("callable")) continue;
                Callable callable = (Callable)conn["callable"];
                ryoshuFilter.Connect("Toggled", callable);
            }

            // 5. 默认不选中（避免所有卡片显示为不可用）
            ryoshuFilter.IsSelected = false;

            GD.Print("[RyoshuMod] CardLibrary 注入成功");

            var applyFiltersMethod = typeof(MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary.NCardLibrary)
                .GetMethod("ApplyFilters", BindingFlags.NonPublic | BindingFlags.Instance);
            // The null-conditional skips the refresh when ApplyFilters is not found under that
            // name.
            applyFiltersMethod?.Invoke(__instance, null);
        }
        catch (Exception ex)
        {
            // Any failure in the steps above is logged to Godot's error output and does not
            // propagate out of _Ready.
            GD.PushError("[RyoshuMod] 注入失败: " + ex);
        }
    }
}
