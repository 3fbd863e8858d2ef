// Stand-in for the game's API: a combat (state, turns, card plays, victory), its history, and the hooks it calls on models.
using Godot;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Combat.History;
using MegaCrit.Sts2.Core.Combat.History.Entries;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Nodes;
using MegaCrit.Sts2.Core.Nodes.Rooms;
using MegaCrit.Sts2.Core.Rooms;

namespace MegaCrit.Sts2.Core.Combat.History.Entries
{
    public class CardPlayStartedEntry(CardPlay cardPlay, CombatState combatState, int roundNumber)
    {
        public CardPlay CardPlay { get; } = cardPlay;
        public int RoundNumber { get; } = roundNumber;
        public bool HappenedThisTurn(CombatState? state) => state == combatState && state.RoundNumber == RoundNumber;
    }
}

namespace MegaCrit.Sts2.Core.Combat.History
{
    public class CombatHistory
    {
        internal readonly List<CardPlayStartedEntry> Plays = new();
        public IEnumerable<CardPlayStartedEntry> CardPlaysStarted => Plays;
    }
}

namespace MegaCrit.Sts2.Core.Combat
{
    public enum CombatSide { Player, Enemy }

    public class CombatState(CombatRoom room)
    {
        public CombatRoom Room { get; } = room;
        public int RoundNumber { get; internal set; }
        internal readonly List<Creature> CreatureList = new();
        private readonly Dictionary<Player, Dictionary<PileType, CardPile>> _piles = new();
        public IReadOnlyList<Creature> Creatures => CreatureList;
        public IEnumerable<Creature> Enemies => CreatureList.Where(c => c.Side == CombatSide.Enemy);
        public IEnumerable<Creature> HittableEnemies => Enemies.Where(c => c.IsAlive);
        public IEnumerable<Player> Players => CreatureList.Where(c => c.Player != null).Select(c => c.Player!);
        public IEnumerable<Creature> GetOpponentsOf(Creature creature) => CreatureList.Where(c => c.Side != creature.Side);

        public Dictionary<PileType, CardPile> Piles(Player player) =>
            _piles.TryGetValue(player, out var p) ? p : _piles[player] = new[] { PileType.Draw, PileType.Hand, PileType.Discard, PileType.Exhaust }.ToDictionary(t => t, t => new CardPile());

        public T CreateCard<T>(Player owner) where T : CardModel => (T)CreateCard(ModelDb.Card<T>(), owner);

        public CardModel CreateCard(CardModel card, Player owner)
        {
            var copy = card.ToMutable();
            copy.Owner = owner;
            return copy;
        }
    }

    /// <summary>Every model a hook reaches: the powers of each creature in the combat, then each player's relics.</summary>
    public static class Hook
    {
        public static List<AbstractModel> Listeners(CombatState? state)
        {
            var players = state?.Players.ToList() ?? RunPlayers();
            var powers = state?.Creatures.SelectMany(c => c.Powers) ?? [];
            return powers.Cast<AbstractModel>().Concat(players.SelectMany(p => p.Relics)).ToList();
        }

        private static List<Player> RunPlayers() => Runs.RunManager.Instance.State?.Players ?? new();

        private static bool Active(AbstractModel m) => m switch
        {
            PowerModel p => p.Owner.Powers.Contains(p),
            RelicModel r => r.Owner.Relics.Contains(r),
            _ => true,
        };

        public static async Task Each(CombatState? state, Func<AbstractModel, Task> hook)
        {
            foreach (var m in Listeners(state))
                if (Active(m)) await hook(m);
        }
    }

    /// <summary>The combat in progress: turns, card plays and the end of combat.</summary>
    public class CombatManager
    {
        public static CombatManager Instance { get; } = new();
        public CombatHistory History { get; private set; } = new();
        public CombatState? State { get; private set; }
        public Player? Player { get; private set; }
        public bool? LastCombatWon { get; private set; }
        public const int CardsPerTurn = 5;
        /// <summary>
        /// Every dummy attacks for this fixed amount each turn in this stub, while the game's
        /// monsters pick their moves and damage from their own models.
        /// </summary>
        public const int DummyAttack = 6;
        private static readonly PlayerChoiceContext Ctx = new ThrowingPlayerChoiceContext();
        private int _playsInProgress;
        private readonly Queue<(CardModel Card, Creature? Target)> _queued = new();

        /// <summary>Enters a combat against training dummies, each with the given HP and an attack every turn.</summary>
        public async Task StartCombat(Player player, int enemies, int hp, bool elite)
        {
            var room = new CombatRoom(elite ? RoomType.Elite : RoomType.Monster);
            State = new CombatState(room);
            Player = player;
            History = new CombatHistory();
            LastCombatWon = null;
            _playsInProgress = 0;
            _queued.Clear();
            State.CreatureList.Add(player.Creature);
            player.Creature.CombatState = State;
            player.Creature.Animator = player.Character.GenerateAnimator(new MegaSprite(new Node2D { Name = player.Character.Id.Entry }));
            for (var i = 0; i < enemies; i++)
                State.CreatureList.Add(new Creature($"TrainingDummy{i}", hp, CombatSide.Enemy, null, new MonsterModel(DummyAttack)) { CombatState = State });
            var draw = State.Piles(player)[PileType.Draw].List;
            draw.AddRange(player.Deck.Cards.Select(c => State.CreateCard(c, player)));
            player.RunState.Rng.Shuffle.Shuffle(draw);
            NCombatRoom.Instance = new NCombatRoom { Name = "CombatRoom" };
            NGame.Instance ??= new NGame { Name = "Game" };
            await Hook.Each(State, m => m.AfterRoomEntered(room));
            await StartPlayerTurn();
        }

        private async Task StartPlayerTurn()
        {
            var state = State!;
            state.RoundNumber++;
            await Hook.Each(state, m => m.BeforeSideTurnStart(Ctx, CombatSide.Player, state));
            Player!.Creature.Block = 0;
            Player.Energy = Player.MaxEnergy;
            await CardPileCmd.Draw(Ctx, CardsPerTurn, Player);
            await Hook.Each(state, m => m.AfterSideTurnStart(CombatSide.Player, state));
            await Hook.Each(state, m => m.AfterPlayerTurnStart(Ctx, Player));
        }

        /// <summary>Plays a hand card: it must be playable and affordable; its cost is paid.</summary>
        public async Task PlayFromHand(CardModel card, Creature? target)
        {
            if (State == null || !PileType.Hand.GetPile(Player!).Cards.Contains(card)) throw new InvalidOperationException("That card is not in the hand.");
            if (card.Keywords.Contains(CardKeyword.Unplayable)) throw new InvalidOperationException($"{card.Id.Entry} can't be played.");
            if (card.EnergyCost.Current > Player!.Energy) throw new InvalidOperationException("Not enough energy.");
            if (card.TargetType == TargetType.AnyEnemy && target is not { IsAlive: true, Side: CombatSide.Enemy }) throw new InvalidOperationException("It needs an enemy target.");
            Player.Energy -= card.EnergyCost.Current;
            await Play(card, target);
        }

        /// <summary>Plays the card once the play in progress has ended (its card filed, AfterCardPlayed run), in order; at once when none is.</summary>
        internal Task PlayLater(CardModel card, Creature? target)
        {
            if (_playsInProgress == 0) return Play(card, target);
            _queued.Enqueue((card, target));
            return Task.CompletedTask;
        }

        /// <summary>A play, then the plays queued during it.</summary>
        internal async Task Play(CardModel card, Creature? target)
        {
            _playsInProgress++;
            try { await PlayNow(card, target); }
            finally { _playsInProgress--; }
            while (_playsInProgress == 0 && State != null && _queued.TryDequeue(out var next)) await Play(next.Card, next.Target);
        }

        /// <summary>The history entry, OnPlay and its replays, then discard or exhaust (a Power leaves the piles), then AfterCardPlayed.</summary>
        private async Task PlayNow(CardModel card, Creature? target)
        {
            var state = State!;
            foreach (var pile in state.Piles(card.Owner!).Values) pile.List.Remove(card);
            var play = new CardPlay(card, target);
            History.Plays.Add(new CardPlayStartedEntry(play, state, state.RoundNumber));
            for (var i = 0; i <= card.BaseReplayCount && State == state; i++) await card.Play(Ctx, play);
            card.EnergyCost.ResetThisTurn();
            if (State != state) return;
            if (card.Type != CardType.Power)
                state.Piles(card.Owner!)[card.Keywords.Contains(CardKeyword.Exhaust) ? PileType.Exhaust : PileType.Discard].List.Add(card);
            await Hook.Each(state, m => m.AfterCardPlayed(Ctx, play));
            await CheckEnd();
        }

        /// <summary>Ends the player's turn: discard the hand, take an extra turn or let the enemies act, then a new turn.</summary>
        public async Task EndTurn()
        {
            var state = State ?? throw new InvalidOperationException("No combat.");
            var piles = state.Piles(Player!);
            foreach (var c in piles[PileType.Hand].Cards) c.EnergyCost.ResetThisTurn();
            piles[PileType.Discard].List.AddRange(piles[PileType.Hand].Cards);
            piles[PileType.Hand].List.Clear();
            await Hook.Each(state, m => m.AfterTurnEnd(Ctx, CombatSide.Player));
            if (Hook.Listeners(state).Any(m => m.ShouldTakeExtraTurn(Player!)))
            {
                await StartPlayerTurn();
                await Hook.Each(state, m => m.AfterTakingExtraTurn(Player!));
                return;
            }
            await Hook.Each(state, m => m.BeforeSideTurnStart(Ctx, CombatSide.Enemy, state));
            foreach (var e in state.HittableEnemies) e.Block = 0;
            await Hook.Each(state, m => m.AfterSideTurnStart(CombatSide.Enemy, state));
            foreach (var e in state.HittableEnemies.ToList())
                if (Player!.Creature.IsAlive && e.IsAlive && e.Monster!.IntendsToAttack)
                    await DamageCmd.Attack(e.Monster!.AttackDamage).FromMonster(e).Targeting(Player.Creature).WithAttackerAnim("Attack", 0f).Execute(Ctx);
            await Hook.Each(state, m => m.AfterTurnEnd(Ctx, CombatSide.Enemy));
            if (!await CheckEnd()) await StartPlayerTurn();
        }

        /// <summary>Drops the combat in progress, as leaving the run does.</summary>
        internal void Abandon()
        {
            State = null;
            NCombatRoom.Instance = null;
        }

        /// <summary>Ends the combat once every enemy or the player is dead; true when it ended.</summary>
        public async Task<bool> CheckEnd()
        {
            var state = State;
            if (state == null) return true;
            var won = !state.HittableEnemies.Any();
            if (!won && Player!.Creature.IsAlive) return false;
            if (won) await Hook.Each(state, m => m.AfterCombatVictory(state.Room));
            if (won) Saves.SaveManager.Instance.Progress.RecordCombatWon(Player!, state.Room.RoomType == RoomType.Elite);
            await Hook.Each(state, m => m.AfterCombatEnd(state.Room));
            Player!.Creature.PowerList.Clear();
            Player.Creature.Block = 0;
            Player.Creature.CombatState = null;
            State = null;
            NCombatRoom.Instance = null;
            LastCombatWon = won;
            return true;
        }
    }
}
