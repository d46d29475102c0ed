/*
 * Detects when a plant's kept cycle length has drifted from the target by more than a ratio of
 * 1.25 either way. It moves the process's start so the same fraction of the cycle stays elapsed.
 * Both checks refuse lengths that are not finite and positive.
 */
using System;

namespace MachineSpeed.Core;

/// <summary>
/// Keeps a plant's place in its cycle across a change to the cycle's length, by moving the process's
/// start so the elapsed part keeps its fraction of the cycle.
/// </summary>
public static class PlantResync {
    /// <summary>
    /// How far apart, as a ratio either way, the kept and the target length may be before they count as
    /// out of step.
    /// </summary>
    private const float MostDrift = 1.25f;

    /// <summary>
    /// Whether the kept length and the target disagree by more than <see cref="MostDrift"/> either way.
    /// </summary>
    public static bool IsStale(float kept, float target) =>
        IsSound(kept, target) && (kept / target is var closeness && (closeness > MostDrift || closeness < 1 / MostDrift));

    /// <summary>
    /// Whether both values can be a length: finite and positive.
    /// </summary>
    private static bool IsSound(float kept, float target) =>
        float.IsFinite(kept) && float.IsFinite(target) && kept > 0 && target > 0;

    /// <summary>
    /// The process's start, moved so the elapsed part keeps its fraction against the new target:
    /// <c>(now - start) / kept = (now - start′) / target</c>. Rounded to whole seconds.
    /// </summary>
    /// <param name="startSeconds">The process's start on the board's clock.</param>
    public static int NewStart(int nowSeconds, int startSeconds, float kept, float target) {
        // Infinity and zero are refused as well as NaN: neither can be a length.
        if (!IsSound(kept, target)) {
            // Unusable lengths leave the start exactly where it was.
            return startSeconds;
        }

        // The subtraction happens in double, so a wide gap between the two ints cannot overflow.
        // Example: now 1,000, start 800 and kept 400 mean half the cycle is elapsed. With a target
        // of 100 that half is 50 s, so the new start is 950.
        double elapsed = ((double)nowSeconds - startSeconds) * target / kept;
        // Rounding goes away from zero, so an elapsed of 2.5 s becomes 3.
        return nowSeconds - (int)Math.Round(elapsed, MidpointRounding.AwayFromZero);
    }
}
