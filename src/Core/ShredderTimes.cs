/*
 * Returns the shredder's idle wait in seconds. It passes the wait through Scaling.Seconds only
 * when the wait is exactly the expected number of game minutes.
 */
namespace MachineSpeed.Core;

/// <summary>
/// The Biohazard Shredder's idle wait, given a speed.
/// </summary>
public static class ShredderTimes {
    /// <summary>
    /// The idle wait, scaled by the speed when <paramref name="totalSeconds"/> is exactly
    /// <paramref name="gameMinutes"/> minutes; untouched otherwise or without a positive
    /// <paramref name="gameMinutes"/>.
    /// </summary>
    /// <returns>Seconds.</returns>
    public static int IdleSeconds(int totalSeconds, int gameMinutes, Speed speed) {
        // Example: with 5 minutes, 300 s is scaled and 301 s is returned unchanged.
        return gameMinutes > 0 && totalSeconds == gameMinutes * 60
            ? Scaling.Seconds(totalSeconds, speed)
            : totalSeconds;
    }
}
