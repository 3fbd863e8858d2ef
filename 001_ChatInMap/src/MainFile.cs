/*
 * Mod entry point. The loader calls Initialize, which applies every Harmony patch in this assembly
 * under ModId. Any exception is logged as a warning rather than thrown to the loader.
 */
using System;
using HarmonyLib;
using Godot;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Modding;

namespace ChatInMap;

[ModInitializer("Initialize")]
[ScriptPath("res://MainFile.cs")]
public partial class MainFile : Node
{
    public const string ModId = "ChatInMap";

    public static Logger Logger { get; } = new(ModId, LogType.Generic);

    public static void Initialize()
    {
        try
        {
            var harmony = new Harmony(ModId);
            harmony.PatchAll();

            Logger.Info("ChatInMap mod loaded!");
        }
        catch (Exception e)
        {
            Logger.Warn($"ChatInMap failed to initialize: {e}");
        }
    }
}
