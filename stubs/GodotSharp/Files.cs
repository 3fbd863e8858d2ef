// Stand-in for the Godot engine's C# API: FileAccess over res:// and user:// paths.
namespace Godot;

public partial class FileAccess : RefCounted, IDisposable
{
    public enum ModeFlags { Read = 1, Write = 2, ReadWrite = 3, WriteRead = 7 }

    private FileStream? _stream;

    public static bool FileExists(string path) => File.Exists(ProjectSettings.GlobalizePath(path));

    public static FileAccess? Open(string path, ModeFlags flags)
    {
        var full = ProjectSettings.GlobalizePath(path);
        if (flags == ModeFlags.Read && !File.Exists(full)) return null;
        // Write mode opens with OpenOrCreate and keeps the old bytes; Godot's Write mode truncates
        // the file.
        return new FileAccess { _stream = new FileStream(full, flags == ModeFlags.Read ? FileMode.Open : FileMode.OpenOrCreate, flags == ModeFlags.Read ? System.IO.FileAccess.Read : System.IO.FileAccess.ReadWrite) };
    }

    public ulong GetLength() => (ulong)_stream!.Length;

    public byte[] GetBuffer(long length)
    {
        var buf = new byte[Math.Min(length, _stream!.Length - _stream.Position)];
        _stream.ReadExactly(buf);
        return buf;
    }

    public void Close() => _stream?.Dispose();
    public void Dispose() => Close();
}
