/*
 * Scales each ration press batch with a Harmony prefix on CompressorComponent.BeginCompress that
 * rewrites the batch's block and crumb counts. Blocks and crumbs each keep their own remainder
 * under a fixed string key shared by all presses. The per-flavor block counts are rescaled to the
 * new block total so that they still add up to it.
 */
using System;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

internal static class RationPressOutputPatch
{
    /// <summary>
    /// Keys into Carry: one remainder for blocks and one for crumbs, not one for each press.
    /// </summary>
    private const string Blocks = "blocks";
    private const string Crumbs = "crumbs";

    private static readonly RemainderCarry<string> Carry = new();
    private static AmountHook _hook;
    private static Multiplier _output = Multiplier.GameAmount;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "changing the ration press output", "amount");
        _first = new FirstUse(log.WriteFileOnly);

        _hook = new AmountHook(log, "ration press output", () =>
            harmony.Patch(
                Machine.Method(typeof(CompressorComponent), nameof(CompressorComponent.BeginCompress)),
                prefix: Machine.Patch(typeof(RationPressOutputPatch), nameof(ScaleBatch))));
    }

    public static void Use(Multiplier output)
    {
        _output = output;
        _hook?.Use(output);
    }

    private static void ScaleBatch(CompressBatch batch)
    {
        try
        {
            // A null batch or a GameAmount multiplier leaves the batch exactly as the game built
            // it.
            if (batch == null || _output.IsGameAmount)
                return;
            // The game totals are read before anything is written, because the flavor rescale and
            // the first-use note both need them.
            int gameBlocks = batch.Blocks;
            int gameCrumbs = batch.Crumbs;
            // Take commits the remainder here, at the start of the batch.
            int blocks = Carry.Take(Blocks, gameBlocks, _output);
            int crumbs = Carry.Take(Crumbs, gameCrumbs, _output);
            // Gets both the old and the new block total, so the flavor counts are rescaled from
            // gameBlocks to blocks.
            SpreadFlavors(batch, gameBlocks, blocks);
            batch.Blocks = blocks;
            batch.Crumbs = crumbs;
            if (_first.IsPending)
                _first.Note($"first ration batch output: game {gameBlocks} blocks and {gameCrumbs} crumbs, now {blocks} and {crumbs}");
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }

    // The per-flavor counts partition Blocks, so they are rescaled along with it. Writing into the
    // array the batch already holds changes the batch itself.
    private static void SpreadFlavors(CompressBatch batch, int gameBlocks, int blocks)
    {
        var flavors = batch.FlavorBlocks;
        // With no flavor array there is nothing to keep in step, and only the totals change.
        if (flavors == null || flavors.Length == 0)
            return;
        // Copied into a plain int[] for Shares.Rescale, and the result is copied back entry by
        // entry.
        var game = new int[flavors.Length];
        for (int i = 0; i < game.Length; i++)
            game[i] = flavors[i];
        var scaled = Shares.Rescale(game, gameBlocks, blocks);
        for (int i = 0; i < scaled.Length; i++)
            flavors[i] = scaled[i];
    }
}
