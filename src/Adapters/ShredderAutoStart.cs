/*
 * Hooks the shredder panel build and the hopper change on the furniture through Harmony. The panel
 * postfix stores each shredder's queue total by instance id. The change prefix carries the stored
 * count into Harmony state, and the postfix sets it against the stored count after the change and
 * presses Start when ShouldStart agrees. Apply must come before Use, because Hook needs the
 * Harmony instance. The patches are applied once and stay when the option is turned off; the _isOn
 * flag is then passed to ShouldStart.
 */
using System;
using System.Collections.Generic;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// A refilled shredder restarts itself instead of waiting for its Start button. How
/// many it would shred is read from its panel before a hopper change and compared after.
internal static class ShredderAutoStart
{
    /// <summary>
    /// Keyed by instance id; nothing here removes an entry, so it holds every shredder whose panel
    /// was built.
    /// </summary>
    private static readonly Dictionary<long, int> HopperCounts = new();
    private static Harmony? _harmony;
    private static SpeedLog? _log;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;
    private static bool _isOn;
    private static bool _isHooked;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _harmony = harmony;
        _log = log;
        _failures = new HookFailures(log.Write, "starting a refilled shredder", "Start button");
        _first = new FirstUse(log.WriteFileOnly);
    }

    public static void Use(bool isOn)
    {
        _isOn = isOn;
        // Patches only once; turning the option off leaves the patches in place.
        if (isOn && !_isHooked) Hook();
        // Written after Hook, so a failed hook reports the waiting state.
        _log?.Write(_isOn ? "a refilled shredder starts by itself" : "a refilled shredder waits for its Start button");
    }

    private static void Hook()
    {
        if (_harmony is null) return;
        try
        {
            _harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.BuildShredderPanelData)),
                postfix: Machine.Patch(typeof(ShredderAutoStart), nameof(RememberCount)));
            _harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.OnShredderHopperChanged)),
                prefix: Machine.Patch(typeof(ShredderAutoStart), nameof(BeforeChange)),
                postfix: Machine.Patch(typeof(ShredderAutoStart), nameof(AfterChange)));
            _isHooked = true;
        }
        catch (Exception exception)
        {
            // _isHooked stays false here, so the next Use(true) tries to patch again.
            _isOn = false;
            _log?.Write("could not hook the shredder's hopper, a refilled shredder waits for its Start button: " + exception.Message);
        }
    }

    private static void RememberCount(Furniture __instance, ShredderPanelData __result)
    {
        try
        {
            // Each panel build overwrites the count stored for that shredder.
            if (__instance is not null && __result is not null)
                HopperCounts[__instance.InstanceId] = __result.QueueTotalCount;
        }
        catch (Exception exception)
        {
            _failures.Report(exception);
        }
    }

    private static void BeforeChange(Furniture __instance, out int? __state)
    {
        // Stays null when no count was stored for this shredder before the change, and ShouldStart
        // receives that null.
        __state = null;
        try
        {
            if (__instance is not null && HopperCounts.TryGetValue(__instance.InstanceId, out int count))
                __state = count;
        }
        catch (Exception exception)
        {
            _failures.Report(exception);
        }
    }

    private static void AfterChange(Furniture __instance, int? __state)
    {
        try
        {
            ShredderComponent? shredder = __instance?._shredderComp;
            if (__instance is null || shredder is null ||
                !HopperCounts.TryGetValue(__instance.InstanceId, out int count)) return;
            if (!ShredderRefill.ShouldStart(_isOn, shredder.IsIdle(), __state, count)) return;
            // The game's answer is used only in the first-use note.
            bool isAccepted = __instance.OnShredderStart();
            if (_first.IsPending) _first.Note($"first refilled shredder: {__state} to {count} items, started {isAccepted}");
        }
        catch (Exception exception)
        {
            _failures.Report(exception);
        }
    }
}
