// Stand-in for the Godot engine's C# API: fonts and the text server; glyph outlines are read from the
// font file itself through StbTrueTypeSharp.
using StbTrueTypeSharp;
using static StbTrueTypeSharp.StbTrueType;

namespace Godot;

public partial class Font : Resource
{
    internal Rid FontRid;
    /// <summary>
    /// Only this font's own RID is listed, and none when loading failed; Godot's Font.get_rids also
    /// lists the RIDs of the font's fallbacks, which this stub does not have.
    /// </summary>
    public Godot.Collections.Array<Rid> GetRids() { var a = new Godot.Collections.Array<Rid>(); if (FontRid.Id != 0) a.Add(FontRid); return a; }
}

public partial class FontFile : Font
{
    public Error LoadDynamicFont(string path)
    {
        try { FontRid = TextServerManager.GetPrimaryInterface().Register(File.ReadAllBytes(path)); }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidDataException) { return Error.Failed; }
        return Error.Ok;
    }

    internal static FontFile FromFile(string fullPath)
    {
        var f = new FontFile();
        f.LoadDynamicFont(fullPath);
        return f;
    }
}

public static partial class ThemeDB
{
    /// <summary>The engine's own font: here DejaVu Sans from the system's fonts-dejavu-core.</summary>
    public const string FallbackFontPath = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
    private static Font? _fallback;
    public static Font FallbackFont => _fallback ??= FontFile.FromFile(FallbackFontPath);
}

public static partial class TextServerManager
{
    private static readonly TextServer Primary = new();
    public static TextServer GetPrimaryInterface() => Primary;
}

public partial class TextServer : RefCounted
{
    private readonly Dictionary<ulong, stbtt_fontinfo> _fonts = new();
    private readonly List<byte[]> _data = new();

    internal Rid Register(byte[] data)
    {
        var offset = GetFontOffsetForIndex(data, 0);
        var info = (offset < 0 ? null : CreateFont(data, offset)) ?? throw new InvalidDataException("not a font file");
        lock (_fonts)
        {
            _data.Add(data);
            var rid = new Rid((ulong)_data.Count);
            _fonts[rid.Id] = info;
            return rid;
        }
    }

    private static unsafe int GetFontOffsetForIndex(byte[] data, int index)
    {
        fixed (byte* p = data) return stbtt_GetFontOffsetForIndex(p, index);
    }

    private stbtt_fontinfo Info(Rid rid) { lock (_fonts) return _fonts[rid.Id]; }

    /// <summary>
    /// The size and the variation selector are ignored in this stub, while Godot's advanced text
    /// server looks up a variant glyph when the selector is nonzero.
    /// </summary>
    public long FontGetGlyphIndex(Rid fontRid, long size, long @char, long variationSelector) =>
        stbtt_FindGlyphIndex(Info(fontRid), (int)@char);

    public Vector2 FontGetGlyphAdvance(Rid fontRid, long size, long glyph)
    {
        var info = Info(fontRid);
        int advance, lsb;
        unsafe { stbtt_GetGlyphHMetrics(info, (int)glyph, &advance, &lsb); }
        return new(advance * stbtt_ScaleForMappingEmToPixels(info, size), 0);
    }

    /// <summary>
    /// The glyph's outline at the size: "points" (x, y down, tag: 1 on-curve, 0 quadratic control,
    /// 2 cubic control), "contours" (index of each contour's last point) and "orientation".
    /// </summary>
    public unsafe Godot.Collections.Dictionary FontGetGlyphContours(Rid font, long size, long index)
    {
        var info = Info(font);
        float scale = stbtt_ScaleForMappingEmToPixels(info, size);
        stbtt_vertex* v = null;
        int n = stbtt_GetGlyphShape(info, (int)index, &v);
        var points = new List<Vector3>();
        var contours = new List<int>();
        int start = 0;
        void EndContour()
        {
            int last = points.Count - 1;
            if (last > start && points[last].X == points[start].X && points[last].Y == points[start].Y) { points.RemoveAt(last); last--; }
            if (last >= start) contours.Add(last);
        }
        Vector3 P(float x, float y, int tag) => new(x * scale, -y * scale, tag);
        for (int i = 0; i < n; i++)
        {
            var e = v[i];
            switch (e.type)
            {
                case STBTT_vmove:
                    if (i > 0) EndContour();
                    start = points.Count;
                    points.Add(P(e.x, e.y, 1));
                    break;
                case STBTT_vline:
                    points.Add(P(e.x, e.y, 1));
                    break;
                case STBTT_vcurve:
                    points.Add(P(e.cx, e.cy, 0));
                    points.Add(P(e.x, e.y, 1));
                    break;
                case STBTT_vcubic:
                    points.Add(P(e.cx, e.cy, 2));
                    points.Add(P(e.cx1, e.cy1, 2));
                    points.Add(P(e.x, e.y, 1));
                    break;
            }
        }
        if (n > 0) EndContour();
        if (v != null) stbtt_FreeShape(info, v);
        // Orientation is fixed to true in this stub, whereas Godot derives it from the outline's
        // winding.
        return new Godot.Collections.Dictionary
        {
            ["points"] = points.ToArray(),
            ["contours"] = contours.ToArray(),
            ["orientation"] = true,
        };
    }
}
