/*
 * Scales the Ration Press's batch time. A postfix on CompressorComponent.BeginCompress, where a
 * batch begins, passes the time the game set through Scaling.Seconds at the chosen speed. Use
 * stores the speed and hands it to the MachineHook built in Apply.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Shortens each ration batch at the chosen speed.
/// </summary>
internal static class RationPressPatch
{
    private static Speed _speed = Speed.GamePace;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;

    private static MachineHook? _hook;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "speeding up the ration press", "duration");
        _first = new FirstUse(log.WriteFileOnly);
        _hook = new MachineHook(log, "ration press", () =>
            harmony.Patch(Machine.Method(typeof(CompressorComponent), nameof(CompressorComponent.BeginCompress)),
                postfix: Machine.Patch(typeof(RationPressPatch), nameof(ScaleBatch))));
    }

    public static void Use(Speed speed)
    {
        _speed = speed;
        _hook?.Use(speed);
    }

    private static void ScaleBatch(CompressorComponent __instance)
    {
        try
        {
            int game = __instance.TotalSeconds;
            __instance.TotalSeconds = Scaling.Seconds(game, _speed);
            if (_first.IsPending && __instance.TotalSeconds != game)
                _first.Note($"first ration batch: game {game}s, now {__instance.TotalSeconds}s");
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
