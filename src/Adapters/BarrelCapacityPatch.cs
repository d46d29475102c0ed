/*
 * Scales the most bottles a brewing barrel makes in one brew. A postfix on
 * BrewComponent.GetMaxBottles passes the game's limit through Amounts.Capacity, so a brew can make
 * more bottles when there is enough to brew with.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

internal static class BarrelCapacityPatch
{
    private static AmountHook? _hook;
    private static Multiplier _capacity = Multiplier.GameAmount;
    private static HookFailures _failures = HookFailures.Silent;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "changing the barrel capacity", "amount");
        _hook = new AmountHook(log, "barrel capacity", () =>
            harmony.Patch(
                Machine.Method(typeof(BrewComponent), nameof(BrewComponent.GetMaxBottles)),
                postfix: Machine.Patch(typeof(BarrelCapacityPatch), nameof(ScaleCapacity))));
    }

    public static void Use(Multiplier capacity)
    {
        _capacity = capacity;
        _hook?.Use(capacity);
    }

    private static void ScaleCapacity(ref float __result)
    {
        try
        {
            __result = Amounts.Capacity(__result, _capacity);
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
