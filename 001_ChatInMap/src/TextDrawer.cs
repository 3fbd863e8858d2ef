/*
 * Turns a string into outline polylines taken from font glyph contours and hands them to placement
 * on the map drawing. Draw checks that the map drawing node is alive, calls
 * ExtractOutlineContours, and passes the result to DragPlaceHandler. Extraction picks a font
 * through LoadFont: a user font from the fonts folder, the game font for the current language, or
 * the theme fallback. It walks the text with a cursor and flattens each glyph contour into line
 * segments via ContourToPolyline and the Bezier helpers. It then shifts everything so the topmost
 * point sits at y = 0. The font list and loaded fonts are cached in static fields guarded by
 * _fontLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Godot;
using MegaCrit.Sts2.Core.Nodes.Screens.Map;

namespace ChatInMap;

/// <summary>
/// Extracts outline contours (vector strokes) from a font glyph.
/// Each glyph is a set of closed polygons; we draw their outlines so it
/// looks like hand-drawing instead of a solid filled letter.
/// </summary>
public static class TextDrawer
{
    /// <summary>
    /// Pixel size passed to every text server query; the spacing constants below scale from it,
    /// e.g. line height 64 × 1.2 = 76.8 and a space 64 × 0.4 = 25.6.
    /// </summary>
    private const int FontSize = 64;
    /// <summary>
    /// Number of line segments each Bezier curve is split into; more steps give smoother outlines
    /// and more points per glyph.
    /// </summary>
    private const int BezierSteps = 16;

    public static void Draw(string text)
    {
        // Drawing is skipped silently when the map's drawing node is absent or already freed, so
        // calling this off the map screen does nothing.
        var drawings = MapTextPatch.Drawings;
        if (drawings == null || !GodotObject.IsInstanceValid(drawings)) return;

        var contours = ExtractOutlineContours(text);
        // Null covers no text server, a font with no RIDs, or text that produced no glyph
        // outlines, such as text made only of spaces.
        if (contours == null || contours.AllPolylines.Count == 0)
        {
            MainFile.Logger.Warn($"No contours for '{text}'");
            return;
        }

        DragPlaceHandler.StartPlacement(contours, drawings);
    }

    public class TextContours
    {
        /// <summary>
        /// Each inner list is one outline in glyph pixel units, already offset by its character
        /// position and shifted so the top of the text is at y = 0.
        /// </summary>
        public List<List<Vector2>> AllPolylines = new List<List<Vector2>>();
        /// <summary>
        /// Width is the larger of the measured cursor advance and a rough estimate of half the font
        /// size per character, so it is never below that estimate.
        /// </summary>
        public float TotalWidth;
        public float TotalHeight;
    }

    public static TextContours ExtractOutlineContours(string text)
    {
        var font = LoadFont();
        var ts = TextServerManager.GetPrimaryInterface();
        if (ts == null) return null;

        // The first RID of the chosen font is queried first; the game font's RIDs serve as
        // fallbacks for missing glyphs.
        var rids = font.GetRids();
        if (rids.Count == 0) return null;
        var fontRid = rids[0];

        var result = new TextContours();
        float cursorX = 0f;
        float cursorY = 0f;
        float lineHeight = FontSize * 1.2f;
        // topY and bottomY start at the float extremes so the first point replaces them; topY
        // staying at MaxValue means no point was emitted.
        float topY = float.MaxValue;
        float bottomY = float.MinValue;
        float widestLineX = 0f;
        bool isTtf = false;
        bool orientationResolved = false;

        // Pass 1: collect (shifted) polylines per line, tracking topY across whole text.
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            // A line break records the line's width, resets x and moves down one line height; a \r
            // followed by \n is consumed as a single break, so "a\r\nb" advances y by 76.8 once,
            // not twice.
            if (ch == '\n' || ch == '\r')
            {
                widestLineX = Math.Max(widestLineX, cursorX);
                cursorX = 0f;
                cursorY += lineHeight;
                if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                continue;
            }
            if (ch == ' ')
            {
                // Spaces get a fixed advance of 25.6 instead of a font query.
                cursorX += FontSize * 0.4f;
                continue;
            }

            try
            {
                long gi = ts.FontGetGlyphIndex(fontRid, FontSize, ch, 0);
                var useFontRid = fontRid;
                // Glyph index 0 means the font lacks the character; the game font's sub-fonts are
                // searched in order, and the first hit supplies both the RID and the index used
                // for contours and advance.
                if (gi == 0)
                {
                    // Try each sub-font until we find one that has the glyph
                    foreach (var rid in LoadGameFont().GetRids())
                    {
                        long altGi = ts.FontGetGlyphIndex(rid, FontSize, ch, 0);
                        if (altGi != 0) { useFontRid = rid; gi = altGi; break; }
                    }
                    if (gi == 0)
                    {
                        // An unrenderable character still advances the cursor by half the font
                        // size (32), so following glyphs do not overlap the gap.
                        cursorX += FontSize * 0.5f;
                        continue;
                    }
                }

                var contoursDict = ts.FontGetGlyphContours(useFontRid, FontSize, gi);
                if (contoursDict == null || contoursDict.Count == 0)
                {
                    cursorX += FontSize * 0.5f;
                    continue;
                }

                if (!orientationResolved && contoursDict.ContainsKey("orientation"))
                {
                    isTtf = false;
                    orientationResolved = true;
                }

                // points holds x, y and a point-type flag in Z; contours holds the index of the
                // last point of each contour, so contours [3, 9] mean points 0–3 and 4–9.
                var pointsArr = contoursDict.ContainsKey("points") ? contoursDict["points"].As<Vector3[]>() : null;
                var contourIndices = contoursDict.ContainsKey("contours") ? contoursDict["contours"].As<int[]>() : null;
                if (pointsArr == null || contourIndices == null)
                {
                    cursorX += FontSize * 0.5f;
                    continue;
                }

                int start = 0;
                foreach (var end in contourIndices)
                {
                    var polyline = ContourToPolyline(pointsArr, start, end);
                    if (polyline.Count >= 2)
                    {
                        var shifted = new List<Vector2>(polyline.Count);
                        foreach (var p in polyline)
                        {
                            float x = cursorX + p.X;
                            // Glyph coordinates are added to the cursor, and y is accumulated per
                            // line so later lines sit lower; the running extremes feed TotalHeight
                            // and the final shift.
                            float y = (isTtf ? -p.Y : p.Y) + cursorY;
                            shifted.Add(new Vector2(x, y));
                            if (y < topY) topY = y;
                            if (y > bottomY) bottomY = y;
                        }
                        result.AllPolylines.Add(shifted);
                    }
                    start = end + 1;
                }

                // The advance comes from whichever font actually supplied the glyph, so mixed-font
                // text is spaced by the fallback font's metrics.
                var advance = ts.FontGetGlyphAdvance(useFontRid, FontSize, gi);
                cursorX += advance.X;
            }
            catch (Exception ex)
            {
                // A failing glyph is logged and treated like a missing one, so one bad character
                // does not abort the whole string.
                MainFile.Logger.Warn($"Glyph error for '{ch}': {ex.Message}");
                cursorX += FontSize * 0.5f;
            }
        }

        float lineRawWidth = 0f;
        float estimatedLineX = 0f;
        // This estimate counts every non-break character, spaces included, as 32 pixels wide; for
        // "ab" with real advances of 70 the width stays 70, while a run of narrow glyphs falls
        // back to the estimate.
        foreach (char c in text)
        {
            if (c == '\n' || c == '\r') { lineRawWidth = Math.Max(lineRawWidth, estimatedLineX); estimatedLineX = 0f; continue; }
            estimatedLineX += FontSize * 0.5f;
        }
        lineRawWidth = Math.Max(lineRawWidth, estimatedLineX);
        result.TotalWidth = Math.Max(Math.Max(widestLineX, cursorX), lineRawWidth);
        // Height falls back to the font size when no points were recorded or all points share one
        // y.
        result.TotalHeight = bottomY > topY ? bottomY - topY : FontSize;

        // Pass 2: shift Y so that topY = 0, then return.
        if (topY != float.MaxValue)
        {
            // Subtracting topY moves the highest point to y = 0; if it was at -50, every point
            // moves down by 50.
            foreach (var pl in result.AllPolylines)
            {
                for (int i = 0; i < pl.Count; i++)
                    pl[i] = new Vector2(pl[i].X, pl[i].Y - topY);
            }
        }

        return result.AllPolylines.Count > 0 ? result : null;
    }

    /// <summary>
    /// Point type comes from Z: about 1 is on-curve, above 1.5 is a cubic control, and anything
    /// else is treated as a quadratic control; ranges instead of equality tolerate float error.
    /// </summary>
    private static bool IsOnCurve(Vector3 p) => p.Z > 0.5f && p.Z < 1.5f;
    private static bool IsCubicCtrl(Vector3 p) => p.Z > 1.5f;
    private static Vector2 Vec2(Vector3 p) => new(p.X, p.Y);

    /// <summary>
    /// Flattens points[start..end] inclusive into a polyline, wrapping so the last point connects
    /// back to the first. On-curve points are copied, and controls emit BezierSteps points each. A
    /// curve starts from the last emitted point, or from the previous contour point when nothing
    /// has been emitted yet.
    /// </summary>
    private static List<Vector2> ContourToPolyline(Vector3[] points, int start, int end)
    {
        var result = new List<Vector2>();
        int count = end - start + 1;
        // A contour of fewer than two points yields an empty list, which the caller drops along
        // with any other result under two points.
        if (count < 2) return result;

        for (int i = 0; i < count; i++)
        {
            var p = points[start + i];
            var next = points[start + (i + 1) % count];

            if (IsOnCurve(p))
            {
                result.Add(Vec2(p));
            }
            else if (IsCubicCtrl(p))
            {
                var prev = result.Count > 0 ? result[^1] : Vec2(points[start + (i - 1 + count) % count]);
                // Two cubic controls in a row form one cubic segment ending at the point after
                // them; i++ skips the second control because it is consumed here.
                if (IsCubicCtrl(next))
                {
                    var after = points[start + (i + 2) % count];
                    AddCubicBezier(result, prev, Vec2(p), Vec2(next), Vec2(after));
                    i++;
                }
                else
                {
                    // A lone cubic control is drawn as a quadratic to the next point.
                    AddQuadBezier(result, prev, Vec2(p), Vec2(next));
                }
            }
            else // quadratic control (Z == 0): implicit on-curve midpoint = (p + next) / 2
            {
                var prev = result.Count > 0 ? result[^1] : Vec2(points[start + (i - 1 + count) % count]);
                var pv = Vec2(p);
                // Consecutive quadratic controls imply an on-curve point halfway between them;
                // with controls at (10,0) and (20,0) the curve ends at (15,0), and the next
                // iteration starts from there.
                var curveEnd = IsOnCurve(next) ? Vec2(next) : (Vec2(p) + Vec2(next)) / 2f;
                AddQuadBezier(result, prev, pv, curveEnd);
            }
        }

        // Outlines of more than two points are closed by repeating the first point, unless the
        // ends are already within half a pixel.
        if (result.Count > 2)
        {
            if (result[0].DistanceTo(result[^1]) > 0.5f)
                result.Add(result[0]);
        }

        return result;
    }

    private static void AddQuadBezier(List<Vector2> result, Vector2 p0, Vector2 p1, Vector2 p2)
    {
        // Samples t = 1/16 … 1 only, leaving out t = 0 because p0 is already the last point in the
        // list; the final sample equals p2.
        for (int i = 1; i <= BezierSteps; i++)
        {
            float t = (float)i / BezierSteps;
            float u = 1f - t;
            result.Add(new Vector2(
                u * u * p0.X + 2f * u * t * p1.X + t * t * p2.X,
                u * u * p0.Y + 2f * u * t * p1.Y + t * t * p2.Y));
        }
    }

    private static void AddCubicBezier(List<Vector2> result, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
    {
        // Same sampling as the quadratic with cubic weights; the last sample lands exactly on p3.
        for (int i = 1; i <= BezierSteps; i++)
        {
            float t = (float)i / BezierSteps;
            float u = 1f - t;
            result.Add(new Vector2(
                u * u * u * p0.X + 3f * u * u * t * p1.X + 3f * u * t * t * p2.X + t * t * t * p3.X,
                u * u * u * p0.Y + 3f * u * u * t * p1.Y + 3f * u * t * t * p2.Y + t * t * t * p3.Y));
        }
    }

    /// <summary>
    /// User fonts live in a fonts folder under the game's user data directory; RefreshFontList
    /// creates it if it is missing.
    /// </summary>
    public static string FontFolderPath => Path.Combine(OS.GetUserDataDir(), "ChatInMap", "fonts");

    /// <summary>
    /// Sentinel name stored in config meaning the game font; its list entry carries an empty path.
    /// </summary>
    public const string DefaultFontName = "(Default Font)";
    private static List<(string Name, string Path)> _cachedFontList;

    /// <summary>
    /// Returns the cached list when present, otherwise scans the folder once; the returned list is
    /// shared, so callers must not modify it.
    /// </summary>
    public static List<(string Name, string Path)> GetAvailableFonts()
    {
        lock (_fontLock)
            if (_cachedFontList != null) return _cachedFontList;
        RefreshFontList();
        return _cachedFontList;
    }

    private static readonly object _fontLock = new object();
    private static readonly Dictionary<string, FontFile> _fontCache = new Dictionary<string, FontFile>();

    /// <summary>
    /// The game font is cached together with the language it was loaded for, so a language change
    /// forces a reload.
    /// </summary>
    private static Font _gameFontCached;
    private static string _gameFontLang;

    /// <summary>
    /// Maps language codes to bundled font resources; the Latin-script languages share one font.
    /// </summary>
    private static readonly Dictionary<string, string> GameFontPaths = new Dictionary<string, string>
    {
        {"jpn", "res://fonts/jpn/NotoSansCJKjp-Regular.otf"},
        {"zhs", "res://fonts/zhs/NotoSansMonoCJKsc-Regular.otf"},
        {"zht", "res://fonts/jpn/NotoSansCJKjp-Regular.otf"},
        {"kor", "res://fonts/kor/GyeonggiCheonnyeonBatangBold.ttf"},
        {"rus", "res://fonts/rus/FiraSansExtraCondensed-Regular.ttf"},
        {"tha", "res://fonts/tha/CSChatThaiUI.ttf"},
        {"eng", "res://fonts/kreon_regular.ttf"},
        {"deu", "res://fonts/kreon_regular.ttf"}, {"esp", "res://fonts/kreon_regular.ttf"},
        {"fra", "res://fonts/kreon_regular.ttf"}, {"ita", "res://fonts/kreon_regular.ttf"},
        {"pol", "res://fonts/kreon_regular.ttf"}, {"ptb", "res://fonts/kreon_regular.ttf"},
        {"spa", "res://fonts/kreon_regular.ttf"}, {"tur", "res://fonts/kreon_regular.ttf"},
    };

    public static Font LoadGameFont()
    {
        var lang = Locale.CurrentLang;
        if (_gameFontCached != null && _gameFontLang == lang) return _gameFontCached;
        // The language is recorded before loading, so even a lookup that ends on the theme
        // fallback is cached for that language.
        _gameFontLang = lang;

        if (GameFontPaths.TryGetValue(lang, out var resPath))
        {
            try
            {
                var font = GD.Load<FontFile>(resPath);
                if (font != null) { _gameFontCached = font; return font; }
            }
            catch { }
        }

        // Fallback paths
        var paths = new[] { "res://fonts/kreon_regular.ttf", "res://fonts/jpn/NotoSansCJKjp-Regular.otf" };
        // When the language has no entry or its font fails to load, fixed bundled fonts are tried
        // in order, then the theme's fallback font.
        foreach (var p in paths)
        {
            try { var f = GD.Load<FontFile>(p); if (f != null) { _gameFontCached = f; return f; } }
            catch { }
        }
        _gameFontCached = ThemeDB.FallbackFont;
        return _gameFontCached;
    }

    public static void RefreshFontList()
    {
        // Builds a fresh list of .ttf then .otf files, sorted by ordinal name, with the default
        // entry inserted first. On a scan error the list stays as far as it got, possibly empty,
        // and still replaces the cache.
        var list = new List<(string Name, string Path)>();
        var dir = FontFolderPath;
        try
        {
            Directory.CreateDirectory(dir);
            foreach (var pattern in new[] { "*.ttf", "*.otf" })
            {
                foreach (var path in Directory.GetFiles(dir, pattern))
                {
                    var name = System.IO.Path.GetFileNameWithoutExtension(path);
                    list.Add((name, path));
                }
            }
            list.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.Ordinal));
            list.Insert(0, (DefaultFontName, ""));
        }
        catch (Exception ex) { MainFile.Logger.Warn("Failed to scan fonts: " + ex.Message); }
        lock (_fontLock) _cachedFontList = list;
        MainFile.Logger.Info($"Font list: {list.Count} fonts in {dir}");
    }

    // ─── Font loading ───────────────────────────────────────
    public static Font LoadFont()
    {
        // Resolution order: the default sentinel goes straight to the game font; otherwise the
        // entry named in config is tried, then the first custom font in list order that loads,
        // then the game font. An unknown name therefore quietly uses another custom font.
        var preferred = Config.Data.FontName;
        if (preferred == DefaultFontName) return LoadGameFont();

        var list = GetAvailableFonts();
        // Try preferred
        foreach (var (name, path) in list)
            if (name == preferred && path != "")
            {
                var f = LoadFontCached(path);
                if (f != null) return f;
            }
        // Try any available custom font
        foreach (var (name, path) in list)
        {
            if (name == DefaultFontName) continue;
            var f = LoadFontCached(path);
            if (f != null) return f;
        }
        return LoadGameFont();
    }

    private static FontFile LoadFontCached(string absolutePath)
    {
        // Only successful loads are cached; a file that fails is reopened and retried on every
        // call.
        lock (_fontLock) { if (_fontCache.TryGetValue(absolutePath, out var cf)) return cf; }
        try
        {
            var font = new FontFile();
            // A result other than Error.Ok returns null, so LoadFont moves on to the next
            // candidate.
            if (font.LoadDynamicFont(absolutePath) != Error.Ok) return null;
            lock (_fontLock) _fontCache[absolutePath] = font;
            return font;
        }
        catch (Exception ex) { MainFile.Logger.Warn("Failed to load font " + absolutePath + ": " + ex.Message); return null; }
    }
}
