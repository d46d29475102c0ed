/*
 * Scales shredder yields by the configured multiplier through a postfix on
 * ConfigManager.GetShredYields and a prefix/postfix pair around Furniture.SettleShred. BeginSettle
 * records the shredder's head item and opens a settle span. While the span is open, ScaleYields
 * writes each yield's game amount into PaidOut. EndSettle commits those amounts with Carry.Take
 * only if the head item no longer exists, and it always closes the span. The span is one set of
 * static fields, so it covers a single settle at a time.
 */
using System;
using System.Collections.Generic;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using Il2CppSystem.Collections.Generic;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

// GetShredYields hands out the shredder's amounts, so its list is scaled there by peeking the carry. During SettleShred the game amounts are recorded, and they are taken from the carry only once the shredded item is gone, so a settle that paid nothing leaves the remainders as they were.
internal static class ShredderOutputPatch
{
    /// <summary>
    /// Remainders per yield ConfigId. Peek reads them without changing them; Take commits.
    /// </summary>
    private static readonly RemainderCarry<int> Carry = new();
    /// <summary>
    /// Game amount per ConfigId seen in the current settle. A later yield with the same id
    /// overwrites the earlier one.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<int, int> PaidOut = new();
    private static AmountHook _hook;
    /// <summary>
    /// While this is GameAmount, ScaleYields returns early, so PaidOut stays empty and EndSettle
    /// takes nothing.
    /// </summary>
    private static Multiplier _output = Multiplier.GameAmount;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;
    private static bool _isSettling;
    private static long _shreddedItemId;

    /// <summary>
    /// Failure and first-use reporters are stored before the hooks are built, so every hook that
    /// fires reports through them.
    /// </summary>
    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write,
            "changing the shredder's output", "amount");
        _first = new FirstUse(log.WriteFileOnly);

        _hook = new AmountHook(log, "shredder output", () =>
        {
            harmony.Patch(
                Machine.Method(typeof(ConfigManager), nameof(ConfigManager.GetShredYields)),
                postfix: Machine.Patch(typeof(ShredderOutputPatch),
                    nameof(ScaleYields)));
            harmony.Patch(
                Machine.Method(typeof(Furniture), nameof(Furniture.SettleShred)),
                Machine.Patch(typeof(ShredderOutputPatch), nameof(BeginSettle)),
                Machine.Patch(typeof(ShredderOutputPatch), nameof(EndSettle)));
        });
    }

    public static void Use(Multiplier output)
    {
        _output = output;
        // _hook is null until Apply has run; the multiplier is stored either way.
        _hook?.Use(output);
    }

    private static void ScaleYields(Il2CppSystem.Collections.Generic.List<ShredderYieldInfo> __result)
    {
        try
        {
            if (__result == null || _output.IsGameAmount)
                return;
            for (int i = 0; i < __result.Count; i++)
            {
                var y = __result[i];
                if (y == null)
                    continue;
                int game = y.Count;
                // Recorded before the list entry is overwritten, so PaidOut holds the game amount
                // and not the peeked one.
                if (_isSettling)
                    PaidOut[y.ConfigId] = game;
                y.Count = Carry.Peek(y.ConfigId, game, _output);
            }
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }

    private static void BeginSettle(Furniture __instance)
    {
        try
        {
            PaidOut.Clear();
            // A missing shredder component or head item gives id 0, which leaves the span closed.
            _shreddedItemId = __instance?._shredderComp?.HeadItemId ?? 0L;
            _isSettling = _shreddedItemId != 0;
        }
        catch (Exception ex)
        {
            _isSettling = false;
            _failures.Report(ex);
        }
    }

    private static void EndSettle()
    {
        try
        {
            // Outside a settle the item manager is not fetched, so the check below returns at
            // once.
            var items = _isSettling
                ? GameSingleton.Existing<BattleLogicWorld>()?._ItemManager
                : null;
            // The shredded item is gone only when the settle actually used it up.
            if (items == null || items.GetItemData(_shreddedItemId) != null)
                return;
            // Each item type paid in this settle advances its remainder once, by the game amount
            // that was recorded.
            foreach (var (typeId, game) in PaidOut)
            {
                int paid = Carry.Take(typeId, game, _output);
                if (_first.IsPending)
                    _first.Note($"first shredder payout: item {typeId}, game {game}, now {paid}");
            }
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
        finally
        {
            // Runs on every path, including early returns and throws, so a span never leaks into
            // the next GetShredYields call.
            _isSettling = false;
            PaidOut.Clear();
        }
    }
}
