/*
 * Holds the ratio of the clock scale a chapter's numbers were tuned for to a save's actual scale,
 * which SpeedPlan.Effective multiplies speeds by. Example: chapter 60 against actual 30 gives 2.0.
 */
namespace MachineSpeed.Core;

/// <summary>
/// The saved game's clock against the one the per-chapter numbers were tuned for.
///
/// The multiplier is the ratio of the chapter's scale to the save's actual one. <c>1.0</c> means they
/// agree and no correction is needed.
/// </summary>
public sealed class DayFactor {
    /// <summary>What the save's clock is worth against the one the numbers were tuned for.</summary>
    public double Value { get; }

    /// <summary>Whether there is no correction.</summary>
    public bool IsNone => Value == 1;

    /// <summary>
    /// This is private, so a factor comes only from From or None. Different integer scales never
    /// divide to exactly 1, so every factor other than None reports IsNone false.
    /// </summary>
    private DayFactor(double value) {
        Value = value;
    }

    /// <summary>No correction.</summary>
    public static readonly DayFactor None = new DayFactor(1);

    /// <summary>
    /// The factor for a save whose clock runs at <paramref name="actualScale"/>, given the
    /// <paramref name="chapterScale"/> the numbers were tuned for. Anything not positive, or equal
    /// scales, is no correction.
    /// </summary>
    public static DayFactor From(int chapterScale, int actualScale) =>
        chapterScale > 0 && actualScale > 0 && chapterScale != actualScale
            ? new DayFactor((double)chapterScale / actualScale)
            : None;
}
