/*
 * Appends the Ryoshu character to ModelDb.AllCharacters whenever it can be looked up. Distinct
 * stops a second copy if it is already present, and if the lookup fails the list is left as it
 * was.
 */
using System.Linq;
using HarmonyLib;
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

// 把本mod的角色加入ModelDB所有角色，以便各种需到全角色列表的地方同步更新
[HarmonyPatch(typeof(ModelDb), "get_AllCharacters")]
internal static class ModelDbAllCharactersPatch
{
    private static void Postfix(ref IEnumerable<CharacterModel> __result)
    {
        var ryoshu = ModelDb.GetByIdOrNull<CharacterModel>(
            ModelDb.GetId(typeof(Ryoshu)));
        if (ryoshu == null)
        {
            return;
        }

        __result = __result.Concat(new[] { ryoshu }).Distinct().ToArray();
    }
}
