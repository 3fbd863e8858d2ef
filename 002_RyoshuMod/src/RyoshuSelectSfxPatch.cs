/*
 * A Harmony prefix on character selection that plays a one-shot voice line when Ryoshu is picked
 * directly, not through the random button.
 */
using HarmonyLib;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.Screens.CharacterSelect;
using RyoshuMod;

[HarmonyPatch(typeof(NCharacterSelectScreen), "SelectCharacter")]
internal static class RyoshuSelectSfxPatch
{
    private static bool Prefix(NCharacterSelectButton charSelectButton, CharacterModel characterModel)
    {
        if (!charSelectButton.IsRandom && characterModel is Ryoshu)
        {
            // 1.05f：仅 Ryoshu 时播放（官方 SelectCharacter 总会触发 char_select，故在此覆盖；更高=更偏「升调」）
            RyoshuAudioHelper.PlayOneShot(
                "res://audio/ryoshu/ryoshu_select_line1.ogg", 1.05f);
        }

        // Returning true lets the game's own SelectCharacter run after the voice line.
        return true;
    }
}
