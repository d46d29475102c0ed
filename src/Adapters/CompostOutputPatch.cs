/*
 * Adds extra compost output around ItemManager.CheckAndProcessRot. The prefix, for an item whose
 * holder is a compost bin, finds the tier product that is due and stores it in _pending together
 * with the item's stack count. The postfix runs only if the call returned true. It turns that
 * stack into a scaled total with Carry.Take and adds the difference to the same holder's bag.
 * _pending links the two halves of one call and is cleared on every path, so a product from one
 * call never carries over to the next.
 */
using System;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;
using UnityEngine;

namespace MachineSpeed.Adapters;

// The compost tier product is scaled by adding the extra amount to the same holder after CheckAndProcessRot has run.
internal static class CompostOutputPatch
{
    private static readonly RemainderCarry<int> Carry = new();
    private static AmountHook _hook;
    private static Multiplier _output = Multiplier.GameAmount;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;
    /// <summary>
    /// Caches IsInCompostBin results by holder id, stamped with the frame count through Use.
    /// </summary>
    private static readonly StampedCache<int, long, bool> BinsThisFrame = new();
    /// <summary>
    /// Holder id, product item id, and the rotting item's stack count; null when nothing is due.
    /// </summary>
    private static (long Holder, int Item, int Stack)? _pending;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "changing the compost output", "amount");
        _first = new FirstUse(log.WriteFileOnly);

        _hook = new AmountHook(log, "compost output", () => harmony.Patch(
            Machine.Method(typeof(ItemManager), nameof(ItemManager.CheckAndProcessRot)),
            Machine.Patch(typeof(CompostOutputPatch), nameof(ReadProduct)),
            Machine.Patch(typeof(CompostOutputPatch), nameof(AddExtra))));
    }

    public static void Use(Multiplier output)
    {
        _output = output;
        _hook?.Use(output);
    }

    // A missing item or Config_Item means nothing is due, not a failure.
    private static void ReadProduct(ItemManager __instance, ItemData item, Config_Item config)
    {
        try
        {
            // Cleared first, so an early return never leaves an earlier call's product behind.
            _pending = null;
            if (__instance == null || item == null || config == null || _output.IsGameAmount)
                return;
            long holder = item._OwnerId_k__BackingField;
            if (!IsBin(__instance, holder)
                || !__instance.TryGetCompostTierProduct(holder, item, config, out int product)
                || product <= 0)
                return;
            // The stored stack count is what AddExtra uses as the game amount of product.
            _pending = (holder, product, item._ItemCount_k__BackingField);
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }

    // Whether a holder is a compost bin is looked up once per holder and frame.
    private static bool IsBin(ItemManager items, long holder)
    {
        BinsThisFrame.Use(Time.frameCount);
        if (BinsThisFrame.TryGet(holder, out bool known))
            return known;
        known = items.IsInCompostBin(holder);
        BinsThisFrame.Set(holder, known);
        return known;
    }

    private static void AddExtra(ItemManager __instance, bool __result, int currentHour)
    {
        try
        {
            // The pattern checks for a pending value and unpacks it; extra product is added only
            // when CheckAndProcessRot returned true.
            if (!__result || _pending is not ({ } holder, var itemId, var game) || game <= 0)
                return;
            _pending = null;

            // Example: a game amount of 3 for which Take returns 5 gives an extra of 2. A result
            // of 3 or less adds nothing.
            int extra = Carry.Take(itemId, game, _output) - game;
            var config = GameSingleton.Existing<ConfigManager>()?.Get_Config_Item(itemId);
            if (extra <= 0 || config == null)
                return;
            // A Life of 0 or less is passed as -1; otherwise Life is multiplied by 24, so a Life
            // of 3 gives 72.
            int life = config.Life <= 0 ? -1 : 24 * config.Life;
            // Extra that does not fit is only noted in the first-use log and is not tried again.
            bool isAdded = __instance.TryAddItemToBag(
                holder, itemId, extra, currentHour, life, config.UseTimes, 1f);
            if (_first.IsPending)
                _first.Note($"first compost output: game {game} of item {itemId}, {extra} more {(isAdded ? "added" : "did not fit")}");
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
        finally
        {
            _pending = null;
        }
    }
}
