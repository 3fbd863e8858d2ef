// Stand-in for the game's API: the combat room's node, the effect nodes that cards and powers add to it, the game node's screen shake, task helpers.
using Godot;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Nodes.Vfx.Utilities;

namespace MegaCrit.Sts2.Core.Nodes.Vfx.Utilities
{
    public enum ShakeStrength { Weak, Medium, Strong }
    public enum ShakeDuration { Short, Normal, Long }
}

namespace MegaCrit.Sts2.Core.Nodes
{
    public partial class NGame : Node
    {
        public static NGame? Instance { get; set; }
        public void ScreenShake(ShakeStrength strength, ShakeDuration duration, float angle) { }
    }
}

namespace MegaCrit.Sts2.Core.Nodes.Rooms
{
    /// <summary>The room's node during a combat; effects are added to its container and stay there as the record.</summary>
    public partial class NCombatRoom : Control
    {
        public static NCombatRoom? Instance { get; set; }
        public Node CombatVfxContainer { get; }

        public NCombatRoom() => AddChild(CombatVfxContainer = new Node { Name = "CombatVfxContainer" });
    }
}

namespace MegaCrit.Sts2.Core.Nodes.Vfx
{
    /// <summary>An effect on a creature: its name tells which.</summary>
    public partial class NCreatureVfx : Node2D
    {
        public Creature? Creature { get; init; }
        internal static T Make<T>(Creature creature) where T : NCreatureVfx, new() => new() { Name = typeof(T).Name, Creature = creature };
    }

    public partial class NThinSliceVfx : NCreatureVfx
    {
        public static NThinSliceVfx Create(Creature target) => Make<NThinSliceVfx>(target);
    }

    public partial class NSmokePuffVfx : NCreatureVfx
    {
        public enum SmokePuffColor { White, Green, Purple }
        public static NSmokePuffVfx Create(Creature target, SmokePuffColor color) => Make<NSmokePuffVfx>(target);
    }

    public partial class NGaseousImpactVfx : NCreatureVfx
    {
        public static NGaseousImpactVfx Create(Creature target, Color tint) => Make<NGaseousImpactVfx>(target);
    }
}

namespace MegaCrit.Sts2.Core.Nodes.Vfx.Cards
{
    public partial class NHellraiserVfx : NCreatureVfx
    {
        public static NHellraiserVfx Create(Creature target) => Make<NHellraiserVfx>(target);
    }
}

namespace MegaCrit.Sts2.Core.Helpers
{
    public static class NodeHelpers
    {
        public static void AddChildSafely(this Node parent, Node? child)
        {
            if (child != null) parent.AddChild(child);
        }
    }

    public static class TaskHelper
    {
        /// <summary>Lets the task run on; a failure is logged.</summary>
        public static void RunSafely(Task task) =>
            task.ContinueWith(t => Log.Error($"Task failed: {t.Exception?.InnerException?.Message}"), TaskContinuationOptions.OnlyOnFaulted);
    }
}
