// Stand-in for the Godot engine's C# API: images and textures (a texture is a loaded image's size and path), TextureRect.
namespace Godot;

public partial class Image : Resource
{
    private int _width, _height;
    public string SourcePath { get; private set; } = "";

    public int GetWidth() => _width;
    public int GetHeight() => _height;

    public static Image LoadFromFile(string path)
    {
        var img = new Image { SourcePath = path };
        var full = ProjectSettings.GlobalizePath(path);
        if (!File.Exists(full)) return img;
        var b = File.ReadAllBytes(full);
        // Only a PNG header is read, for width and height; other formats or a missing file give a
        // 0×0 image with no pixels, while Godot decodes the whole image.
        if (b.Length < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return img;
        img._width = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(16));
        img._height = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(20));
        return img;
    }
}

public partial class Texture2D : Resource
{
    public virtual int GetWidth() => 0;
    public virtual int GetHeight() => 0;
    public virtual string SourcePath => ResourcePath;
}

public partial class ImageTexture : Texture2D
{
    private Image _image = new();
    public static ImageTexture CreateFromImage(Image image) => new() { _image = image };
    public override int GetWidth() => _image.GetWidth();
    public override int GetHeight() => _image.GetHeight();
    public override string SourcePath => ResourcePath != "" ? ResourcePath : _image.SourcePath;
}

public partial class TextureRect : Control
{
    public enum ExpandModeEnum { IgnoreSize = 1 }
    public enum StretchModeEnum { KeepAspectCentered = 5 }

    public Texture2D? Texture { get; set; }
    public ExpandModeEnum ExpandMode { get; set; }
    public StretchModeEnum StretchMode { get; set; }
}

public partial class Control
{
    public float AnchorRight { get; set; }
    public float AnchorBottom { get; set; }
}

public partial class GridContainer : Container { }

public partial class MarginContainer : Container { }
