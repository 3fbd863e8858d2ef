// Stand-in for the game's API: the save manager, preferences and the progress save with its epoch checks.
using System.Runtime.CompilerServices;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Saves.Managers;
using MegaCrit.Sts2.Core.Settings;

namespace MegaCrit.Sts2.Core.Settings
{
    public enum FastModeType { Normal, Fast }
}

namespace MegaCrit.Sts2.Core.Saves
{
    public class PrefsSave
    {
        public FastModeType FastMode { get; set; } = FastModeType.Normal;
    }

    public class ProgressState
    {
        public Dictionary<string, int> ElitesDefeated { get; } = new();
        public Dictionary<string, int> BossesDefeated { get; } = new();
        public List<string> Epochs { get; } = new();
    }

    public class SaveManager
    {
        public static SaveManager Instance { get; } = new();
        public PrefsSave PrefsSave { get; } = new();
        public ProgressSaveManager Progress { get; } = new();
    }
}

namespace MegaCrit.Sts2.Core.Saves.Managers
{
    using MegaCrit.Sts2.Core.Saves;

    public class ProgressSaveManager
    {
        public const int EpochThreshold = 15;
        public ProgressState State { get; } = new();

        private static string Key(Player p) => p.Character.Id.Entry;
        private static void Add(Dictionary<string, int> d, string key) => d[key] = d.GetValueOrDefault(key) + 1;

        public void RecordCombatWon(Player localPlayer, bool elite)
        {
            if (elite) Add(State.ElitesDefeated, Key(localPlayer));
        }

        public void UpdateAfterRunEnded(Player localPlayer, bool won)
        {
            if (!won) return;
            Add(State.BossesDefeated, Key(localPlayer));
            CheckFifteenElitesDefeatedEpoch(localPlayer);
            CheckFifteenBossesDefeatedEpoch(localPlayer);
            ObtainCharUnlockEpoch(localPlayer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckFifteenElitesDefeatedEpoch(Player localPlayer) => CheckCount(localPlayer, State.ElitesDefeated, "ELITES");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckFifteenBossesDefeatedEpoch(Player localPlayer) => CheckCount(localPlayer, State.BossesDefeated, "BOSSES");

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ObtainCharUnlockEpoch(Player localPlayer) => Obtain($"{Key(localPlayer)}_UNLOCK");

        private void CheckCount(Player localPlayer, Dictionary<string, int> counts, string what)
        {
            int n = counts.GetValueOrDefault(Key(localPlayer));
            Log.Info($"[Progress] {Key(localPlayer)} {what.ToLowerInvariant()} defeated: {n}/{EpochThreshold}");
            if (n >= EpochThreshold) Obtain($"{Key(localPlayer)}_FIFTEEN_{what}");
        }

        private void Obtain(string epoch)
        {
            if (State.Epochs.Contains(epoch)) return;
            State.Epochs.Add(epoch);
            Log.Info($"[Progress] epoch obtained: {epoch}");
        }
    }
}
