// Stand-in for the Godot engine's C# API: res:// and user:// paths, resource loading, OS and GD.
namespace Godot;

public static partial class ProjectSettings
{
    private static readonly List<string> Mounts = new();

    /// <summary>Mounts a folder at res:// (the stand-in takes unpacked folders, not packs).</summary>
    public static bool LoadResourcePack(string pack, bool replaceFiles = true, int offset = 0)
    {
        if (!Directory.Exists(pack)) return false;
        Mounts.Add(Path.GetFullPath(pack));
        return true;
    }

    /// <summary>res:// resolves against the mounted folders (the first that holds the file); user:// against the user data folder.</summary>
    public static string GlobalizePath(string path)
    {
        if (path.StartsWith("user://")) return Path.Combine(OS.GetUserDataDir(), path["user://".Length..]);
        if (!path.StartsWith("res://")) return path;
        var rel = path["res://".Length..];
        foreach (var m in Mounts)
        {
            var full = Path.Combine(m, rel);
            if (File.Exists(full) || Directory.Exists(full)) return full;
        }
        return Path.Combine(Mounts.FirstOrDefault() ?? Path.GetTempPath(), rel);
    }
}

public static partial class OS
{
    private static string? _userDataDir;
    /// <summary>Requests made through ShellOpen, in order (nothing is opened).</summary>
    public static List<string> ShellOpenRequests { get; } = new();

    /// <summary>Set by the host; by default a folder under the system temp dir.</summary>
    public static void SetUserDataDir(string dir) => _userDataDir = dir;

    public static string GetUserDataDir()
    {
        var dir = _userDataDir ?? Path.Combine(Path.GetTempPath(), "godot-user");
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static Error ShellOpen(string uri)
    {
        ShellOpenRequests.Add(uri);
        return Error.Ok;
    }
}

public enum Error { Ok = 0, Failed = 1, FileNotFound = 7 }

public static partial class ResourceLoader
{
    public enum CacheMode { Ignore, Reuse, Replace }

    public static bool Exists(string path, string typeHint = "") => File.Exists(ProjectSettings.GlobalizePath(path));

    public static Resource? Load(string path, string typeHint = "", CacheMode cacheMode = CacheMode.Reuse)
    {
        var full = ProjectSettings.GlobalizePath(path);
        if (!File.Exists(full)) return null;
        Resource? res = Path.GetExtension(full).ToLowerInvariant() switch
        {
            ".ttf" or ".otf" => FontFile.FromFile(full),
            _ => LoadOther(full),
        };
        if (res != null) res.ResourcePath = path;
        return res;
    }

    private static partial Resource? LoadOther(string fullPath);
}

public static partial class GD
{
    public static T? Load<T>(string path) where T : class => ResourceLoader.Load(path) as T;
    public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
    public static void PushError(params object[] what) => Console.Error.WriteLine("ERROR: " + string.Concat(what));
}
