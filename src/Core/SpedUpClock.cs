/*
 * Tracks game seconds between calls and turns the extra time a raised speed implies into whole
 * game hours, carrying fractions forward. Elapsed adds those hours to the game's own count and
 * clamps the result to the total. The instance keeps state across calls, so it counts against one
 * timeline whose times must arrive in order. The first call, or a time that goes backwards, only
 * records the time and returns 0.
 */
using System;

namespace MachineSpeed.Core;

/// <summary>
/// Counts the in-game hours a raised pace has put on by the time the trip is looked at.
/// </summary>
public sealed class SpedUpClock
{
    private const double SecondsPerHour = 3_600d;
    /// <summary>
    /// Caps the hours one call can report, so the int cast cannot overflow.
    /// </summary>
    private const double MostHoursAtOnce = 1_000_000d;

    /// <summary>
    /// Null until the first call, which only sets a baseline.
    /// </summary>
    private int? _lastSeconds;
    private double _carrySeconds;

    /// <summary>Leftover extra seconds waiting until they make an hour.</summary>
    public double CarrySeconds => _carrySeconds;

    /// <summary>Whole game hours since the last time this was looked at, and nothing twice.</summary>
    /// <remarks>
    /// The leftover seconds are kept between checks, so many checks in one stretch still count a
    /// whole hour and never invent one.
    /// </remarks>
    public int ExtraHours(int nowSeconds, Speed speed)
    {
        // A backwards time drops the carry as well, so no stale seconds leak into the new run.
        if (_lastSeconds is not { } last || nowSeconds < last)
        {
            _lastSeconds = nowSeconds;
            _carrySeconds = 0;
            return 0;
        }
        _lastSeconds = nowSeconds;
        // Example: 1800 seconds at speed 3 adds 3600 extra seconds, one hour. Below speed 1 the
        // carry goes negative and takes hours away.
        _carrySeconds += (nowSeconds - last) * (speed.Value - 1d);
        // Truncate rounds toward zero, so a negative carry also keeps its remainder.
        var whole = Math.Clamp(Math.Truncate(_carrySeconds / SecondsPerHour), -MostHoursAtOnce, MostHoursAtOnce);
        _carrySeconds -= whole * SecondsPerHour;
        return (int)whole;
    }

    /// <summary>
    /// The game's own hours, with the ones it never counted put back on.
    /// Out of range, the result is clamped and the leftover seconds are dropped.
    /// </summary>
    public int Elapsed(int nowSeconds, int elapsedHours, int totalHours, Speed speed)
    {
        // Adding in long keeps a large count from overflowing before the range check.
        var candidate = (long)elapsedHours + ExtraHours(nowSeconds, speed);
        if (candidate >= 0 && candidate <= totalHours)
        {
            return (int)candidate;
        }
        // Out of range, the carry is dropped so it cannot push a later call past the limit again.
        _carrySeconds = 0;
        // Max(0, totalHours) keeps the clamp's lower bound at or below its upper bound when the
        // total is negative.
        return (int)Math.Clamp(candidate, 0, Math.Max(0, totalHours));
    }
}
