/*
 * Scales drone trips. A postfix on DroneTripComponent.Depart, where the drone sets off, moves its
 * return through Scaling.ReturnTime at the chosen speed, so a drone already out keeps the return
 * it left with. Use stores the speed and hands it to the MachineHook built in Apply.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Brings drones back sooner at the chosen speed.
/// </summary>
internal static class DroneTripPatch
{
    private static Speed _speed = Speed.GamePace;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;

    private static MachineHook? _hook;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "speeding up a drone trip", "duration");
        _first = new FirstUse(log.WriteFileOnly);
        _hook = new MachineHook(log, "drone trips", () =>
            harmony.Patch(Machine.Method(typeof(DroneTripComponent), nameof(DroneTripComponent.Depart)),
                postfix: Machine.Patch(typeof(DroneTripPatch), nameof(ScaleTrip))));
    }

    public static void Use(Speed speed)
    {
        _speed = speed;
        _hook?.Use(speed);
    }

    private static void ScaleTrip(DroneTripComponent __instance)
    {
        try
        {
            int game = __instance.ReturnSec;
            __instance.ReturnSec = Scaling.ReturnTime(__instance.DepartSec, game, _speed);
            if (_first.IsPending && __instance.ReturnSec != game)
                _first.Note($"first drone trip: back at {game}s, now {__instance.ReturnSec}s");
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
