/*
 * Scales the fuel a stove or hot pot burns. A postfix on Furniture.GetCookFuelRate passes the
 * game's rate through Scaling.CookingFuelRate at the speed the cook's dish started at and the
 * chosen fuel use, so a faster dish burns its fuel faster and uses the same in all. The hook goes
 * in once either the cooking speed or the fuel use leaves the game's.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Keeps a dish's fuel in step with its speed and the chosen fuel use.
/// </summary>
internal static class CookingFuelPatch
{
    private static FuelUse _fuel = FuelUse.GameAmount;
    private static HookFailures _failures = HookFailures.Silent;

    private static MachineHook? _hook;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "changing the cooking fuel", "fuel use");
        _hook = new MachineHook(log, "cooking fuel", () =>
            harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.GetCookFuelRate)),
                postfix: Machine.Patch(typeof(CookingFuelPatch), nameof(ScaleRate))));
    }

    public static void Use(Speed speed, FuelUse fuel)
    {
        _fuel = fuel;
        _hook?.Use(speed.IsGamePace && fuel.IsGameAmount, $"x{fuel.Value:0.##} a dish at cooking x{speed.Value:0.##}");
    }

    private static void ScaleRate(Furniture __instance, ref float __result)
    {
        try
        {
            __result = Scaling.CookingFuelRate(__result, CookingPatch.SpeedOf(__instance.InstanceId), _fuel);
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
