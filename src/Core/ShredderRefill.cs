/*
 * Decides whether an emptied shredder should begin a new cycle. It uses the on and idle flags
 * together with the game's count, captured before and after consumption.
 */
namespace MachineSpeed.Core;

/// <summary>
/// When a Biohazard Shredder that has just emptied should start a fresh cycle.
///
/// Keyed on the game's count, captured just before it consumes the waste and compared with the count
/// after, never on the bar replayed for the frame: at high speed several buckets can be counted in one
/// pass, and the bar alone would read as if the machine had done nothing.
/// </summary>
public static class ShredderRefill {
    /// <summary>Whether the count rose while the shredder is on and idle.</summary>
    /// <param name="isOn">Whether the machine is switched on.</param>
    /// <param name="isIdle">Whether the bar shows the machine as idle.</param>
    /// <param name="before">The count captured <em>before</em> the game consumed the waste; null is never a start.</param>
    /// <param name="now">The count after.</param>
    public static bool ShouldStart(bool isOn, bool isIdle, int? before, int now) {
        // A null before-count never starts a cycle, and neither do equal counts. Only a strict
        // rise while the shredder is on and idle starts one.
        return isOn && isIdle && before is { } was && now > was;
    }
}
