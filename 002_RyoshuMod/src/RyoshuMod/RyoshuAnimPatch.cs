/*
 * Postfix on CreatureCmd.TriggerAnim for player creatures whose character is Ryoshu. Trigger names
 * starting with "Attack" play a random attack sound, and names starting with "Cast" play the cast
 * sound. Every other trigger, such as "Idle2" or "Hit", stays silent.
 */
using HarmonyLib;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Creatures;

namespace RyoshuMod;

// ---- 当 "Attack*" 被播放时同步播放随机攻击音效，"Cast*" 播放施法音效 ----
[HarmonyPatch(typeof(CreatureCmd), nameof(CreatureCmd.TriggerAnim))]
internal static class RyoshuAnimPatch
{
    static void Postfix(Creature creature, string triggerName)
    {
        if (!creature.IsPlayer) return;
        // The null-forgiving operator relies on the IsPlayer check above.
        var character = creature.Player!.Character;
        if (character is not Ryoshu)
        {
            return;
        }

        if (triggerName.StartsWith("Attack"))
            RyoshuAudioHelper.PlayRandomAttack(creature.Player, 0.8f);
        else if (triggerName.StartsWith("Cast"))
            RyoshuAudioHelper.PlayOneShot("res://audio/ryoshu/cast.ogg", 0.8f);
    }
}
