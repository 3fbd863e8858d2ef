// Stand-in for the Godot engine's C# API: vectors, colours, transforms and math helpers.
using System.Globalization;

namespace Godot;

public struct Vector2 : IEquatable<Vector2>
{
    public float X, Y;
    public Vector2(float x, float y) { X = x; Y = y; }
    public static readonly Vector2 Zero = new(0, 0);
    public static readonly Vector2 One = new(1, 1);
    public float Length() => MathF.Sqrt(X * X + Y * Y);
    public float DistanceTo(Vector2 o) => (this - o).Length();
    public Vector2 Normalized() { var l = Length(); return l == 0 ? Zero : new(X / l, Y / l); }
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.X - b.X, a.Y - b.Y);
    public static Vector2 operator *(Vector2 a, float s) => new(a.X * s, a.Y * s);
    public static Vector2 operator /(Vector2 a, float s) => new(a.X / s, a.Y / s);
    public bool Equals(Vector2 o) => X == o.X && Y == o.Y;
    public override bool Equals(object? o) => o is Vector2 v && Equals(v);
    public override int GetHashCode() => HashCode.Combine(X, Y);
    /// <summary>
    /// Prints at most two decimals, whereas Godot's Vector2 prints its full components.
    /// </summary>
    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"({X:0.##}, {Y:0.##})");
}

public struct Vector3
{
    public float X, Y, Z;
    public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
}

public struct Rect2
{
    public Vector2 Position, Size;
    public Rect2(Vector2 position, Vector2 size) { Position = position; Size = size; }
    public bool HasPoint(Vector2 p) => p.X >= Position.X && p.Y >= Position.Y && p.X < Position.X + Size.X && p.Y < Position.Y + Size.Y;
}

public struct Transform2D
{
    public Vector2 X, Y, Origin;
    public Transform2D(Vector2 x, Vector2 y, Vector2 origin) { X = x; Y = y; Origin = origin; }
    public static Transform2D Translated(Vector2 origin, Vector2 scale) => new(new(scale.X, 0), new(0, scale.Y), origin);
    public Transform2D AffineInverse()
    {
        float det = X.X * Y.Y - X.Y * Y.X;
        var ix = new Vector2(Y.Y / det, -X.Y / det);
        var iy = new Vector2(-Y.X / det, X.X / det);
        var inv = new Transform2D(ix, iy, Vector2.Zero);
        inv.Origin = Vector2.Zero - inv.BasisXform(Origin);
        return inv;
    }
    private Vector2 BasisXform(Vector2 v) => new(X.X * v.X + Y.X * v.Y, X.Y * v.X + Y.Y * v.Y);
    public static Vector2 operator *(Transform2D t, Vector2 v) => t.BasisXform(v) + t.Origin;
}

public struct Color
{
    public float R, G, B, A;
    public Color(float r, float g, float b, float a = 1f) { R = r; G = g; B = b; A = a; }
    /// <summary>Hex "RRGGBB" or "RRGGBBAA", with or without '#'.</summary>
    public Color(string code)
    {
        var h = code.TrimStart('#');
        float C(int i) => int.Parse(h.Substring(i, 2), NumberStyles.HexNumber) / 255f;
        // Only six or eight hex digits are read; Godot's Color(string) also takes three- and
        // four-digit codes and named colours.
        R = C(0); G = C(2); B = C(4); A = h.Length >= 8 ? C(6) : 1f;
    }
    public static Color Lerp(Color a, Color b, float t) => new(a.R + (b.R - a.R) * t, a.G + (b.G - a.G) * t, a.B + (b.B - a.B) * t, a.A + (b.A - a.A) * t);
    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"({R:0.##}, {G:0.##}, {B:0.##}, {A:0.##})");
}

public readonly struct Rid
{
    public ulong Id { get; }
    public Rid(ulong id) { Id = id; }
}

public static class Mathf
{
    public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
    public static float Pow(float x, float y) => MathF.Pow(x, y);
    public static int FloorToInt(float v) => (int)MathF.Floor(v);
    public static float LinearToDb(float linear) => MathF.Log(linear) * 8.6858896380650365530225783783321f;
    public static float Lerp(float a, float b, float t) => a + (b - a) * t;
}
