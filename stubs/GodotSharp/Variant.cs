// Stand-in for the Godot engine's C# API: Variant, Callable, StringName and the Godot collections.
namespace Godot
{
    public readonly struct Variant
    {
        public object? Obj { get; }
        public Variant(object? obj) { Obj = obj; }
        public T As<T>() => Obj is T t ? t : (T)Convert.ChangeType(Obj!, typeof(T));
        public static implicit operator Variant(bool v) => new(v);
        public static implicit operator Variant(string v) => new(v);
        public static implicit operator Variant(Color v) => new(v);
        public static implicit operator Variant(Vector3[] v) => new(v);
        public static implicit operator Variant(int[] v) => new(v);
        public static implicit operator Variant(GodotObject v) => new(v);
        public override string ToString() => Obj?.ToString() ?? "";
    }

    public readonly struct Callable
    {
        public Delegate Delegate { get; }
        private Callable(Delegate d) { Delegate = d; }
        public static Callable From(Action action) => new(action);
        public void Call() => Delegate.DynamicInvoke();
    }

    /// <summary>
    /// Equals and == are not overridden, so two instances with the same name are unequal here,
    /// unlike Godot's StringName, which compares equal by name.
    /// </summary>
    public sealed class StringName
    {
        public string Name { get; }
        public StringName(string name) { Name = name; }
        public static implicit operator StringName(string s) => new(s);
        public static implicit operator string(StringName s) => s.Name;
        public override string ToString() => Name;
    }
}

namespace Godot.Collections
{
    public class Dictionary : System.Collections.Generic.Dictionary<Variant, Variant>
    {
        public Dictionary() : base(new KeyComparer()) { }
        private sealed class KeyComparer : IEqualityComparer<Variant>
        {
            public bool Equals(Variant a, Variant b) => Object.Equals(a.Obj, b.Obj);
            public int GetHashCode(Variant v) => v.Obj?.GetHashCode() ?? 0;
        }
    }

    public class Array<T> : List<T>
    {
    }
}
