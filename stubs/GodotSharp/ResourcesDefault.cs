// Stand-in for the Godot engine's C# API: loaders for resource kinds other than fonts: images, scenes, Ogg sounds.
namespace Godot;

public static partial class ResourceLoader
{
    private static partial Resource? LoadOther(string fullPath) => Path.GetExtension(fullPath).ToLowerInvariant() switch
    {
        ".png" or ".jpg" or ".webp" => ImageTexture.CreateFromImage(Image.LoadFromFile(fullPath)),
        ".tscn" => PackedScene.FromText(File.ReadAllText(fullPath)),
        ".ogg" => AudioStreamOggVorbis.LoadFromBuffer(File.ReadAllBytes(fullPath)),
        _ => null,
    };

    public static T? Load<T>(string path, string? typeHint = null, CacheMode cacheMode = CacheMode.Reuse) where T : class =>
        Load(path, typeHint ?? "", cacheMode) as T;
}
