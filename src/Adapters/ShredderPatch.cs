/*
 * Scales the shredder's wait per item. A prefix on ShredderComponent.BeginItem, where the game
 * begins an item, passes the wait through ShredderTimes.IdleSeconds at the chosen speed, so only
 * the wait the shredder's config gives is changed. Use stores the speed, which the timer page
 * reads too, and hands it to the MachineHook built in Apply.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Shortens the shredder's wait on each item at the chosen speed.
/// </summary>
internal static class ShredderPatch
{
    private static Speed _speed = Speed.GamePace;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;

    private static MachineHook? _hook;

    public static Speed Speed => _speed;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "speeding up the shredder", "wait");
        _first = new FirstUse(log.WriteFileOnly);
        _hook = new MachineHook(log, "shredder", () =>
            harmony.Patch(Machine.Method(typeof(ShredderComponent), nameof(ShredderComponent.BeginItem)),
                Machine.Patch(typeof(ShredderPatch), nameof(ScaleWait))));
    }

    public static void Use(Speed speed)
    {
        _speed = speed;
        _hook?.Use(speed);
    }

    /// <summary>
    /// Harmony binds totalSeconds by name; the ref lets the prefix change the wait the item begins
    /// with.
    /// </summary>
    private static void ScaleWait(ShredderComponent __instance, ref int totalSeconds)
    {
        try
        {
            int game = totalSeconds;
            totalSeconds = ShredderTimes.IdleSeconds(game, __instance.WaitMinutes, _speed);
            if (_first.IsPending && totalSeconds != game)
                _first.Note($"first shredder item: game {game}s, now {totalSeconds}s");
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
