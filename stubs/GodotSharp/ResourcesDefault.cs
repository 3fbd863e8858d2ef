// Stand-in for the Godot engine's C# API: loaders for resource kinds other than fonts (none yet).
namespace Godot;

public static partial class ResourceLoader
{
    private static partial Resource? LoadOther(string fullPath) => null;
}
