/*
 * Turns a configured speed into a bounded multiplier plus a verdict. Non-finite, zero or negative
 * input falls back to 1, and other input is clamped to the range from 0.25 to 100000. The verdict
 * and the requested value feed Complaint, which builds the log line, while scaling reads only
 * Value.
 */
using System;

namespace MachineSpeed.Core;

/// <summary>A trusted multiplier. The verdict says what to tell the player.</summary>
public sealed class Speed
{
    public const float Slowest = 0.25f;
    public const float Fastest = 100_000f;

    /// <summary>Leaves every delay the game uses exactly as it found it.</summary>
    public static readonly Speed GamePace = new(1f, 1f, SpeedVerdict.AsWritten);

    /// <summary>
    /// Private, so every instance comes from From or GamePace and Value stays inside the bounds.
    /// </summary>
    private Speed(float value, float requested, SpeedVerdict verdict)
    {
        Value = value;
        Requested = requested;
        Verdict = verdict;
    }

    /// <summary>The multiplier the rest of the mod reads.</summary>
    public float Value { get; }

    /// <summary>What the config asked for, kept so a log line can show the difference.</summary>
    public float Requested { get; }

    public SpeedVerdict Verdict { get; }

    /// <summary>Lets later changes skip the arithmetic they were going to do for nothing.</summary>
    public bool IsGamePace => Value == 1f;

    public static Speed From(float requested)
    {
        // NaN, infinities, zero and negatives are rejected: 0 gives Value 1 with Rejected.
        if (!float.IsFinite(requested) || requested <= 0f)
        {
            return new Speed(1f, requested, SpeedVerdict.Rejected);
        }
        // Example: 0.1 becomes 0.25 with Clamped, and 2 stays 2 with AsWritten.
        var value = Math.Clamp(requested, Slowest, Fastest);
        return new Speed(value, requested, value == requested ? SpeedVerdict.AsWritten : SpeedVerdict.Clamped);
    }

    /// <summary>What is said in the log, or null when there is nothing to say.</summary>
    public string? Complaint(string key) => Verdict switch
    {
        SpeedVerdict.AsWritten => null,
        SpeedVerdict.Clamped => $"{key} = {Requested} is outside {Slowest} to {Fastest}, using {Value}",
        SpeedVerdict.Rejected => $"{key} = {Requested} is not a speed above 0, using the game's pace (1)",
        _ => throw new ArgumentOutOfRangeException(nameof(Verdict), Verdict, "unknown verdict")
    };
}
