/*
 * Scales plant growth. A postfix on PlantComponent.CalcActualGrowthTime, the game's own measure of
 * a plant's growth time, passes it through Scaling.Duration at the chosen speed. New plants keep
 * that time when they are sown; plants already growing are put on it by PlantCaches.Resync, which
 * HourJobs runs while the hook is in.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Makes plants grow at the chosen speed.
/// </summary>
internal static class PlantGrowthPatch
{
    private static Speed _speed = Speed.GamePace;
    private static HookFailures _failures = HookFailures.Silent;

    private static MachineHook? _hook;

    public static Speed Speed => _speed;

    /// <summary>True once the growth hook is in, so growing plants are worth resyncing.</summary>
    public static bool IsIn => _hook?.IsIn ?? false;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "speeding up plant growth", "growth time");
        PlantCaches.UseLog(log);
        _hook = new MachineHook(log, "plant growth", () =>
            harmony.Patch(Machine.Method(typeof(PlantComponent), nameof(PlantComponent.CalcActualGrowthTime)),
                postfix: Machine.Patch(typeof(PlantGrowthPatch), nameof(ScaleGrowth))));
    }

    public static void Use(Speed speed)
    {
        _speed = speed;
        _hook?.Use(speed);
    }

    private static void ScaleGrowth(ref float __result)
    {
        try
        {
            __result = Scaling.Duration(__result, _speed);
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
