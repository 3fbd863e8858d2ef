// Stand-in for the game's API: the final event; its dialogue exists for the game's own characters only.
using System.Runtime.CompilerServices;
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Runs;

namespace MegaCrit.Sts2.Core.Models.Events;

public class TheArchitect
{
    private readonly string[]? _dialogue;

    public TheArchitect(Player owner)
    {
        Owner = owner;
        if (owner.Character.GetType().Assembly == typeof(TheArchitect).Assembly)
            _dialogue = [$"THE_ARCHITECT.{owner.Character.Id.Entry}.win"];
    }

    public Player Owner { get; }
    public List<string> Shown { get; } = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual Task WinRun()
    {
        Shown.AddRange(_dialogue!);
        if (LocalContext.IsMe(Owner)) RunManager.Instance.ActChangeSynchronizer.SetLocalPlayerReady();
        return Task.CompletedTask;
    }
}
