/*
 * Scales brewing output in two places. A prefix on BrewComponent.BeginBrew replaces the result
 * count with Carry.Take. A postfix on Furniture.BuildBrewPanelData shows a scaled count from
 * Carry.Peek while the barrel is idle. Each of the two patch actions is handed to AmountHook
 * separately.
 */
using System;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

internal static class BrewingOutputPatch
{
    /// <summary>
    /// Panel state value treated as idle; the panel count is changed only in this state.
    /// </summary>
    private const int Idle = 0;

    private static readonly RemainderCarry<int> Carry = new();
    private static AmountHook _hook;
    private static Multiplier _output = Multiplier.GameAmount;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "changing the brewing output", "amount");
        _first = new FirstUse(log.WriteFileOnly);

        _hook = new AmountHook(log, "brewing output", () =>
            harmony.Patch(
                Machine.Method(typeof(BrewComponent), nameof(BrewComponent.BeginBrew)),
                Machine.Patch(typeof(BrewingOutputPatch), nameof(ScaleBrew))),
            () => harmony.Patch(
                Machine.Method(typeof(Furniture), nameof(Furniture.BuildBrewPanelData)),
                postfix: Machine.Patch(typeof(BrewingOutputPatch), nameof(ScalePanel))));
    }

    public static void Use(Multiplier output)
    {
        _output = output;
        _hook?.Use(output);
    }

    /// <summary>
    /// Harmony binds resultItemId and resultCount by parameter name; the ref lets the prefix change
    /// the count the brew starts with.
    /// </summary>
    private static void ScaleBrew(int resultItemId, ref int resultCount)
    {
        try
        {
            int game = resultCount;
            // Remainders are kept per result item, so different drinks do not share one.
            int count = Carry.Take(resultItemId, game, _output);
            resultCount = count;
            if (_first.IsPending)
                _first.Note($"first brew output: game {game} bottles, now {count}");
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }

    private static void ScalePanel(BrewPanelData __result)
    {
        try
        {
            // Peek leaves the remainder untouched, so rebuilding the panel again and again does
            // not change what the next brew gets.
            if (__result != null && __result.State == Idle)
                __result.ResultCount = Carry.Peek(__result.ResultItemId, __result.ResultCount, _output);
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
