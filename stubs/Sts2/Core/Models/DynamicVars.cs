// Stand-in for the game's API: a model's named values (dynamic vars), its hover tips, and variables on localized strings.
using System.Runtime.CompilerServices;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Localization.DynamicVars
{
    public class DynamicVar(string name, decimal baseValue)
    {
        public string Name { get; } = name;
        public decimal BaseValue { get; set; } = baseValue;
        public int IntValue => (int)BaseValue;
        public void UpgradeValueBy(decimal amount) => BaseValue += amount;
        public DynamicVar Clone() => (DynamicVar)MemberwiseClone();
    }

    public class DamageVar : DynamicVar
    {
        public DamageVar(decimal baseValue, ValueProp props) : base("Damage", baseValue) { }
    }

    public class BlockVar(decimal baseValue, ValueProp props) : DynamicVar("Block", baseValue)
    {
        public ValueProp Props { get; } = props;
    }

    public class EnergyVar(int energy) : DynamicVar("Energy", energy);

    public class CardsVar(int cards) : DynamicVar("Cards", cards);

    public class PowerVar<T>(decimal amount) : DynamicVar(typeof(T).Name, amount) where T : PowerModel;

    public class DynamicVarSet
    {
        private readonly Dictionary<string, DynamicVar> _vars = new();

        public DynamicVarSet(IEnumerable<DynamicVar> vars)
        {
            foreach (var v in vars) _vars[v.Name] = v;
        }

        public DynamicVar this[string name] => _vars.TryGetValue(name, out var v) ? v : throw new KeyNotFoundException($"No dynamic var '{name}'.");
        public IEnumerable<DynamicVar> All => _vars.Values;
        public DamageVar Damage => (DamageVar)this["Damage"];
        public BlockVar Block => (BlockVar)this["Block"];
        public DynamicVar Energy => this["Energy"];
        public DynamicVar Cards => this["Cards"];
        public DynamicVar Strength => this["StrengthPower"];
        public DynamicVarSet Clone() => new(_vars.Values.Select(v => v.Clone()));
    }
}

namespace MegaCrit.Sts2.Core.HoverTips
{
    /// <summary>A model's tip; its text is read from the localization tables when shown.</summary>
    public class ModelHoverTip(LocString title, Func<LocString> description) : IHoverTip
    {
        public string Title => title.GetFormattedText();
        public string Description => description().GetFormattedText();
    }

    public static class HoverTipFactory
    {
        public static IHoverTip FromPower<T>() where T : PowerModel =>
            new ModelHoverTip(new("powers", typeof(T).Name + ".title"), () => ModelDb.Power<T>().Description);

        public static IHoverTip FromCard<T>() where T : CardModel =>
            new ModelHoverTip(new("cards", typeof(T).Name + ".title"), () => new("cards", typeof(T).Name + ".description"));
    }
}

namespace MegaCrit.Sts2.Core.Localization
{
    public static class LocStringVariables
    {
        private static readonly ConditionalWeakTable<LocString, Dictionary<string, object>> Vars = new();

        public static void Add(this LocString s, string name, decimal value) => Vars.GetOrCreateValue(s)[name] = value;
        public static IReadOnlyDictionary<string, object> Variables(this LocString s) => Vars.GetOrCreateValue(s);
    }
}
