// Stand-in for the game's API: the asset cache that loads resources by res:// path and keeps them.
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Godot;

namespace MegaCrit.Sts2.Core.Assets;

public class AssetCache
{
    public static AssetCache Instance { get; } = new();

    private readonly ConcurrentDictionary<string, Resource> _cache = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual Resource? LoadAsset(string path)
    {
        if (_cache.TryGetValue(path, out var cached)) return cached;
        var res = ResourceLoader.Load(path);
        if (res != null) _cache[path] = res;
        return res;
    }
}
