/*
 * Loads textures by path with two strategies and logs every step: Godot's ResourceLoader first,
 * then a direct image file read when the file exists. Results are cached by path, and a cached
 * entry is reused only while it is still a live Godot object.
 */
namespace RyoshuMod;

using System;
using System.Collections.Generic;
using Godot;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models;

internal static class RyoshuTextureHelper
{
    /// <summary>
    /// Only successful loads are stored here; a failed load returns null without being cached, so
    /// the next call tries again.
    /// </summary>
    private static readonly Dictionary<string, Texture2D?> TextureCache = new();
    
    public static Texture2D? LoadTexture(string path)
    {
        // Entries that are null, or whose Godot object has been freed, are dropped here and then
        // reloaded below.
        if (TextureCache.TryGetValue(path, out var cached))
        {
            // Проверяем не выгружен ли ресурс Godot
            if (cached != null && GodotObject.IsInstanceValid(cached))
                return cached;

            TextureCache.Remove(path);
        }

        Texture2D? texture = null;

        Log.Info($"[LoadTexture] Trying path: {path}");
        Log.Info($"[LoadTexture] StartsWith res:// = {path.StartsWith("res://")}");
        Log.Info($"[LoadTexture] FileExists = {Godot.FileAccess.FileExists(path)}");

        // 1. Пробуем через ResourceLoader (как Godot хочет)
        try
        {
            // CacheMode.Reuse lets Godot hand back its own cached resource for this path instead
            // of loading it again.
            texture = ResourceLoader.Load<Texture2D>(
                path,
                null,
                ResourceLoader.CacheMode.Reuse
            );

            if (texture != null)
            {
                Log.Info("[LoadTexture] Loaded via ResourceLoader ✅");
                TextureCache[path] = texture;
                return texture;
            }
            else
            {
                Log.Info("[LoadTexture] ResourceLoader returned NULL ❌");
            }
        }
        catch (System.Exception ex)
        {
            Log.Info($"[LoadTexture] ResourceLoader EXCEPTION ❌: {ex}");
        }

        // 2. fallback: прямой Image.LoadFromFile
        if (Godot.FileAccess.FileExists(path))
        {
            try
            {
                Log.Info("[LoadTexture] Loading via Image.LoadFromFile...");
                var image = Godot.Image.LoadFromFile(path);
                Log.Info($"[LoadTexture] Image size: {image.GetWidth()}x{image.GetHeight()}");

                // An image with zero width or height is rejected, leaving texture null.
                if (image.GetWidth() > 0 && image.GetHeight() > 0)
                {
                    texture = ImageTexture.CreateFromImage(image);
                    Log.Info("[LoadTexture] Created ImageTexture ✅");
                }
                else
                {
                    Log.Info("[LoadTexture] Image invalid (0 size) ❌");
                }
            }
            catch (System.Exception ex)
            {
                Log.Info($"[LoadTexture] Image.LoadFromFile EXCEPTION ❌: {ex}");
            }
        }
        else
        {
            Log.Info("[LoadTexture] File does NOT exist ❌");
        }

        // 3. финал
        if (texture == null)
        {
            Log.Info($"[LoadTexture] FINAL FAIL ❌: {path}");
            return null;
        }

        // Only the fallback route reaches this line, because a ResourceLoader success has already
        // returned earlier.
        TextureCache[path] = texture;
        return texture;
    }
}
