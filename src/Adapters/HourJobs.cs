/*
 * Drives the sped-up jobs from MachineTicker's per-frame call. Tick works at most every quarter of
 * a real second. It checks that the world is still the same, rescans for compost bins and plants
 * when due, steps each tracked job and refreshes TimerPage. Jobs are keyed by kind and furniture
 * instance id: the brew and dye patches add them, the head bar hooks read their carry, and a job
 * leaves when its Step returns false or throws. A world change clears Jobs and every per-world
 * cache, and that tick does nothing else.
 */
using System;
using System.Collections.Generic;
using GameCore.HotUpdate.Battle.Logic;
using Il2CppInterop.Runtime;
using MachineSpeed.Core;
using UnityEngine;
using static MachineSpeed.Core.Scaling;

namespace MachineSpeed.Adapters;

/// <summary>
/// Moves brewing, dye jobs and compost bins along at the chosen multiplier.
/// </summary>
internal static class HourJobs
{
    /// <summary>
    /// Real seconds between working ticks, e.g. a frame at 10.1 moves the next tick to 10.35 and
    /// frames before it return at once.
    /// </summary>
    private const float TickSeconds = 0.25f;

    /// <summary>
    /// How often the world's furniture is looked at for compost bins, in real seconds.
    /// </summary>
    private const float BinScanSeconds = 5f;

    /// <summary>
    /// How often the world's machines are looked at for plants, in real seconds.
    /// </summary>
    private const float PlantScanSeconds = 5f;

    /// <summary>
    /// Next wall-clock time the bin scan runs. Stagger the two scans so they
    /// never land on the same tick.
    /// </summary>
    private static float _nextBinScan = BinScanSeconds * 0.25f;

    /// <summary>
    /// Starts at 3.75 seconds against the bin scan's 1.25, so the two five-second scans begin half
    /// a period apart.
    /// </summary>
    private static float _nextPlantScan = PlantScanSeconds * 0.75f;

    /// <summary>
    /// Native pointer of the world last seen, 0 when there was none, compared on each tick to spot
    /// a new world.
    /// </summary>
    private static nint _world;
    private static float _nextTick;

    /// <summary>
    /// One job per kind and furniture id; the kind strings used are "brew" and "dye".
    /// </summary>
    private static readonly Dictionary<(string Kind, long Id), IHourJob> Jobs = new();

    /// <summary>
    /// Jobs being stepped right now, so a job that finishes its brew or dye from
    /// inside its own step can be taken back out of Jobs without modifying the
    /// dictionary while it is being iterated.
    /// </summary>
    private static readonly List<KeyValuePair<(string Kind, long Id), IHourJob>> Stepping = new();

    private static HookFailures _failures = HookFailures.Silent;

    private static Speed _compost = Speed.GamePace;
    private static readonly Func<Speed> CompostSpeed = () => _compost;
    public static void UseLog(SpeedLog log) =>
        _failures = new HookFailures(log.Write, "moving a brew, dye job or compost bin along", "duration");

    public static void UseCompost(Speed compost) => _compost = compost;

    /// <summary>
    /// Whether a brew or dye job is already kept for this furniture.
    /// </summary>
    public static bool IsTracked(string kind, long id) => Jobs.ContainsKey((kind, id));

    /// <summary>
    /// TryAdd keeps the first job for a key, so a second add for the same furniture is ignored and
    /// its carry is kept.
    /// </summary>
    public static void Add(string kind, long id, IHourJob job) =>
        Jobs.TryAdd((kind, id), job);

    /// <summary>
    /// What a brew or dye job is carrying over, so the progress the game shows can
    /// have it added back.
    /// </summary>
    public static double Carry(string kind, long id) =>
        Jobs.TryGetValue((kind, id), out var job) ? job.CarrySeconds : 0;

    /// <summary>
    /// Runs every frame; at most once per tick it looks for compost bins and plants
    /// when due, steps the jobs and refreshes the timers.
    /// </summary>
    public static void Tick(float realSeconds)
    {
        // Real time since startup, so pausing or game speed does not change how often this runs.
        if (realSeconds < _nextTick)
            return;
        _nextTick = realSeconds + TickSeconds;

        try
        {
            var world = GameSingleton.Existing<BattleLogicWorld>();
            // A world change returns after the reset, so nothing else runs on the new world's
            // first tick; with no world the pointer is 0 and this returns too.
            if (!IsSameWorld(world) || world == null)
                return;
            // One clock reading shared by every job stepped in this tick.
            var hourNow = Furniture.GetDyeNowSeconds();
            // Bins are only searched for when compost runs faster than the game's pace.
            if (!_compost.IsGamePace && realSeconds >= _nextBinScan)
            {
                _nextBinScan = realSeconds + BinScanSeconds;
                CompostJob.FindBins(world, CompostSpeed);
            }
            if (PlantGrowthPatch.IsIn && realSeconds >= _nextPlantScan)
            {
                _nextPlantScan = realSeconds + PlantScanSeconds;
                PlantCaches.Resync(world, PlantGrowthPatch.Speed);
            }
            StepAll(hourNow);
            TimerPage.Tick(realSeconds, hourNow);
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }

    /// <summary>
    /// A new world drops the jobs and everything remembered about the old one's
    /// furniture.
    /// </summary>
    private static bool IsSameWorld(BattleLogicWorld? world)
    {
        // Il2CppInterop's Pointer identifies the native world object, so a rebuilt world shows up
        // as a new value.
        var identity = world != null ? world.Pointer : 0;
        if (identity == _world)
            return true;

        Jobs.Clear();
        FurnitureParts.Forget();
        PlantCaches.Forget();
        TimerPage.Forget();
        CookingPatch.Forget();
        _world = identity;
        return false;
    }

    private static void StepAll(int nowSeconds)
    {
        // Stepping over a copy lets a job's Step remove its own entry from Jobs; finally empties
        // the copy even when a step throws.
        Stepping.AddRange(Jobs);
        try
        {
            foreach (var (key, job) in Stepping)
            {
                bool keep;
                try
                {
                    keep = job.Step(nowSeconds);
                }
                catch (Exception ex)
                {
                    // A job that throws is dropped rather than retried on every tick, and the
                    // game's own clock carries on for it.
                    keep = false;
                    _failures.Report(ex);
                }
                if (!keep)
                    Jobs.Remove(key);
            }
        }
        finally
        {
            Stepping.Clear();
        }
    }
}
