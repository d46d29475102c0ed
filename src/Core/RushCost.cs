/*
 * Turns a machine's remaining wait into a whole-point price at a configurable points-per-hour
 * rate, and decides whether a wallet covers that price. Plan checks the row first, then prices the
 * wait through Of, which cleans the rate with Rate. It returns a RushPlan case.
 */
using System;

namespace MachineSpeed.Core;

/// <summary>
/// The price of "finishes this instant", and whether a given wallet affords it.
///
/// Affording some of it is refused: rushing less would leave the machine with work to do and make it
/// cost points for nothing.
/// </summary>
public static class RushCost {
    /// <summary>What a point is worth before the player touches the setting: a 4 h cook is one point.</summary>
    public const double DefaultPointsPerHour = 0.25;

    /// <summary>The cheapest end of the setting, in points per hour.</summary>
    public const double FewestPointsPerHour = 0.01;

    /// <summary>The most expensive end of the setting, in points per hour.</summary>
    public const double MostPointsPerHour = 1_000;

    private const double SecondsPerHour = 3600;

    /// <summary>A price a hair over a whole point must not become one more.</summary>
    private const double Slack = 1e-6;

    /// <summary>
    /// The configured rate, kept inside what <see cref="Of"/> can use: a value that is not finite or not
    /// positive gets the default instead, anything else is clamped to the setting's range.
    /// </summary>
    public static double Rate(double pointsPerHour) {
        return double.IsFinite(pointsPerHour) && pointsPerHour > 0
            ? Math.Clamp(pointsPerHour, FewestPointsPerHour, MostPointsPerHour)
            : DefaultPointsPerHour;
    }

    /// <summary>The points for <c>remainSeconds</c> of wait; never less than one.</summary>
    public static int Of(double remainSeconds, double pointsPerHour) {
        // Example at the default 0.25: 14,400 s is 4 h, which times 0.25 is exactly 1, so the
        // ceiling gives 1. 14,401 s gives about 1.00007, which becomes 2. A zero, negative or
        // non-finite wait prices as zero hours, and the clamp lifts that to 1.
        return (int)Math.Clamp(
            Math.Ceiling(
                (double.IsFinite(remainSeconds) ? Math.Max(0, remainSeconds) / SecondsPerHour : 0)
                    * Rate(pointsPerHour) - Slack),
            1, int.MaxValue);
    }

    /// <summary>The whole attempt, decided once; the Machines window only reports it.</summary>
    /// <remarks>
    /// Only a rushable, running row with some wait left is priced; anything else is not rushable.
    /// </remarks>
    public static RushPlan Plan(MachineRow row, int points, double pointsPerHour) {
        // The remain captured by the pattern is what gets priced. The comparison is >=, so a
        // wallet holding exactly the price is enough.
        return row is { CanRush: true, State: MachineState.Running, RemainSeconds: > 0 and var remain }
            ? Of(remain, pointsPerHour) is var need && points >= need
                ? new RushPlan.Affordable(need)
                : new RushPlan.TooFew(need, points)
            : new RushPlan.NotRushable();
    }
}
