// Stand-in for the Godot engine's C# API: audio streams and players; a played sound is recorded, nothing is heard.
using System.Buffers.Binary;
using System.Text;

namespace Godot;

public partial class AudioStream : Resource
{
    public double Length { get; protected set; }
}

public partial class AudioStreamOggVorbis : AudioStream
{
    public string Title { get; private set; } = "";

    /// <summary>
    /// Nothing is decoded, unlike Godot, which returns a playable stream. This stub reads only the
    /// length and a TITLE comment.
    /// </summary>
    public static AudioStreamOggVorbis? LoadFromBuffer(byte[] data)
    {
        if (data.Length < 27 || Encoding.ASCII.GetString(data, 0, 4) != "OggS") return null;
        var s = new AudioStreamOggVorbis();
        var packets = new List<byte[]>();
        var cur = new List<byte>();
        long granule = 0;
        for (int p = 0; p + 27 <= data.Length && Encoding.ASCII.GetString(data, p, 4) == "OggS";)
        {
            granule = BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(p + 6));
            int n = data[p + 26], off = p + 27 + n;
            for (int i = 0; i < n; i++)
            {
                int len = data[p + 27 + i];
                cur.AddRange(data.AsSpan(off, len).ToArray());
                off += len;
                if (len < 255) { packets.Add(cur.ToArray()); cur.Clear(); }
            }
            p = off;
        }
        int rate = packets.Count > 0 && packets[0].Length >= 16 && packets[0][0] == 1 ? BinaryPrimitives.ReadInt32LittleEndian(packets[0].AsSpan(12)) : 0;
        s.Length = rate > 0 ? (double)granule / rate : 0;
        if (packets.Count > 1 && packets[1].Length > 11 && packets[1][0] == 3)
        {
            var c = packets[1];
            int o = 7 + 4 + BinaryPrimitives.ReadInt32LittleEndian(c.AsSpan(7));
            int count = BinaryPrimitives.ReadInt32LittleEndian(c.AsSpan(o));
            o += 4;
            for (int i = 0; i < count; i++)
            {
                int len = BinaryPrimitives.ReadInt32LittleEndian(c.AsSpan(o));
                var kv = Encoding.UTF8.GetString(c, o + 4, len);
                if (kv.StartsWith("TITLE=", StringComparison.OrdinalIgnoreCase)) s.Title = kv[6..];
                o += 4 + len;
            }
        }
        return s;
    }
}

public record PlayedSound(string Title, string Bus, float VolumeDb);

public partial class AudioStreamPlayer : Node
{
    public class SignalName
    {
        public static readonly StringName Finished = "finished";
    }

    public static List<PlayedSound> History { get; } = new();

    private double _position;

    public AudioStream? Stream { get; set; }
    public float VolumeDb { get; set; }
    public StringName Bus { get; set; } = "Master";
    public bool Playing { get; private set; }

    /// <summary>
    /// Unlike Godot, Play takes no start position and always starts from 0.
    /// </summary>
    public void Play()
    {
        _position = 0;
        Playing = Stream != null;
        if (Playing) History.Add(new((Stream as AudioStreamOggVorbis)?.Title ?? Stream!.ResourcePath, Bus, VolumeDb));
    }

    public void Stop() => Playing = false;

    /// <summary>
    /// Finished fires once summed process deltas reach the stream's Length, so it follows tree
    /// steps rather than real playback as in Godot.
    /// </summary>
    public override void _Process(double delta)
    {
        if (!Playing) return;
        _position += delta;
        if (_position < Stream!.Length) return;
        Playing = false;
        EmitSignal(SignalName.Finished);
    }
}
