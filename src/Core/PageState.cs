/*
 * Turns the shredder speed and the brew and dye timers into the numbers the page shows, and then
 * into a JSON string. Print builds a PagePrint from the live values. Json writes that PagePrint
 * out by hand in a fixed key order, so the page's JSON.parse always reads the same shape.
 */
using System;
using System.Globalization;
using System.Text;

namespace MachineSpeed.Core;

public readonly record struct PagePrint(
    float? Shredder,
    bool HasBrew,
    long? BrewPreview,
    long? BrewRemain,
    bool HasDye,
    long? DyePerBucket,
    long? DyePreview,
    long? DyeBucketRemain,
    long? DyeTotalRemain);

/// <summary>
/// 分页页面信息: the numbers the page shows.
/// Seconds are rounded up so 0.2 s reads as 1 s, never as "just now".
/// </summary>
public static class PageState
{
    /// <summary>
    /// A shredder at the game's pace gives null rather than 1. A missing timer sets HasBrew or
    /// HasDye to false, and Json then writes null for that whole object.
    /// </summary>
    public static PagePrint Print(
        Speed shredder,
        BrewTimes? brew,
        DyeTimes? dye) =>
        new(
            shredder.IsGamePace ? null : shredder.Value,
            brew.HasValue,
            Seconds(brew?.Preview),
            Seconds(brew?.Remain),
            dye.HasValue,
            Seconds(dye?.PerBucket),
            Seconds(dye?.Preview),
            Seconds(dye?.BucketRemain),
            Seconds(dye?.TotalRemain));

    /// <summary>JSON for the 分页页面 to read back with JSON.parse.</summary>
    public static string Json(Speed shredder, BrewTimes? brew, DyeTimes? dye) =>
        Json(Print(shredder, brew, dye));

    public static string Json(PagePrint print)
    {
        var json = new StringBuilder("{\"shredder\":");
        // "R" with the invariant culture keeps a decimal point and full precision, so 1.5 is never
        // written as 1,5 under a comma locale.
        json.Append(print.Shredder is float value
            ? value.ToString("R", CultureInfo.InvariantCulture)
            : "null");

        json.Append(",\"brew\":");
        if (print.HasBrew)
        {
            json.Append("{\"preview\":").Append(Text(print.BrewPreview))
                .Append(",\"remain\":").Append(Text(print.BrewRemain)).Append('}');
        }
        else
        {
            json.Append("null");
        }

        json.Append(",\"dye\":");
        if (print.HasDye)
        {
            json.Append("{\"perBucket\":").Append(Text(print.DyePerBucket))
                .Append(",\"preview\":").Append(Text(print.DyePreview))
                .Append(",\"bucketRemain\":").Append(Text(print.DyeBucketRemain))
                .Append(",\"totalRemain\":").Append(Text(print.DyeTotalRemain)).Append('}');
        }
        else
        {
            json.Append("null");
        }

        return json.Append('}').ToString();
    }

    /// <summary>
    /// NaN or infinity become null and negatives become 0. Other values round up, so 0.2 gives 1
    /// and 59.01 gives 60.
    /// </summary>
    private static long? Seconds(double? value) =>
        value is { } seconds && double.IsFinite(seconds)
            ? (long)Math.Ceiling(Math.Max(0, seconds))
            : null;

    private static string Text(long? seconds) =>
        seconds?.ToString(CultureInfo.InvariantCulture) ?? "null";
}
