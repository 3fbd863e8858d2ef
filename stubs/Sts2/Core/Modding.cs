// Stand-in for the game's API: the attribute that names an add-on's initializer, and the loader that calls it.
using System.Reflection;

namespace MegaCrit.Sts2.Core.Modding;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ModInitializerAttribute(string initializerMethod) : Attribute
{
    public string InitializerMethod { get; } = initializerMethod;
}

public static class ModLoader
{
    /// <summary>Calls the static method that each [ModInitializer] class of the assembly names, as the game's loader does.</summary>
    public static void Initialize(Assembly assembly)
    {
        foreach (var type in assembly.GetTypes())
            if (type.GetCustomAttribute<ModInitializerAttribute>() is { } attr)
                type.GetMethod(attr.InitializerMethod, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
    }
}
