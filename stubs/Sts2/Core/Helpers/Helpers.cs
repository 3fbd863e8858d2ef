// Stand-in for the game's API: hand layout and the non-interactive mode check.
using System.Runtime.CompilerServices;
using Godot;

namespace MegaCrit.Sts2.Core.Helpers;

public static class HandPosHelper
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static float GetAngle(int handSize, int cardIndex)
    {
        if (handSize <= 1) return 0f;
        float half = Math.Min(15f, 1.5f * (handSize - 1));
        return -half + 2 * half * cardIndex / (handSize - 1);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Vector2 GetPosition(int handSize, int cardIndex)
    {
        float step = handSize <= 1 ? 0f : Math.Min(136f, 1220f / (handSize - 1));
        float x = (cardIndex - (handSize - 1) / 2f) * step;
        return new Vector2(x, -50f + 88f * (x / 610f) * (x / 610f));
    }
}

public static class NonInteractiveMode
{
    public static bool IsActive => Engine.GetMainLoop() == null;
}
