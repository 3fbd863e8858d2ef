/*
 * Prefix on AssetCache.LoadAsset. Paths that match the Ryoshu patterns are loaded through
 * RyoshuTextureHelper, and the result is stored in the cache's private dictionary and returned in
 * place of the original call. A null texture or a path that does not match lets the original
 * loader run.
 */
using System.Collections.Concurrent;
using HarmonyLib;
using MegaCrit.Sts2.Core.Assets;

namespace RyoshuMod;

// 提供 asset_cache 的良秀纹理回退。
[HarmonyPatch(typeof(AssetCache), nameof(AssetCache.LoadAsset))]
internal static class RyoshuAssetCachePatch
{
    /// <summary>
    /// The field reference gives direct read and write access to the private _cache dictionary.
    /// </summary>
    private static readonly AccessTools.FieldRef<AssetCache, ConcurrentDictionary<string, Godot.Resource>> CacheRef =
        AccessTools.FieldRefAccess<AssetCache, ConcurrentDictionary<string, Godot.Resource>>("_cache");

    private static bool Prefix(AssetCache __instance, string path, ref Godot.Resource __result)
    {
        if (!IsRyoshuAssetPath(path)) return true;
        var tex = RyoshuTextureHelper.LoadTexture(path);
        if (tex != null)
        {
            CacheRef(__instance)[path] = tex;
            __result = tex;
            return false;
        }
        return true;
    }

    private static bool IsRyoshuAssetPath(string path)
    {
        // A plain case-sensitive substring test, where only the two spellings "/ryoshu" and
        // "/Ryoshu" match.
        return path.Contains("/ryoshu") || path.Contains("/Ryoshu") ||
               path.Contains("character_icon_ryoshu") || path.Contains("char_select_ryoshu");
    }
}
