/*
 * Scales harvested crops by remembering the PlantHarvestYield that AE_HarvestPlant.RollYield works
 * on. The prefix stores the yield and the postfix clears it. While the yield is held, a prefix on
 * DeliverAll rescales each count in the delivered dictionary in place. A delivery whose dictionary
 * is the yield's own SeedResults is left at the game amount.
 */
using System;
using System.Collections.Generic;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

// RollYield brackets the harvest whose items DeliverAll hands out, so the yield is remembered for that span.
internal static class HarvestOutputPatch
{
    private static readonly RemainderCarry<int> Carry = new();
    private static AmountHook _hook;
    /// <summary>
    /// Set only between RollYield's prefix and postfix; a DeliverAll outside that span sees null
    /// and changes nothing.
    /// </summary>
    private static PlantHarvestYield _harvest;
    private static Multiplier _output = Multiplier.GameAmount;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "changing the harvest output", "amount");
        _first = new FirstUse(log.WriteFileOnly);

        _hook = new AmountHook(log, "harvest output", () =>
        {
            harmony.Patch(
                Machine.Method(typeof(AE_HarvestPlant), nameof(AE_HarvestPlant.RollYield)),
                Machine.Patch(typeof(HarvestOutputPatch), nameof(BeginHarvest)),
                Machine.Patch(typeof(HarvestOutputPatch), nameof(EndHarvest)));
            harmony.Patch(
                Machine.Method(typeof(AE_HarvestPlant), nameof(AE_HarvestPlant.DeliverAll)),
                Machine.Patch(typeof(HarvestOutputPatch), nameof(ScaleCrops)));
        });
    }

    public static void Use(Multiplier output)
    {
        _output = output;
        _hook?.Use(output);
    }

    /// <summary>
    /// Harmony binds the parameter named harvest from RollYield's arguments.
    /// </summary>
    private static void BeginHarvest(PlantHarvestYield harvest) => _harvest = harvest;

    private static void EndHarvest() => _harvest = null;

    private static void ScaleCrops(Il2CppSystem.Collections.Generic.Dictionary<int, int> items)
    {
        try
        {
            var harvest = _harvest;
            if (harvest == null || items == null || _output.IsGameAmount || IsSeeds(harvest, items))
                return;
            // Keys are copied first because writing items[key] while enumerating the same
            // dictionary would break the enumeration.
            var keys = new List<int>(items.Count);
            foreach (var pair in items)
                keys.Add(pair.Key);
            foreach (int key in keys)
            {
                int game = items[key];
                // Each crop item id keeps its own remainder, shared by all plants.
                int count = Carry.Take(key, game, _output);
                items[key] = count;
                if (_first.IsPending)
                    _first.Note($"first harvest output: item {key}, game {game}, now {count}");
            }
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }

    // SeedResults is the same dictionary object when the items handed out are the yield's seeds.
    private static bool IsSeeds(PlantHarvestYield harvest, Il2CppSystem.Collections.Generic.Dictionary<int, int> items)
        => harvest.SeedResults is { } seeds && seeds.Pointer == items.Pointer;
}
