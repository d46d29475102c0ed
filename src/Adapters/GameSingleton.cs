/*
 * Returns a game singleton only if it already exists, so reads from hooks and ticks never bring
 * one into being early.
 */
using GameCore.HotUpdate;

namespace MachineSpeed.Adapters;

/// <summary>
/// The game's singletons create themselves the first time they are asked for. Looked
/// up only where one is, and answered null otherwise, nothing here can be the thing
/// that creates one.
/// </summary>
internal static class GameSingleton
{
    public static T? Existing<T>()
        where T : BaseSingleton<T>, new()
    {
        // IsInstanceCreated is checked first because reading Instance is what creates one.
        return BaseSingleton<T>.IsInstanceCreated ? BaseSingleton<T>.Instance : null;
    }
}
