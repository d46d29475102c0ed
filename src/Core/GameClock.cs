/*
 * Formats game seconds as a duration left and as a finish time of day with a day offset, both on a
 * fixed 86400-second day and with invariant digits.
 */
using System;
using System.Globalization;

namespace MachineSpeed.Core;

// Rust's clock, beside the player's own. A new day is not a date.
public static class GameClock
{
    const long SecondsPerDay = 86400;

    // "2:17", with the days first where there are any. Always H:MM - these
    // are the apparatus's own numbers, said the way it says them.
    public static string Left(double seconds, bool isChinese)
    {
        // Example: 8220 seconds is 137 minutes, no days, so "2:17"; 90000 seconds is 1500 minutes,
        // one day and 60 left over, so "1d 1:00".
        long minutes = (long)Math.Floor(Clean(seconds) / 60);
        long days = minutes / (60 * 24);
        string clock = string.Format(CultureInfo.InvariantCulture,
            "{0}:{1:D2}", minutes % (60 * 24) / 60, minutes % 60);
        return days <= 0 ? clock : $"{days}{DayUnit(isChinese)} {clock}";
    }

    // On which day and at what time the job ends, for a start spanning
    // midnight. We don't add a whole day just because the start crossed it;
    // the day is counted once, by how many it rolls over.
    public static string Finish(long nowSeconds, double remainSeconds, bool isChinese)
    {
        // A negative clock is treated as midnight of day zero.
        long start = Math.Max(0, nowSeconds);
        long end = start + (long)Math.Ceiling(Clean(remainSeconds));
        long at = end % SecondsPerDay / 60;
        // Example: now 86000 and 1000 left ends at 87000, which is minute 10 of the next day, so
        // "+1d 00:10".
        long days = end / SecondsPerDay - start / SecondsPerDay;
        string clock = string.Format(CultureInfo.InvariantCulture,
            "{0:D2}:{1:D2}", at / 60, at % 60);
        return days <= 0 ? clock : $"+{days}{DayUnit(isChinese)} {clock}";
    }

    static string DayUnit(bool isChinese) => isChinese ? "天" : "d";
    // Rust's number here can be anything, and its day length is not ours.
    static double Clean(double seconds) => double.IsFinite(seconds)
        ? Math.Clamp(seconds, 0, 10 * 365 * SecondsPerDay) : 0;
}
