// Stand-in for the game's API: the audio manager node; sound events and the music volume are recorded, nothing is heard.
using Godot;

namespace MegaCrit.Sts2.Core.Nodes.Audio;

public partial class NAudioManager : Node
{
    public static NAudioManager Instance { get; } = new();

    public float BgmVolume { get; private set; } = 1f;
    public List<string> Played { get; } = new();

    public void SetBgmVol(float volume) => BgmVolume = volume;

    public void PlayOneShot(string eventPath)
    {
        if (!string.IsNullOrEmpty(eventPath)) Played.Add(eventPath);
    }
}
