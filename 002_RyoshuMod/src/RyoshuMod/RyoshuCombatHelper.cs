/*
 * Shared combat routines for the mod: per-combat bookkeeping, erasing cards from a pile, recalling
 * them from the exhaust pile, choosing targets and picking attack animations. Erase tags each
 * removed card with the Exhaust keyword and exhausts it. GetRecallableCardsFromExhaust filters the
 * exhaust pile on that keyword, so erased cards become candidates for the three Memory methods,
 * which strip the keyword again after auto-playing each card. Poise gains go through
 * GainPoisePower so that RyoshuStatePower, created on demand, keeps a running total for the
 * combat. Random picks sort by Id.Entry and then draw from the run's seeded RNG streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Combat.History.Entries;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.Random;

namespace RyoshuMod;

/// <summary>
/// RyoshuMod 战斗辅助 - 纯C#版，不依赖MegaPanel
/// </summary>
internal static class RyoshuCombatHelper
{
    // ============================================================
    // 状态查询
    // ============================================================

    /// <summary>确保 RyoshuStatePower 存在，不存在则自动创建</summary>
    private static async Task<RyoshuStatePower> EnsureState(Player owner)
    {
        // Returns the existing state power when there is one. Otherwise it applies one stack; if
        // Apply returns null it looks the power up again, and throws only if that also fails.
        var state = owner.Creature.GetPower<RyoshuStatePower>();
        if (state is not null)
            return state;
        return await PowerCmd.Apply<RyoshuStatePower>(owner.Creature, decimal.One, owner.Creature, null)
            ?? owner.Creature.GetPower<RyoshuStatePower>()
            ?? throw new InvalidOperationException("Failed to create RyoshuStatePower.");
    }

    /// <summary>
    /// 获得感想 + 记录累计值
    /// 替代原版 PoisePower.GainPoise()，确保 MuteDrum 能读取准确的累计值
    /// </summary>
    public static async Task GainPoisePower(Player owner, int amount, CardModel? source = null)
    {
        // Zero or negative amounts return early, before any state power is created.
        if (amount <= 0)
            return;
        var state = await EnsureState(owner);
        // The total counts the requested amount and is updated before the PoisePower is applied.
        state.TotalPoisePowerGainedThisCombat += amount;
        await PowerCmd.Apply<PoisePower>(owner.Creature, amount, owner.Creature, source);
    }

    /// <summary>获取本场战斗累计获得的感想数（查询 RyoshuStatePower）</summary>
    public static int GetTotalPoisePowerGained(Player owner)
    {
        // Read-only: yields 0 when no state power exists yet and never creates one.
        return owner.Creature.GetPower<RyoshuStatePower>()?.TotalPoisePowerGainedThisCombat ?? 0;
    }

    /// <summary>
    /// 获取上一张卡的类型（当前回合内，排除当前正在打出的卡）
    /// </summary>
    public static CardType? GetLastPlayedCardType(Player owner, CardModel? currentCard = null)
    {
        // LastOrDefault picks the most recent matching play. The current card is excluded by
        // reference, so earlier plays of that same card this turn are skipped too. Example: if a
        // Skill and then an Attack are played this turn, with the Attack as currentCard, the
        // result is Skill. With no match the result is null.
        var entry = CombatManager.Instance.History.CardPlaysStarted
            .LastOrDefault(entry =>
                entry.CardPlay.Card.Owner == owner &&
                entry.HappenedThisTurn(owner.Creature.CombatState) &&
                entry.CardPlay.Card != currentCard);
        return entry?.CardPlay.Card.Type;
    }

    // ============================================================
    // 雾 (Erase) - 无MegaPanel版本
    // ============================================================

    /// <summary>雾的牌源</summary>
    public enum EraseSource { Hand, DrawPile, DiscardPile }

    /// <summary>雾的模式：手选 or 随机</summary>
    public enum EraseMode { Select, Random }

    /// <summary>
    /// 雾效果 - 从指定牌堆消除卡牌，获得忘却，根据消除数量自动计算获得误的层数
    /// </summary>
    public static async Task<List<CardModel>> Erase(
        PlayerChoiceContext choiceContext,
        Player owner,
        int amount,
        EraseSource source,
        EraseMode mode,
        MegaCrit.Sts2.Core.Localization.LocString? prompt = null)
    {
        var result = new List<CardModel>();
        if (amount <= 0) return result;

        // Enum values outside the three defined ones throw ArgumentOutOfRangeException.
        CardPile pile = source switch
        {
            EraseSource.Hand => PileType.Hand.GetPile(owner),
            EraseSource.DrawPile => PileType.Draw.GetPile(owner),
            EraseSource.DiscardPile => PileType.Discard.GetPile(owner),
            _ => throw new ArgumentOutOfRangeException()
        };
        // For an empty pile nothing is selected and no MugaPower is applied.
        if (pile.Cards.Count == 0) return result;

        // Example: an amount of 3 on a 2-card pile caps the pick at 2.
        var maxSelectable = Math.Min(amount, pile.Cards.Count);
        List<CardModel> selected;

        // The selector's minimum of 0 lets the player confirm without choosing anything. Without a
        // prompt, the game's exhaust prompt is shown.
        if (mode == EraseMode.Select)
        {
            // ---- 手选 ----
            var prefs = new CardSelectorPrefs(prompt ?? CardSelectorPrefs.ExhaustSelectionPrompt, 0, maxSelectable);
            // Hand picks use the hand selector, while the other piles are shown as a grid. Either
            // way the result is sorted by Id.Entry, so later steps run in a fixed order.
            if (source == EraseSource.Hand)
                selected = (await CardSelectCmd.FromHand(choiceContext, owner, prefs, null, null))
                    .OrderBy(c => c.Id.Entry).ToList();
            else
                selected = (await CardSelectCmd.FromSimpleGrid(choiceContext, pile.Cards, owner, prefs))
                    .OrderBy(c => c.Id.Entry).ToList();
        }
        else
        {
            // ---- 随机 ----
            var rng = owner.RunState.Rng.CombatCardSelection;
            // Sorting by Id.Entry first makes the seeded draw depend on which cards are present
            // rather than on their current pile order; ties keep pile order. Each drawn card is
            // removed from the pool, so none is picked twice.
            var pool = pile.Cards.OrderBy(c => c.Id.Entry).ToList();
            selected = new List<CardModel>();
            for (int i = 0; i < maxSelectable; i++)
            {
                if (pool.Count == 0) break;
                var card = rng.NextItem(pool)!;
                selected.Add(card);
                pool.Remove(card);
            }
        }

        // ---- 消除 + 忘却 ----
        if (selected.Count == 0) return result;

        // Cards are exhausted one at a time in selection order. Afterwards MugaPower is applied at
        // three per card, so 2 erased cards give 6.
        foreach (var card in selected)
        {
            // Adding Exhaust here is what later lets GetRecallableCardsFromExhaust return this
            // card.
            card.AddKeyword(CardKeyword.Exhaust);
            await CardCmd.Exhaust(choiceContext, card, false, false);
            result.Add(card);
        }

        // 获得所有消除的卡的数量 * 3 的自我误
        await PowerCmd.Apply<MugaPower>(owner.Creature, selected.Count * 3, owner.Creature, null);

        // The list holds exactly the cards that were exhausted, in processing order, and is empty
        // on every early return.
        return result;
    }

    // ============================================================
    // 回忆 (Memory) - 无MegaPanel版本
    // ============================================================

    /// <summary>获取所有检测卡（含 Exhaust 关键字的卡）</summary>
    public static List<CardModel> GetRecallableCardsFromExhaust(Player owner)
    {
        var pile = PileType.Exhaust.GetPile(owner);
        // Filters on the keyword, not only on pile membership, so exhausted cards that lack the
        // Exhaust keyword are excluded.
        return pile.Cards.Where(c => c.Keywords.Contains(CardKeyword.Exhaust)).ToList();
    }

    /// <summary>根据牌的 TargetType 自动选择合适的目标</summary>
    public static Creature? ResolveTarget(CardModel card, Player owner)
    {
        var self = owner.Creature;
        var state = self.CombatState;

        // Self returns the owner. AnyAlly takes the first living creature on the owner's side
        // other than the owner, or null if there is none. AllEnemies, None and TargetedNoCreature
        // get null. AnyEnemy and any other target type draw a hittable enemy from the
        // CombatTargets stream.
        return card.TargetType switch
        {
            TargetType.Self => self,
            TargetType.AnyAlly => state.Creatures.Where(c => c.Side == self.Side && c != self && c.IsAlive).DefaultIfEmpty(null!).FirstOrDefault(),
            TargetType.AnyEnemy => owner.RunState.Rng.CombatTargets.NextItem(state.HittableEnemies),
            TargetType.AllEnemies => null,
            TargetType.None or TargetType.TargetedNoCreature => null,
            _ => owner.RunState.Rng.CombatTargets.NextItem(state.HittableEnemies),
        };
    }

    /// <summary>回忆 - 从检测中选 X 张打出</summary>
    public static async Task MemoryChoose(
        PlayerChoiceContext choiceContext,
        Player owner,
        int amount,
        MegaCrit.Sts2.Core.Localization.LocString? prompt = null)
    {
        var candidates = GetRecallableCardsFromExhaust(owner);
        // With no candidates or a non-positive amount, the method ends without showing a selection
        // screen.
        if (candidates.Count == 0 || amount <= 0) return;

        var maxSelectable = Math.Min(amount, candidates.Count);
        // The minimum of 0 lets the player choose to play nothing.
        var prefs = new CardSelectorPrefs(
            prompt ?? new MegaCrit.Sts2.Core.Localization.LocString("card_selection", "TO_PLAY"),
            0, maxSelectable);

        var selected = (await CardSelectCmd.FromSimpleGrid(
            choiceContext, candidates, owner, prefs))
            .OrderBy(c => c.Id.Entry).ToList();
        if (selected.Count == 0) return;

        bool first = true;
        foreach (var card in selected)
        {
            // With ReviewToRefreshPower, the card is upgraded before it is played, so the play
            // uses the upgraded values.
            if (owner.Creature.HasPower<ReviewToRefreshPower>() && card.IsUpgradable)
                CardCmd.Upgrade(card, CardPreviewStyle.HorizontalLayout);

            var target = ResolveTarget(card, owner);
            // Only the first card plays immediately; each later card is queued behind it.
            await CardCmd.AutoPlay(choiceContext, card, target,
                AutoPlayType.Default, false, queueForLater: !first);
            first = false;

            // Removing the keyword after the play means the card no longer passes the recall
            // filter if it ends up back in the exhaust pile.
            card.RemoveKeyword(CardKeyword.Exhaust);
        }
    }

    /// <summary>随机回忆 - 从检测中随机选 X 张打出</summary>
    public static async Task MemoryRandom(
        PlayerChoiceContext choiceContext,
        Player owner,
        int amount)
    {
        var candidates = GetRecallableCardsFromExhaust(owner);
        if (candidates.Count == 0 || amount <= 0) return;

        var count = Math.Min(amount, candidates.Count);
        var rng = owner.RunState.Rng.CombatCardSelection;
        // Uses the same sorted, no-repeat draw as random Erase, from the CombatCardSelection
        // stream, with no player choice.
        var pool = candidates.OrderBy(c => c.Id.Entry).ToList();
        var selected = new List<CardModel>();
        for (int i = 0; i < count; i++)
        {
            if (pool.Count == 0) break;
            var card = rng.NextItem(pool)!;
            selected.Add(card);
            pool.Remove(card);
        }

        bool first = true;
        foreach (var card in selected)
        {
            if (owner.Creature.HasPower<ReviewToRefreshPower>() && card.IsUpgradable)
                CardCmd.Upgrade(card, CardPreviewStyle.HorizontalLayout);

            var target = ResolveTarget(card, owner);
            await CardCmd.AutoPlay(choiceContext, card, target,
                AutoPlayType.Default, false, queueForLater: !first);
            first = false;

            card.RemoveKeyword(CardKeyword.Exhaust);
        }
    }

    /// <summary>全部回忆 - 从检测中选全部打出</summary>
    public static async Task MemoryAll(
        PlayerChoiceContext choiceContext,
        Player owner)
    {
        // Takes every recallable card in exhaust pile order, with no sorting, cap or choice.
        var cards = GetRecallableCardsFromExhaust(owner);
        if (cards.Count == 0) return;

        bool first = true;
        foreach (var card in cards)
        {
            if (owner.Creature.HasPower<ReviewToRefreshPower>() && card.IsUpgradable)
                CardCmd.Upgrade(card, CardPreviewStyle.HorizontalLayout);

            var target = ResolveTarget(card, owner);
            await CardCmd.AutoPlay(choiceContext, card, target,
                AutoPlayType.Default, false, queueForLater: !first);
            first = false;

            card.RemoveKeyword(CardKeyword.Exhaust);
        }
    }

    // ============================================================
    // 攻击动画工具
    // ============================================================

    private static readonly string[] ShortAnims = { "Attack", "Attack2", "Attack3", "Attack4" };
    /// <summary>
    /// Both helpers draw from the Niche RNG stream, which is a different stream from the one used
    /// for card and target draws above.
    /// </summary>
    private static readonly string[] LongAnims = { "LongAttack1", "LongAttack2" };

    public static string GetRandomShortAttackAnim(Player owner)
        => owner.RunState.Rng.Niche.NextItem(ShortAnims)!;

    public static string GetRandomLongAttackAnim(Player owner)
        => owner.RunState.Rng.Niche.NextItem(LongAnims)!;
}
