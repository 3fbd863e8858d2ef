// Stand-in for the Godot engine's C# API: instance ids, signals by name, node paths, packed scenes read from .tscn text.
using System.Text.RegularExpressions;

namespace Godot;

public partial class GodotObject
{
    private static ulong _nextId;
    private ulong _id;
    private readonly Dictionary<string, List<Callable>> _connections = new();

    /// <summary>
    /// The id is assigned on the first call here, while Godot assigns it when the object is
    /// created.
    /// </summary>
    public ulong GetInstanceId() => _id != 0 ? _id : _id = Interlocked.Increment(ref _nextId);

    public Error Connect(StringName signal, Callable callable, uint flags = 0)
    {
        // A repeated connection is added again and flags are ignored; Godot rejects a duplicate
        // connection with an error.
        if (!_connections.TryGetValue(signal, out var list)) _connections[signal] = list = new();
        list.Add(callable);
        return Error.Ok;
    }

    public void Disconnect(StringName signal, Callable callable) => _connections.GetValueOrDefault(signal)?.Remove(callable);

    public Godot.Collections.Array<Dictionary<string, object>> GetSignalConnectionList(StringName signal)
    {
        var list = new Godot.Collections.Array<Dictionary<string, object>>();
        foreach (var c in _connections.GetValueOrDefault(signal) ?? new())
            list.Add(new() { ["signal"] = (string)signal, ["callable"] = c, ["flags"] = 0 });
        return list;
    }

    public Error EmitSignal(StringName signal, params Variant[] args)
    {
        foreach (var c in (_connections.GetValueOrDefault(signal) ?? new()).ToList())
            c.Delegate.DynamicInvoke(args.Take(c.Delegate.Method.GetParameters().Length).Select(a => a.Obj).ToArray());
        return Error.Ok;
    }
}

public partial class Node
{
    public T GetNode<T>(string path) where T : class
    {
        Node n = this;
        // A leading / is dropped, so an absolute path resolves from this node, unlike Godot, which
        // resolves it from the tree's root.
        foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            n = part == ".." ? n.GetParent()! : n.GetChildren().FirstOrDefault(c => c.Name == part) ?? throw new InvalidOperationException($"Node not found: {path}");
        return (T)(object)n;
    }
}

public static class Vector2Extensions
{
    public static Vector2 Lerp(this Vector2 from, Vector2 to, float weight) => from + (to - from) * weight;
}

public partial class PackedScene : Resource
{
    private readonly List<(string Name, string Type, string? Parent)> _nodes = new();

    public static PackedScene FromText(string text)
    {
        var scene = new PackedScene();
        // Only the [node] headers are read; Godot also loads each node's properties and resources.
        foreach (Match m in Regex.Matches(text, @"^\[node ([^\]]*)\]", RegexOptions.Multiline))
        {
            string? Attr(string key) => Regex.Match(m.Groups[1].Value, key + "=\"([^\"]*)\"") is { Success: true } a ? a.Groups[1].Value : null;
            scene._nodes.Add((Attr("name")!, Attr("type") ?? "Node", Attr("parent")));
        }
        return scene;
    }

    public Node Instantiate()
    {
        Node? root = null;
        foreach (var (name, type, parent) in _nodes)
        {
            var t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).FirstOrDefault(x => x.Name == type && typeof(Node).IsAssignableFrom(x))
                ?? throw new InvalidOperationException($"Unknown node type {type}");
            var node = (Node)Activator.CreateInstance(t)!;
            node.Name = name;
            if (root == null) root = node;
            else root.GetNode<Node>(parent == "." ? "" : parent!).AddChild(node);
        }
        return root ?? throw new InvalidOperationException("Empty scene");
    }

    public T Instantiate<T>() where T : class => (T)(object)Instantiate();

    private static IEnumerable<Type> Types(System.Reflection.Assembly a)
    {
        try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.OfType<Type>(); }
    }
}
