/*
 * Finds the game methods the patches go on and the patch methods of ours. Both throw, naming the
 * type and the method, when there is no such method, so a hook that cannot go in fails its install
 * and is logged instead of patching nothing.
 */
using System.Reflection;
using HarmonyLib;

namespace MachineSpeed.Adapters;

internal static class Machine
{
    /// <summary>The game's method a patch goes on.</summary>
    public static MethodInfo Method(Type type, string name) =>
        AccessTools.Method(type, name) ?? throw new MissingMethodException(type.Name, name);

    /// <summary>One of our private static patch methods, for Harmony.</summary>
    public static HarmonyMethod Patch(Type type, string name) => new(Method(type, name));
}
