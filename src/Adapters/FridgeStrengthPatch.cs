/*
 * Scales how strongly powered fridges slow spoiling. A postfix on FridgeComponent.GetFoodRotRate
 * works the rate out again from the fridge's cold rate and the survivor's talent through
 * Amounts.FridgeRate, the talent first, then the strength, within the bounds Amounts keeps.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

internal static class FridgeStrengthPatch
{
    private static AmountHook? _hook;
    private static Multiplier _strength = Multiplier.GameAmount;
    private static HookFailures _failures = HookFailures.Silent;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "changing the fridge strength", "rate");
        _hook = new AmountHook(log, "fridge strength", () =>
            harmony.Patch(
                Machine.Method(typeof(FridgeComponent), nameof(FridgeComponent.GetFoodRotRate)),
                postfix: Machine.Patch(typeof(FridgeStrengthPatch), nameof(ScaleRate))));
    }

    public static void Use(Multiplier strength)
    {
        _strength = strength;
        _hook?.Use(strength);
    }

    private static void ScaleRate(FridgeComponent __instance, float talentRatio, ref float __result)
    {
        try
        {
            __result = Amounts.FridgeRate(__instance.ColdRate, talentRatio, _strength);
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
