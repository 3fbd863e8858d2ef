// Stand-in for the game's API: powers (buffs and debuffs on creatures), and the game's Strength and Vulnerable.
using System.Runtime.CompilerServices;
using Godot;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Entities.Powers
{
    public enum PowerType { Buff, Debuff }

    /// <summary>Counter and Multi add amounts on one instance; Single keeps its first amount.</summary>
    public enum PowerStackType { Counter, Single, Multi }
}

namespace MegaCrit.Sts2.Core.Models
{
    public abstract class PowerModel : AbstractModel
    {
        public abstract PowerType Type { get; }
        public abstract PowerStackType StackType { get; }
        public int Amount { get; internal set; }
        public Creature Owner { get; internal set; } = null!;
        protected virtual bool IsVisibleInternal => true;
        public bool IsVisible => IsVisibleInternal;
        public void Flash() { }

        private object? _data;
        protected virtual object InitInternalData() => new();
        protected T GetInternalData<T>() => (T)(_data ??= InitInternalData());

        public LocString Description
        {
            get
            {
                var s = new LocString("powers", Id.Entry + ".description");
                foreach (var v in DynamicVars.All) s.Add(v.Name, v.BaseValue);
                AddDumbVariablesToDescription(s);
                return s;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddDumbVariablesToDescription(LocString description) { }

        public virtual Texture2D? Icon
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => ResourceLoader.Load($"res://images/powers/{Id.Entry.ToLowerInvariant()}.png") as Texture2D;
        }

        public virtual Texture2D? BigIcon
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => ResourceLoader.Load($"res://images/powers/big/{Id.Entry.ToLowerInvariant()}.png") as Texture2D;
        }

        public PowerModel ToMutable() => (PowerModel)ToMutableModel();

        protected override void AfterCloned() => _data = null;
    }
}

namespace MegaCrit.Sts2.Core.Models.Powers
{
    /// <summary>Adds its amount to the owner's Move damage.</summary>
    public sealed class StrengthPower : PowerModel
    {
        public override PowerType Type => PowerType.Buff;
        public override PowerStackType StackType => PowerStackType.Counter;

        public override decimal ModifyDamageAdditive(Creature? target, decimal amount, ValueProp props, Creature? dealer, CardModel? cardSource) =>
            dealer == Owner && props.HasFlag(ValueProp.Move) && !props.HasFlag(ValueProp.Unpowered) ? Amount : 0m;
    }

    /// <summary>The owner takes 50% more Move damage; one less at the end of each of its turns.</summary>
    public sealed class VulnerablePower : PowerModel
    {
        public override PowerType Type => PowerType.Debuff;
        public override PowerStackType StackType => PowerStackType.Counter;

        public override decimal ModifyDamageMultiplicative(Creature? target, decimal amount, ValueProp props, Creature? dealer, CardModel? cardSource) =>
            target == Owner && props.HasFlag(ValueProp.Move) && !props.HasFlag(ValueProp.Unpowered) ? 1.5m : 1m;

        public override async Task AfterTurnEnd(PlayerChoiceContext choiceContext, CombatSide side)
        {
            if (side == Owner.Side) await PowerCmd.ModifyAmount(this, -1m, null, null);
        }
    }
}
