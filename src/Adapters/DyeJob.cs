/*
 * Steps one tracked dye order across all its buckets. SpedUpClock turns the game's whole hours
 * since the start into hours at the chosen speed, measured against the whole order's total. A
 * differing result is written back as an earlier StartHour, and then the vat is asked to finish.
 * TrackIfRunning, called from the dye hooks, adds the job, and Step returning false has HourJobs
 * remove it.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using MachineSpeed.Core;
using static MachineSpeed.Core.Scaling;

namespace MachineSpeed.Adapters;

/// <summary>
/// A dye job at the chosen speed, across all the buckets the order asks for.
/// </summary>
internal sealed class DyeJob(
    Furniture furniture,
    DyeComponent dye,
    Func<Speed> speed) : IHourJob
{
    private static FirstUse _first = FirstUse.Silent;

    private readonly SpedUpClock _clock = new();

    public double CarrySeconds => _clock.CarrySeconds;

    public static void UseLog(SpeedLog log) => _first = new FirstUse(log.WriteFileOnly);

    /// <summary>
    /// Starts a job for a machine that is running. Skipped when one is already
    /// tracked, because the tracked job's carry is the one the game's clock is read
    /// against.
    /// </summary>
    public static void TrackIfRunning(Furniture? furniture, Func<Speed> speed)
    {
        if (furniture == null)
            return;
        var id = furniture._InstanceId_k__BackingField;
        if (HourJobs.IsTracked("dye", id))
            return;
        if (AgentTools.GetAgentComponent<DyeComponent>(furniture) is { } dye && dye.IsRunning())
            HourJobs.Add("dye", id, new DyeJob(furniture, dye, speed));
    }

    public bool Step(int nowSeconds)
    {
        if (furniture._IsDead_k__BackingField || !dye.IsRunning())
            return false;

        var nowHour = Furniture.GetDyeNowHour();
        var gameElapsed = nowHour - dye.StartHour;
        // The whole order, e.g. 3 buckets at 4 hours each makes 12 hours.
        var total = dye.ResultCount * dye.HoursPerBucket;
        var elapsed = _clock.Elapsed(nowSeconds, gameElapsed, total, speed.Invoke());
        if (elapsed == gameElapsed)
            return true;

        // E.g. nowHour 50 and elapsed 8 give StartHour 42, so the game counts 8 hours done.
        dye.StartHour = nowHour - elapsed;
        if (_first.IsPending)
            _first.Note(
                $"first dye job moved along: {gameElapsed}h of {total}h done, now {elapsed}h");
        // Lets the game complete the order if the moved start has reached its total; Step then
        // returns false once the vat stops running.
        furniture.TryFinishDye();
        return dye.IsRunning();
    }
}
