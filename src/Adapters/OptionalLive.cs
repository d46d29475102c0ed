/*
 * Decides how a setting's apply action is run. If Exiled's Toolkit is loaded, the action and its
 * config entries are handed to the Toolkit's LiveSettings.Watch. Otherwise, or if that call fails
 * because a Toolkit type or member is missing, the action runs once straight away. The Toolkit
 * call sits in its own non-inlined method, so a missing symbol shows up as an exception that
 * TryWatchWithToolkit can catch.
 */
using System;
using System.Runtime.CompilerServices;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;

namespace MachineSpeed.Adapters;

// Going through this type (and OptionalUiSize) is what stops the rest of the mod from running against Toolkit symbols that don't exist on the machine.
internal static class OptionalLive
{
    public const string ToolkitGuid = "com.dev.survivallog.exiledtoolkit";
    public const string ToolkitVersion = ">=0.11.0";

    private static readonly Lazy<ManualLogSource> Log = new(
        () => Logger.CreateLogSource(typeof(OptionalLive).Assembly.GetName().Name ?? "Settings"));

    /// <summary>
    /// This checks only that BepInEx loaded a plugin under this GUID, not its version, which is why
    /// the Toolkit call is still guarded below.
    /// </summary>
    public static bool IsToolkitInstalled
        => IL2CPPChainloader.Instance.Plugins.ContainsKey(ToolkitGuid);

    // Kept out of line so that missing Toolkit symbols fail at this call, inside the caller's try, rather than when the caller is compiled.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void WatchWithToolkit(Action apply, ConfigEntryBase[] entries)
        => ExiledToolkit.LiveSettings.Watch(apply, entries);

    // For settings that should take effect as soon as they are changed while the game runs.
    public static void Watch<T>(ConfigEntry<T> entry, Action<T> apply)
        => Watch(() => apply(entry.Value), entry);

    public static void Watch(Action apply, params ConfigEntryBase[] entries)
    {
        // The short-circuit means TryWatchWithToolkit, and with it any Toolkit type, is never
        // touched when the plugin isn't loaded.
        if (IsToolkitInstalled && TryWatchWithToolkit(apply, entries))
            return;

        // Reached when there is no Toolkit or it is too old, so later changes to the entries are
        // not picked up.
        ApplyOnce(apply);
    }

    private static bool TryWatchWithToolkit(Action apply, ConfigEntryBase[] entries)
    {
        try
        {
            WatchWithToolkit(apply, entries);
            return true;
        }
        catch (Exception ex) when (ex is TypeLoadException or MissingMethodException or
            System.IO.FileNotFoundException or System.IO.FileLoadException)
        {
            // The warning is logged once for each watch that falls back, and then the caller
            // applies the setting once.
            Log.Value.LogWarning(
                "Exiled's Toolkit is older than 0.4.0, so settings are read once at start: " + ex.Message);
            return false;
        }
    }

    private static void ApplyOnce(Action apply)
    {
        try
        {
            // A throwing apply is logged, not rethrown, so one bad setting does not break the
            // caller's setup.
            apply();
        }
        catch (Exception ex)
        {
            Log.Value.LogError("could not apply a setting: " + ex);
        }
    }
}
