/*
 * Scales how fast robots charge. A postfix on RobotComponent.RecalcModules, where the game works
 * out a robot's charge rate from its modules, passes the rate through Amounts.Rate and notes the
 * multiplier it now holds. A later change moves each noted robot's rate from that multiplier to
 * the new one with Amounts.Reapply; a robot not noted yet gets it when its modules change or a
 * save loads.
 */
using System;
using System.Collections.Generic;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

internal static class RobotChargingPatch
{
    /// <summary>The multiplier each robot's rate holds now.</summary>
    private static readonly Dictionary<RobotComponent, float> Applied = new();
    private static AmountHook? _hook;
    private static Multiplier _charging = Multiplier.GameAmount;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "changing the robot charging", "rate");
        _first = new FirstUse(log.WriteFileOnly);
        _hook = new AmountHook(log, "robot charging", () =>
            harmony.Patch(
                Machine.Method(typeof(RobotComponent), nameof(RobotComponent.RecalcModules)),
                postfix: Machine.Patch(typeof(RobotChargingPatch), nameof(ScaleRate))));
    }

    public static void Use(Multiplier charging)
    {
        _charging = charging;
        try
        {
            foreach (var (robot, applied) in new List<KeyValuePair<RobotComponent, float>>(Applied))
            {
                robot.ChargeRate = Amounts.Reapply(robot.ChargeRate, applied, charging);
                Applied[robot] = charging.Value;
            }
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
        _hook?.Use(charging);
    }

    private static void ScaleRate(RobotComponent __instance)
    {
        try
        {
            float game = __instance.ChargeRate;
            __instance.ChargeRate = Amounts.Rate(game, _charging);
            Applied[__instance] = _charging.Value;
            if (_first.IsPending && __instance.ChargeRate != game)
                _first.Note($"first robot charging: game {game:0.##}, now {__instance.ChargeRate:0.##}");
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
