/*
 * Steps one tracked brew. Each tick SpedUpClock works out how many hours should be done at the
 * chosen speed. When that differs from the game's count, the brew's StartHour is rewritten and the
 * furniture is asked to finish it. TrackIfBrewing is how the brewing hooks add a job, and Step
 * returning false tells HourJobs to drop it. CarrySeconds gives the clock's leftover to the head
 * bar hook.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using MachineSpeed.Core;
using static MachineSpeed.Core.Scaling;

namespace MachineSpeed.Adapters;

/// <summary>
/// A brew at the chosen speed: the game counts whole hours of its own clock between
/// two reads and finishes the moment the count reaches the total, so what this does
/// is move the brew's start back by the scaled distance.
/// </summary>
internal sealed class BrewJob(
    Furniture furniture,
    BrewComponent brew,
    Func<Speed> speed) : IHourJob
{
    /// <summary>
    /// Notes only the first brew moved, and only to the log file.
    /// </summary>
    private static FirstUse _first = FirstUse.Silent;

    private readonly SpedUpClock _clock = new();

    public double CarrySeconds => _clock.CarrySeconds;

    public static void UseLog(SpeedLog log) => _first = new FirstUse(log.WriteFileOnly);

    /// <summary>
    /// Starts a job for a machine that is brewing. Skipped when one is already
    /// tracked, because the tracked job's carry is the one the game's clock is read
    /// against; furniture with no brew component at all is not a brew machine.
    /// </summary>
    public static void TrackIfBrewing(Furniture? furniture, Func<Speed> speed)
    {
        if (furniture == null)
            return;
        var id = furniture._InstanceId_k__BackingField;
        if (HourJobs.IsTracked("brew", id))
            return;
        if (AgentTools.GetAgentComponent<BrewComponent>(furniture) is { } brew && brew.IsBrewing())
            HourJobs.Add("brew", id, new BrewJob(furniture, brew, speed));
    }

    public bool Step(int nowSeconds)
    {
        if (furniture._IsDead_k__BackingField || !brew.IsBrewing())
            return false;

        var nowHour = Furniture.GetBrewNowHour();
        // How many whole hours the game's clock has behind it now, and of how many
        // this brew is to take.
        var gameElapsed = nowHour - brew.StartHour;
        var elapsed = _clock.Elapsed(nowSeconds, gameElapsed, brew.TotalHours, speed.Invoke());
        // When the clock agrees with the game there is nothing to move.
        if (elapsed == gameElapsed)
            return true;

        // E.g. nowHour 100 and elapsed 6 set StartHour to 94, so the game now counts 6 hours done.
        brew.StartHour = nowHour - elapsed;
        if (_first.IsPending)
            _first.Note(
                $"first brew moved along: {gameElapsed}h of {brew.TotalHours}h done, now {elapsed}h");
        // Lets the game finish the brew at once if the moved start has reached its total.
        furniture.TryFinishBrew();
        // False once the brew finished, so HourJobs removes this job.
        return brew.IsBrewing();
    }
}
