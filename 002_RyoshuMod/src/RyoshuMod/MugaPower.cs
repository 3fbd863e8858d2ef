/*
 * A stacking buff that scales its owner's direct attacks up and incoming direct attacks down, and
 * adds bonus stacks when Poise or Bleed grow. Once per combat, at the start of its owner's turn
 * with more than 30 stacks, it mutes the music, plays the Ego animation and offers up to three
 * distinct EGO cards. A chosen card goes to the top of the hand at zero cost for that turn. A flag
 * set at the first trigger blocks repeats, and combat end clears it and restores the music.
 */
using System.Threading.Tasks;
using Godot;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.Audio;
using MegaCrit.Sts2.Core.Random;
using MegaCrit.Sts2.Core.Rooms;
using MegaCrit.Sts2.Core.ValueProps;

namespace RyoshuMod;

public sealed class MugaPower : PowerModel
{
    // 通过状态表现，每次战斗只能有一次
    private bool _alreadyEgoThisCombat;

    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Multi;

    protected override IEnumerable<DynamicVar> CanonicalVars => new[]
    {
        new DynamicVar("MugaThreshold", 30m),
    };

    public bool AlreadyEgoThisCombat
    {
        get => _alreadyEgoThisCombat;
        private set
        {
            if (_alreadyEgoThisCombat == value) return;
            // Skipping unchanged writes means AssertMutable runs only when the flag really flips.
            AssertMutable(); _alreadyEgoThisCombat = value;
        }
    }

    public override decimal ModifyDamageMultiplicative(
        Creature? target,
        decimal amount,
        ValueProp props,
        Creature? dealer,
        CardModel? cardSource)
    {
        // 不影响反伤，吸血等间接伤害
        if (!props.HasFlag(ValueProp.Move)
            || (props.HasFlag(ValueProp.Move) && props.HasFlag(ValueProp.Unblockable)))
            return 1m;
        
        // When the owner both deals and takes the hit, the dealer branch wins and damage goes up.
        if (dealer == this.Owner)
        {
            // Each stack adds 2%: at 20 stacks the owner's attacks deal 1.4 times.
            return 1m + this.Amount * 0.02M;
        }
        
        if (target == this.Owner)
        {
            // Each stack takes 1% off incoming hits: 20 stacks gives 0.8, and from 100 stacks on
            // the clamp holds it at 0.
            var mult = 1m - this.Amount * 0.01M;
            if (mult < 0m) mult = 0m;
            return mult;
        }
        
        return 1m;
    }
    
    public override async Task AfterPowerAmountChanged(
        PowerModel power,
        decimal amount,
        Creature? applier,
        CardModel? cardSource)
    {
        if (cardSource == null)
        {
            Log.Info("cardSource == null");
            return;
        }

        // One bonus step per 10 stacks: at 30 stacks this is 3, giving 6 Poise or 3 extra Bleed.
        var bonusStacks = this.Amount / 10;
        // Nothing happens when there are no bonus steps or the amount changed was not a gain.
        if (bonusStacks <= 0 || amount <= 0m) return;
        
        if (power is PoisePower && power.Owner == this.Owner)
        {
            this.Flash();
            await RyoshuCombatHelper.GainPoisePower(
                this.Owner.Player!,
                bonusStacks * 2);
        }
        else if (power is BleedPower && power.Owner != this.Owner)
        {
            this.Flash();
            // Bleed is boosted only when it grows on a creature other than this power's owner.
            await PowerCmd.Apply<BleedPower>(
                power.Owner,       // 给出血持有者叠
                bonusStacks,          // 每 10 叠 +1
                this.Owner,
                null);
        }
    }
    
    public override async Task AfterPlayerTurnStart(
        PlayerChoiceContext choiceContext, Player player)
    {
        if (player != this.Owner.Player)
        {
            return; 
        }

        // 层数未超过阈值则不触发
        if (this.Amount <= this.DynamicVars["MugaThreshold"].IntValue)
        {
            return;
        }

        if (AlreadyEgoThisCombat)
        {
            return;
        }

        Log.Info("[MugaPower] Executing EGO selection");

        // The flag is set before the character and pool checks, so an early return there still
        // uses up this combat's one trigger.
        AlreadyEgoThisCombat = true;

        if (this.Owner.Player!.Character is not Ryoshu ryoshu)
        {
            Log.Info("[MugaPower] ERROR: Character not Ryoshu");
            return;
        }
        
        NAudioManager.Instance?.SetBgmVol(0.0f);
        await CreatureCmd.TriggerAnim(this.Owner, "Ego", 0.1f);
        RyoshuAudioHelper.PlayBgm("res://audio/ryoshu/araya_bgm.ogg");
        var poolList = ryoshu.EgoPool.GetUnlockedCards(player.UnlockState, player.RunState.CardMultiplayerConstraint).ToList();
        if (poolList.Count == 0)
        {
            Log.Info("[MugaPower] ERROR: EgoPool empty");
            return;
        }

        // 随机抽 3 张（不重复）
        var rng = player.RunState.Rng.CombatCardGeneration;
        // Distinct removes duplicate entries, so the three picks are different cards; with fewer
        // than three in the pool the loop stops early and offers fewer.
        var pool = poolList.Distinct().ToList();
        var cards = new List<CardModel>();

        for (int i = 0; i < 3 && pool.Count > 0; i++)
        {
            var picked = rng.NextItem(pool);
            pool.Remove(picked!);
            cards.Add(player.Creature.CombatState.CreateCard(picked!, player));
        }
        Log.Info($"[MugaPower] Offering {cards.Count} EGO cards");
        
        // 弹出选牌界面
        var selected = await CardSelectCmd.FromChooseACardScreen(
            choiceContext,
            cards,
            player,
            canSkip: true);

        if (selected != null)
        {
            Log.Info($"[MugaPower] Selected: {selected.GetType().Name}");
            
            // The chosen card costs 0 for this turn or until it is played.
            selected.EnergyCost.SetThisTurnOrUntilPlayed(0, false);
            
            await CardPileCmd.Add(
                selected,
                PileType.Hand,
                CardPilePosition.Top,
                source: null,
                addedByPlayer: false);
        }
        else
        {
            Log.Info("[MugaPower] Player skipped EGO");
        }
    }

    public override Task AfterCombatEnd(CombatRoom c)
    {
        // Clearing the flag lets the EGO selection fire again in the next combat.
        AlreadyEgoThisCombat = false;
        NAudioManager.Instance?.SetBgmVol(0.3f);
        RyoshuAudioHelper.StopBgm();
        return Task.CompletedTask;
    }
}
