// Stand-in for the Godot engine's C# API: objects, nodes, the scene tree with its frames, viewports.
using System.Reflection;

namespace Godot;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ScriptPathAttribute : Attribute
{
    public ScriptPathAttribute(string path) { }
}

public partial class GodotObject
{
    internal bool Freed;

    public static bool IsInstanceValid(GodotObject? instance) => instance != null && !instance.Freed;

    public virtual void Free() => Freed = true;

    /// <summary>Queues a call of the snake_case or PascalCase method for the next frame.</summary>
    public void CallDeferred(StringName method, params Variant[] args)
    {
        var name = string.Concat(method.Name.Split('_').Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p[1..]));
        var m = GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            ?? throw new MissingMethodException(GetType().Name, name);
        Engine.Tree?.Deferred.Enqueue(() => { if (IsInstanceValid(this)) m.Invoke(this, args.Select(a => a.Obj).ToArray()); });
    }
}

public partial class RefCounted : GodotObject { }

public partial class Resource : RefCounted
{
    public string ResourcePath { get; set; } = "";
}

public partial class MainLoop : GodotObject { }

public static partial class Engine
{
    internal static SceneTree? Tree;
    public static MainLoop? GetMainLoop() => Tree;
}

public partial class Node : GodotObject
{
    private readonly List<Node> _children = new();
    private Node? _parent;
    private SceneTree? _tree;
    private bool _readied;

    public string Name { get; set; } = "";

    public virtual void _Ready() { }
    public virtual void _ExitTree() { }
    public virtual void _Process(double delta) { }
    public virtual void _Input(InputEvent @event) { }
    public virtual void _UnhandledInput(InputEvent @event) { }
    public virtual void _UnhandledKeyInput(InputEvent @event) { }

    public SceneTree? GetTree() => _tree;
    public bool IsInsideTree() => _tree != null;
    public Node? GetParent() => _parent;
    public T? GetParent<T>() where T : class => _parent as T;
    public Node GetChild(int idx) => _children[idx < 0 ? _children.Count + idx : idx];
    public T GetChild<T>(int idx) where T : class => (T)(object)GetChild(idx);
    public Godot.Collections.Array<Node> GetChildren() { var a = new Godot.Collections.Array<Node>(); a.AddRange(_children); return a; }

    public Viewport? GetViewport()
    {
        for (Node? n = this; n != null; n = n._parent)
            if (n is Viewport v) return v;
        return null;
    }

    public void AddChild(Node node, bool forceReadableName = false)
    {
        // Throws when the node already has a parent; Godot logs an error and leaves the node where
        // it is.
        if (node._parent != null) throw new InvalidOperationException($"{node.Name} already has a parent");
        node._parent = this;
        // An unnamed node takes its type name, and sibling names may repeat; Godot makes every
        // sibling name unique.
        if (string.IsNullOrEmpty(node.Name)) node.Name = node.GetType().Name;
        _children.Add(node);
        if (_tree != null) node.Enter(_tree);
    }

    public void RemoveChild(Node node)
    {
        if (!_children.Remove(node)) return;
        if (node._tree != null) node.Exit();
        node._parent = null;
    }

    public Node? FindChild(string pattern, bool recursive = true, bool owned = true)
    {
        foreach (var c in _children)
        {
            // Only '*' works as a wildcard and owned is ignored; Godot also matches '?' and, with
            // owned true, only nodes that have an owner.
            if (Matches(c.Name, pattern)) return c;
            if (recursive && c.FindChild(pattern, true, owned) is { } found) return found;
        }
        return null;
    }

    private static bool Matches(string name, string pattern) =>
        pattern.Contains('*')
            ? System.Text.RegularExpressions.Regex.IsMatch(name, "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*") + "$")
            : name == pattern;

    public void QueueFree()
    {
        if (_tree != null) _tree.FreeQueue.Add(this);
        else Free();
    }

    public override void Free()
    {
        if (Freed) return;
        if (_parent != null) _parent.RemoveChild(this);
        else if (_tree != null) Exit();
        foreach (var c in _children.ToList()) c.Free();
        base.Free();
    }

    public Tween CreateTween()
    {
        var t = new Tween(this);
        _tree?.Tweens.Add(t);
        return t;
    }

    internal void Enter(SceneTree tree)
    {
        _tree = tree;
        foreach (var c in _children.ToList()) c.Enter(tree);
        if (!_readied && _tree != null)
        {
            _readied = true;
            _Ready();
        }
        OnEnteredTree();
    }

    private void Exit()
    {
        foreach (var c in _children.ToList()) c.Exit();
        _ExitTree();
        _tree = null;
    }

    internal virtual void OnEnteredTree() { }

    /// <summary>This node and its descendants, in tree order.</summary>
    internal IEnumerable<Node> Walk()
    {
        yield return this;
        foreach (var c in _children.ToList())
            foreach (var n in c.Walk()) yield return n;
    }
}

public partial class Viewport : Node
{
    /// <summary>
    /// Every viewport is taken as a fixed 1920 by 1080 screen, unlike Godot, where each viewport
    /// has its real size.
    /// </summary>
    public static readonly Vector2 ScreenSize = new(1920, 1080);
    private bool _handled;
    private Vector2 _mouse;
    private Control? _hovered;
    private BaseButton? _pressedButton;
    internal Control? FocusOwner;

    public void SetInputAsHandled() => _handled = true;
    public Vector2 GetMousePosition() => _mouse;
    public Control? GuiGetFocusOwner() => FocusOwner != null && IsInstanceValid(FocusOwner) ? FocusOwner : null;

    /// <summary>Sends an event the engine's way: _Input, the GUI, then _UnhandledKeyInput and _UnhandledInput.</summary>
    public void PushInput(InputEvent @event)
    {
        _handled = false;
        if (@event is InputEventMouse m) { _mouse = m.Position; m.GlobalPosition = m.Position; }
        var nodes = Walk().Reverse().ToList();
        foreach (var n in nodes)
        {
            if (_handled) return;
            if (IsInstanceValid(n) && n.IsInsideTree()) n._Input(@event);
        }
        if (_handled) return;
        GuiInput(@event);
        if (_handled) return;
        if (@event is InputEventKey)
            foreach (var n in nodes)
            {
                if (_handled) return;
                if (IsInstanceValid(n) && n.IsInsideTree()) n._UnhandledKeyInput(@event);
            }
        foreach (var n in nodes)
        {
            if (_handled) return;
            if (IsInstanceValid(n) && n.IsInsideTree()) n._UnhandledInput(@event);
        }
    }

    private void GuiInput(InputEvent @event)
    {
        if (@event is InputEventKey)
        {
            var focus = GuiGetFocusOwner();
            if (focus != null && focus.IsVisibleInTree() && focus.HandleGuiEvent(@event)) _handled = true;
            return;
        }
        if (@event is not InputEventMouse mouse) return;
        var top = ControlAt(mouse.Position);
        if (top != _hovered)
        {
            var old = _hovered;
            _hovered = top;
            if (old != null && IsInstanceValid(old)) old.NotifyMouse(false);
            top?.NotifyMouse(true);
        }
        if (mouse is InputEventMouseButton mb)
        {
            if (mb.Pressed) _pressedButton = top as BaseButton;
            else if (mb.ButtonIndex == MouseButton.Left && _pressedButton != null && _pressedButton == top && !_pressedButton.Disabled)
                _pressedButton.PressFromGui();
            if (!mb.Pressed) _pressedButton = null;
        }
        for (Control? c = top; c != null; c = c.GetParent() as Control)
        {
            c.HandleGuiEvent(@event);
            if (c.MouseFilter == Control.MouseFilterEnum.Stop || _handled) { _handled = true; break; }
        }
    }

    /// <summary>The topmost visible Control under the point that takes the mouse.</summary>
    public Control? ControlAt(Vector2 point)
    {
        Control? best = null;
        int bestLayer = int.MinValue;
        foreach (var n in Walk())
        {
            if (n is not Control c || !c.IsVisibleInTree() || c.MouseFilter == Control.MouseFilterEnum.Ignore) continue;
            if (!c.GetGlobalRect().HasPoint(point)) continue;
            int layer = c.CanvasLayerIndex;
            if (layer >= bestLayer) { best = c; bestLayer = layer; }
        }
        return best;
    }
}

public partial class Window : Viewport { }

public partial class SceneTree : MainLoop
{
    internal readonly Queue<Action> Deferred = new();
    internal readonly List<Node> FreeQueue = new();
    internal readonly List<Tween> Tweens = new();

    public Window Root { get; }

    public SceneTree()
    {
        Root = new Window { Name = "root" };
        Engine.Tree = this;
        Root.Enter(this);
    }

    /// <summary>Ends the tree: every node leaves it and is freed.</summary>
    public void Quit(int exitCode = 0)
    {
        // Frees the whole tree at once and ignores exitCode; Godot's Quit only asks the main loop
        // to stop, with that exit code.
        Root.Free();
        if (Engine.Tree == this) Engine.Tree = null;
    }

    /// <summary>One frame: deferred calls, tweens, _Process, redraws, queued frees.</summary>
    public void Step(double delta)
    {
        while (Deferred.Count > 0) Deferred.Dequeue()();
        foreach (var t in Tweens.ToList()) t.Advance(delta);
        Tweens.RemoveAll(t => !t.IsValid());
        foreach (var n in Root.Walk().ToList())
            if (GodotObject.IsInstanceValid(n) && n.IsInsideTree()) n._Process(delta);
        foreach (var n in Root.Walk().ToList())
            if (n is CanvasItem ci) ci.RedrawIfQueued();
        foreach (var n in FreeQueue.ToList()) n.Free();
        FreeQueue.Clear();
    }
}
