/*
 * After NCard.Reload rebuilds a card node, replaces the texture of the node's private _portrait
 * TextureRect with the loaded portrait for RyoshuCardPool cards.
 */
using Godot;
using HarmonyLib;
using MegaCrit.Sts2.Core.Nodes.Cards;

namespace RyoshuMod;

[HarmonyPatch(typeof(NCard), "Reload")]
internal static class RyoshuCardPortraitPatch
{
    /// <summary>
    /// Created once and reused for every NCard.
    /// </summary>
    private static readonly AccessTools.FieldRef<NCard, TextureRect> PortraitRef =
        AccessTools.FieldRefAccess<NCard, TextureRect>("_portrait");

    private static void Postfix(NCard __instance)
    {
        var model = __instance.Model;
        if (model?.Pool is not RyoshuCardPool) return;
        var portrait = RyoshuTextureHelper.LoadTexture(model.PortraitPath);
        var portraitRef = PortraitRef(__instance);
        // If the load fails or the node has no portrait rect, the texture set by Reload is left as
        // it is.
        if (portrait != null && portraitRef != null)
            portraitRef.Texture = portrait;
    }
}
