// Stand-in for the game's API: a run (one player), its seeded random streams, and the local player.
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Random;
using MegaCrit.Sts2.Core.Rooms;

namespace MegaCrit.Sts2.Core.Random
{
    /// <summary>A random stream from a seed string (hashed the same way on every machine).</summary>
    public class Rng(string seed)
    {
        private readonly System.Random _random = new(seed.Aggregate(17, (h, c) => unchecked(h * 31 + c)));

        public int NextInt(int maxExclusive) => _random.Next(maxExclusive);

        public T? NextItem<T>(IEnumerable<T> items)
        {
            var list = items as IReadOnlyList<T> ?? items.ToList();
            return list.Count == 0 ? default : list[NextInt(list.Count)];
        }

        public void Shuffle<T>(IList<T> list)
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                var j = NextInt(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }

    public class RunRngSet(string seed)
    {
        public Rng CombatCardGeneration { get; } = new(seed + "/card_generation");
        public Rng CombatCardSelection { get; } = new(seed + "/card_selection");
        public Rng CombatTargets { get; } = new(seed + "/targets");
        public Rng Shuffle { get; } = new(seed + "/shuffle");
        public Rng Niche { get; } = new(seed + "/niche");
    }
}

namespace MegaCrit.Sts2.Core.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>Up to count distinct items, picked with the stream.</summary>
        public static List<T> TakeRandom<T>(this IEnumerable<T> items, int count, Rng rng)
        {
            var pool = items.ToList();
            var taken = new List<T>();
            while (taken.Count < count && pool.Count > 0)
            {
                var item = pool[rng.NextInt(pool.Count)];
                pool.Remove(item);
                taken.Add(item);
            }
            return taken;
        }
    }
}

namespace MegaCrit.Sts2.Core.Runs
{
    public class RunState(string seed)
    {
        public RunRngSet Rng { get; } = new(seed);
        public List<Player> Players { get; } = new();
        public CardMultiplayerConstraint CardMultiplayerConstraint => CardMultiplayerConstraint.None;
    }

    public class ActChangeSynchronizer
    {
        public bool IsLocalPlayerReady { get; private set; }
        public void SetLocalPlayerReady() => IsLocalPlayerReady = true;
    }

    public class RunManager
    {
        public static RunManager Instance { get; } = new();
        public RunState? State { get; private set; }
        public ActChangeSynchronizer ActChangeSynchronizer { get; private set; } = new();

        /// <summary>A run with one player: the character's HP, gold, deck and starting relics.</summary>
        public async Task<Player> StartRun(CharacterModel character, string seed = "seed")
        {
            Combat.CombatManager.Instance.Abandon();
            State = new RunState(seed);
            ActChangeSynchronizer = new();
            var player = new Player(character, State);
            State.Players.Add(player);
            foreach (var card in character.StartingDeck)
            {
                var copy = card.ToMutable();
                copy.Owner = player;
                player.Deck.List.Add(copy);
            }
            foreach (var relic in character.StartingRelics) await RelicCmd.Obtain(relic.ToMutable(), player);
            return player;
        }
    }
}

namespace MegaCrit.Sts2.Core.Context
{
    using MegaCrit.Sts2.Core.Runs;

    public static class LocalContext
    {
        public static bool IsMe(Player? player) => player != null && RunManager.Instance.State?.Players.FirstOrDefault() == player;
    }
}
