/*
 * Plays one-shot sounds and background music from Ogg files read through Godot's FileAccess.
 * Decoded streams are cached by path, and paths that failed are remembered. Each one-shot takes a
 * pooled AudioStreamPlayer or creates one under the scene root. It connects Finished to OnFinished
 * and records the pair in Playing. OnFinished disconnects the player, stops it and returns it to
 * FreePool. The random attack and select picks draw from the run's Niche RNG.
 */
using Godot;
using System;
using System.Collections.Generic;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Entities.Players;

namespace RyoshuMod;

internal static class RyoshuAudioHelper
{
    private static readonly Dictionary<string, AudioStreamOggVorbis> StreamCache = new();
    /// <summary>
    /// Once a path fails to open or decode, it is never retried for the rest of the process.
    /// </summary>
    private static readonly HashSet<string> NegativeCache = new();
    private static readonly StringName SfxBus = new("SFX");

    // 对象池：复用 AudioStreamPlayer，避免每次播放都 new + QueueFree（QueueFree 需下一帧离开场景树才触发 Finished）
    private static readonly List<AudioStreamPlayer> FreePool = new();

    // 正在播放的节点缓存，用于 Finished 时回池
    private static readonly List<ActiveSound> Playing = new();

    private struct ActiveSound
    {
        public AudioStreamPlayer Player;
        public Callable FinishedCb;
    }

    /// <summary>
    /// A single music player, created lazily by PlayBgm and kept apart from the one-shot pool.
    /// </summary>
    public static AudioStreamPlayer? BgmPlayer;

    public static void PlayOneShot(string resPath, float volumeLinear = 1f)
    {
        if (NonInteractiveMode.IsActive) return;

        var stream = LoadStream(resPath);
        if (stream == null) return;

        AudioStreamPlayer player;
        if (FreePool.Count > 0)
        {
            // Players are taken from the end of the pool, so the most recently freed one is reused
            // first.
            player = FreePool[^1];
            FreePool.RemoveAt(FreePool.Count - 1);
        }
        else
        {
            player = new AudioStreamPlayer();
            // The bus is set only when a player is created; pooled players keep it.
            player.Bus = SfxBus;
            // 挂在 Root 下，靠 Finished 回池
            ((SceneTree)Engine.GetMainLoop()).Root.AddChild(player);
        }

        player.Stream = stream;
        // The linear volume is squared before conversion: 0.8 becomes 0.64, which is about −3.9
        // dB, and 1 gives 0 dB.
        player.VolumeDb = Mathf.LinearToDb(Mathf.Pow(volumeLinear, 2));

        // Each play makes a new callable bound to this player. It is stored so that the exact same
        // callable can be disconnected later.
        var cb = Callable.From(() => OnFinished(player));
        player.Connect(AudioStreamPlayer.SignalName.Finished, cb);
        Playing.Add(new ActiveSound { Player = player, FinishedCb = cb });
        player.Play();
    }

    private static void OnFinished(AudioStreamPlayer player)
    {
        // 在 Playing 里找到对应项并回池
        for (int i = 0; i < Playing.Count; i++)
        {
            if (Playing[i].Player == player)
            {
                // Disconnecting here stops a reused player from firing an extra callback from an
                // earlier play.
                player.Disconnect(AudioStreamPlayer.SignalName.Finished, Playing[i].FinishedCb);
                Playing.RemoveAt(i);
                player.Stop();
                FreePool.Add(player);
                return;
            }
        }
    }

    private static AudioStreamOggVorbis? LoadStream(string resPath)
    {
        // Failed paths are checked first, so a path that failed returns null at once without
        // another file read.
        if (NegativeCache.Contains(resPath)) return null;
        if (StreamCache.TryGetValue(resPath, out var cached)) return cached;

        try
        {
            using var file = FileAccess.Open(resPath, FileAccess.ModeFlags.Read);
            // Godot returns null when the file cannot be opened. That case and any thrown
            // exception both add the path to the negative cache.
            if (file == null)
            {
                NegativeCache.Add(resPath);
                return null;
            }
            // The whole file is read into memory and decoded in one step.
            byte[] buffer = file.GetBuffer((long)file.GetLength());
            var stream = AudioStreamOggVorbis.LoadFromBuffer(buffer);
            StreamCache[resPath] = stream;
            return stream;
        }
        catch
        {
            NegativeCache.Add(resPath);
            return null;
        }
    }

    /// <summary>
    /// Unlike PlayOneShot, the volume here is already in decibels. A stream that cannot be loaded
    /// leaves the current music untouched.
    /// </summary>
    public static void PlayBgm(string path, float volumeDb = 0f)
    {
        if (BgmPlayer == null)
        {
            BgmPlayer = new AudioStreamPlayer();
            BgmPlayer.Bus = "Music";
            ((SceneTree)Engine.GetMainLoop()).Root.AddChild(BgmPlayer);
        }
        var stream = LoadStream(path);
        if (stream != null)
        {
            BgmPlayer.Stream = stream;
            BgmPlayer.VolumeDb = volumeDb;
            BgmPlayer.Play();
        }
    }

    /// <summary>
    /// Only stops playback; the player node stays under the root for later PlayBgm calls.
    /// </summary>
    public static void StopBgm()
    {
        if (BgmPlayer != null)
        {
            BgmPlayer.Stop();
        }
    }

    // 攻击音效，随机选取走 Niche RNG。
    private static readonly string[] AttackSounds =
    [
        "res://audio/ryoshu/attack1.ogg", "res://audio/ryoshu/attack2.ogg",
        "res://audio/ryoshu/attack3.ogg", "res://audio/ryoshu/attack4.ogg",
        "res://audio/ryoshu/attack5.ogg", "res://audio/ryoshu/attack6.ogg",
        "res://audio/ryoshu/attack7.ogg", "res://audio/ryoshu/attack8.ogg",
        "res://audio/ryoshu/attack9.ogg", "res://audio/ryoshu/attack10.ogg",
    ];

    public static void PlayRandomAttack(Player owner, float volume = 1f)
    {
        // Picks one of the ten attack paths; the null-forgiving operator assumes the array is
        // never empty.
        string path = owner.RunState.Rng.Niche.NextItem(AttackSounds)!;
        PlayOneShot(path, volume);
    }

    // 选人台词（共5条），随机选取走 Niche RNG。
    private static readonly string[] SelectSounds =
    [
        "res://audio/ryoshu/ryoshu_select_line1.ogg",
        "res://audio/ryoshu/ryoshu_select_line2.ogg",
        "res://audio/ryoshu/ryoshu_select_line3.ogg",
        "res://audio/ryoshu/ryoshu_select_line4.ogg",
        "res://audio/ryoshu/ryoshu_select_line5.ogg",
    ];

    public static void PlayRandomSelect(Player player, float volume = 1f)
    {
        // Picks one of the five select lines from the same Niche RNG stream as the attack sounds.
        string path = player.RunState.Rng.Niche.NextItem(SelectSounds)!;
        PlayOneShot(path, volume);
    }
}
