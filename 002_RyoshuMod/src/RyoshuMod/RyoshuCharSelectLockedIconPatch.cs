/*
 * Works like the select icon patch, but for the locked icon: Ryoshu gets
 * char_select_ryoshu_locked.png, and a null load falls back to the game's getter.
 */
using Godot;
using HarmonyLib;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

[HarmonyPatch(typeof(CharacterModel), "get_CharacterSelectLockedIcon")]
internal static class RyoshuCharSelectLockedIconPatch
{
    private static bool Prefix(CharacterModel __instance, ref Texture2D __result)
    {
        if (__instance is not Ryoshu) return true;
        var texture = RyoshuTextureHelper.LoadTexture("res://images/packed/character_select/char_select_ryoshu_locked.png");
        if (texture != null) { __result = texture; return false; }
        return true;
    }
}
