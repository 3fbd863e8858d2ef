// Stand-in for the game's API: creatures, players, monsters, value props, choice contexts, rooms and unlock state.
using MegaCrit.Sts2.Core.Animation;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Runs;
using MegaCrit.Sts2.Core.Unlocks;

namespace MegaCrit.Sts2.Core.ValueProps
{
    [Flags]
    public enum ValueProp { None = 0, Move = 1, Unblockable = 2, Unpowered = 4, SkipHurtAnim = 8 }
}

namespace MegaCrit.Sts2.Core.GameActions.Multiplayer
{
    /// <summary>Where a player's choices come from during an action.</summary>
    public abstract class PlayerChoiceContext { }
    public class ThrowingPlayerChoiceContext : PlayerChoiceContext { }
    public class BlockingPlayerChoiceContext : PlayerChoiceContext { }
}

namespace MegaCrit.Sts2.Core.Unlocks
{
    public partial class UnlockState { }
}

namespace MegaCrit.Sts2.Core.Models.Monsters
{
    /// <summary>A monster's part: the attack it intends each turn.</summary>
    public class MonsterModel(int attackDamage)
    {
        public int AttackDamage { get; set; } = attackDamage;
        public bool IntendsToAttack => AttackDamage > 0;
    }
}

namespace MegaCrit.Sts2.Core.Entities.Creatures
{
    public class Creature(string name, int maxHp, CombatSide side, Player? player = null, MonsterModel? monster = null)
    {
        public string Name { get; } = name;
        public int MaxHp { get; set; } = maxHp;
        public int CurrentHp { get; set; } = maxHp;
        public int Block { get; set; }
        public CombatSide Side { get; } = side;
        public Player? Player { get; } = player;
        public MonsterModel? Monster { get; } = monster;
        public bool IsPlayer => Player != null;
        public bool IsAlive => CurrentHp > 0;
        public bool IsDead => !IsAlive;
        public CombatState? CombatState { get; internal set; }
        public CreatureAnimator? Animator { get; set; }
        internal readonly List<PowerModel> PowerList = new();
        public IReadOnlyList<PowerModel> Powers => PowerList;
        public T? GetPower<T>() where T : PowerModel => PowerList.OfType<T>().FirstOrDefault();
        public int GetPowerAmount<T>() where T : PowerModel => GetPower<T>()?.Amount ?? 0;
        public bool HasPower<T>() where T : PowerModel => GetPower<T>() != null;
    }

    public record DamageResult;
}

namespace MegaCrit.Sts2.Core.Entities.Players
{
    using MegaCrit.Sts2.Core.Entities.Creatures;

    public class Player
    {
        public Player(CharacterModel character, RunState runState)
        {
            Character = character;
            RunState = runState;
            Creature = new Creature(character.Id.Entry, character.StartingHp, CombatSide.Player, this);
            Gold = character.StartingGold;
        }

        public CharacterModel Character { get; }
        public RunState RunState { get; }
        public Creature Creature { get; }
        public UnlockState UnlockState { get; } = new();
        public int Gold { get; set; }
        public int Energy { get; set; }
        public int MaxEnergy => Character.MaxEnergy;
        public CardPile Deck { get; } = new();
        internal readonly List<RelicModel> RelicList = new();
        public IReadOnlyList<RelicModel> Relics => RelicList;
        public List<PotionModel> Potions { get; } = new();
    }
}

namespace MegaCrit.Sts2.Core.Rooms
{
    public enum RoomType { Monster, Elite }

    public abstract class AbstractRoom
    {
        public abstract RoomType RoomType { get; }
    }

    public class CombatRoom(RoomType roomType) : AbstractRoom
    {
        public override RoomType RoomType { get; } = roomType;
    }
}
