// Stand-in for the Godot engine's C# API: tweens, advanced by the scene tree's frames.
using System.Reflection;

namespace Godot;

public partial class Tweener : RefCounted { }

public partial class Tween : RefCounted
{
    private readonly Node _bound;
    private readonly List<Step> _steps = new();
    private int _index;
    private double _elapsed;
    private bool _killed;

    private sealed class Step : Tweener
    {
        public double Duration;
        public Action<double>? Apply;   // progress 0..1
        public Action? Start;
        public bool Started;
    }

    internal Tween(Node bound) { _bound = bound; }

    public bool IsValid() => !_killed && _index < _steps.Count && IsInstanceValid(_bound);
    public void Kill() => _killed = true;

    public Tweener TweenInterval(double time) => Add(new Step { Duration = time });

    public Tweener TweenCallback(Callable callback) => Add(new Step { Start = callback.Call });

    public Tweener TweenProperty(GodotObject obj, NodePath property, Variant finalVal, double duration)
    {
        // Only public C# properties named by PascalCasing the snake_case path can be tweened;
        // Godot also takes subpaths such as position:x.
        var name = string.Concat(property.ToString().Split('_').Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p[1..]));
        var prop = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance)
            ?? throw new MissingMemberException(obj.GetType().Name, name);
        object? from = null;
        var step = new Step { Duration = duration };
        step.Start = () => from = prop.GetValue(obj);
        step.Apply = t =>
        {
            if (!IsInstanceValid(obj)) return;
            // Only Color, Vector2 and float interpolate; other values keep their start value until
            // progress 1, while Godot also interpolates int, Vector3 and more.
            object value = (from, finalVal.Obj) switch
            {
                (Color a, Color b) => Color.Lerp(a, b, (float)t),
                (Vector2 a, Vector2 b) => a + (b - a) * (float)t,
                (float a, _) => Mathf.Lerp(a, Convert.ToSingle(finalVal.Obj), (float)t),
                _ => t >= 1 ? finalVal.Obj! : from!,
            };
            prop.SetValue(obj, value);
        };
        return Add(step);
    }

    private Tweener Add(Step s) { _steps.Add(s); return s; }

    internal void Advance(double delta)
    {
        _elapsed += delta;
        while (IsValid())
        {
            var s = _steps[_index];
            if (!s.Started) { s.Started = true; s.Start?.Invoke(); }
            if (_elapsed < s.Duration) { s.Apply?.Invoke(_elapsed / s.Duration); return; }
            s.Apply?.Invoke(1);
            _elapsed -= s.Duration;
            _index++;
        }
    }
}

public sealed class NodePath
{
    private readonly string _path;
    public NodePath(string path) { _path = path; }
    public static implicit operator NodePath(string s) => new(s);
    public override string ToString() => _path;
}
