/*
 * Converts game-hour counters into real seconds at a speed. Done sums the seconds already
 * delivered into a step. Estimate, Remaining and BucketRemaining then divide hours of work, less
 * what is done, by the speed's value.
 */
using System;

namespace MachineSpeed.Core;

/// <summary>
/// Remaining seconds under a speed, so any machine can be understood as elapsed/total.
/// </summary>
public static class Countdown {
    private const double SecondsPerHour = 3600;

    /// <summary>
    /// Seconds already delivered into the current step: the whole hours, the seconds into the current
    /// hour, and any carried-over seconds.
    /// </summary>
    public static double Done(int elapsedHours, int nowSeconds, int nowHour, double carrySeconds) {
        // The seconds into the current hour are kept inside that hour.
        double seconds = Math.Clamp(nowSeconds - nowHour * SecondsPerHour, 0, SecondsPerHour - 1);
        // Example: 2 hours elapsed, nowSeconds 7,500 in hour 2 and no carry give 300 + 7,200 =
        // 7,500 s.
        return elapsedHours * SecondsPerHour + seconds + carrySeconds;
    }

    /// <summary>Total step in seconds at the current speed for the given game hours; null when there are none.</summary>
    public static double? Estimate(int gameHours, Speed speed) =>
        gameHours > 0 ? gameHours * SecondsPerHour / speed.Value : null;

    /// <summary>Seconds left before a step of the given total finishes, delivered so far included.</summary>
    public static double Remaining(int totalHours, double done, Speed speed) =>
        Math.Max(0, totalHours * SecondsPerHour - done) / speed.Value;

    /// <summary>
    /// Seconds left on the current bucket of a machine whose step <em>repeats</em>, such as the
    /// Biohazard Shredder; 0 once the cycle is spent.
    /// </summary>
    public static double BucketRemaining(int hoursPerBucket, int buckets, double done, Speed speed) {
        double bucket = hoursPerBucket * SecondsPerHour;
        // Non-positive bucket hours, or all buckets spent, return 0 before the modulo is reached.
        // This also keeps the modulo from dividing by zero.
        if (bucket <= 0 || done >= bucket * buckets) {
            return 0;
        }

        // Example: 1 h buckets, 3 buckets and done 5,000 at speed 2 give into = 1,400, so (3,600 −
        // 1,400) / 2 = 1,100 s.
        double into = done <= 0 ? 0 : done % bucket;
        return (bucket - into) / speed.Value;
    }
}
