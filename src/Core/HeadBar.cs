/*
 * Builds a progress-bar fill as total and elapsed seconds at the current speed. It covers either a
 * whole step or the shredder's current bucket, both derived from the same done seconds Countdown
 * works with.
 */
using System;

namespace MachineSpeed.Core;

/// <summary>
/// The fill a progress bar shows above a machine, derived from its own counters, in seconds at the
/// current speed.
/// </summary>
public readonly record struct HeadBar(float Total, float Elapsed) {
    private const double SecondsPerHour = 3600;

    /// <summary>
    /// A whole step's bar: its total at the current speed, and what the step has delivered so far.
    /// </summary>
    public static HeadBar Job(int totalHours, double done, Speed speed) {
        double total = totalHours * SecondsPerHour;
        // Elapsed is clamped to the step, so the bar never overfills. Example: 2 h at speed 4 is
        // 1,800 s total, and a done of 9,000 clamps to 7,200, showing 1,800 elapsed, which is
        // full.
        return new HeadBar(
            (float)(total / speed.Value),
            (float)(Math.Clamp(done, 0, total) / speed.Value));
    }

    /// <summary>
    /// The Biohazard Shredder's bar over the current bucket (<see cref="Countdown.BucketRemaining"/>),
    /// so elapsed and total cover the same span.
    /// </summary>
    public static HeadBar Bucket(int hoursPerBucket, int buckets, double done, Speed speed) {
        float total = (float)(hoursPerBucket * SecondsPerHour / speed.Value);
        float left = (float)Countdown.BucketRemaining(hoursPerBucket, buckets, done, speed);
        // Elapsed is the bucket total minus what is left. Once the buckets are spent, left is 0
        // and the bar reads full.
        return new HeadBar(total, Math.Clamp(total - left, 0, total));
    }
}
