/*
 * Scales the durability defense devices lose. A prefix on DefenseComponent.LoseDurability scales
 * the loss with a RemainderCarry per device, so fractions carry to the next hit; 0 takes none.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

internal static class EquipmentWearPatch
{
    private static readonly RemainderCarry<DefenseComponent> Carry = new();
    private static AmountHook? _hook;
    private static Multiplier _wear = Multiplier.GameAmount;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "changing the equipment wear", "wear");
        _first = new FirstUse(log.WriteFileOnly);
        _hook = new AmountHook(log, "equipment wear", () =>
            harmony.Patch(
                Machine.Method(typeof(DefenseComponent), nameof(DefenseComponent.LoseDurability)),
                Machine.Patch(typeof(EquipmentWearPatch), nameof(ScaleWear))));
    }

    public static void Use(Multiplier wear)
    {
        _wear = wear;
        _hook?.Use(wear);
    }

    /// <summary>Harmony binds amount by name; the ref lets the prefix change the loss.</summary>
    private static void ScaleWear(DefenseComponent __instance, ref int amount)
    {
        try
        {
            int game = amount;
            amount = Carry.Take(__instance, game, _wear);
            if (_first.IsPending)
                _first.Note($"first equipment wear: game {game}, now {amount}");
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
