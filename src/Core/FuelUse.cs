/*
 * Checks the configured fuel multiplier the way Speed checks a speed and reuses SpeedVerdict.
 * Negative or non-finite values fall back to 1, values over 20 are cut to 20, and zero is allowed.
 * Complaint turns the verdict into a log line, and Scaling multiplies cooking fuel rates by Value.
 */
using System;

namespace MachineSpeed.Core;

/// <summary>How much fuel is taken for one hour of cook. The verdict says what to tell the player.</summary>
public sealed class FuelUse
{
    /// <summary>Well past anything the game uses now or is likely to.</summary>
    public const float Most = 20f;

    /// <summary>Spends fuel as the game meant.</summary>
    public static readonly FuelUse GameAmount = new(1f, 1f, SpeedVerdict.AsWritten);

    /// <summary>
    /// Private, so Value always comes through From or GameAmount and stays between 0 and Most.
    /// </summary>
    private FuelUse(float value, float requested, SpeedVerdict verdict)
    {
        Value = value;
        Requested = requested;
        Verdict = verdict;
    }

    /// <summary>The multiplier applied to the fuel each tick of cook takes.</summary>
    public float Value { get; }

    /// <summary>
    /// Kept so Complaint can show what was asked for beside what is used.
    /// </summary>
    public float Requested { get; }

    public SpeedVerdict Verdict { get; }

    /// <summary>Lets the patch skip the arithmetic it was going to do for nothing.</summary>
    public bool IsGameAmount => Value == 1f;

    public static FuelUse From(float requested)
    {
        // Unlike Speed, 0 passes here and there is no lower clamp, so a cook can take no fuel at
        // all.
        if (!float.IsFinite(requested) || requested < 0f)
        {
            return new FuelUse(1f, requested, SpeedVerdict.Rejected);
        }
        // Example: 25 gives 20 with Clamped, and 0.5 stays 0.5 with AsWritten.
        var value = Math.Min(requested, Most);
        return new FuelUse(value, requested, value == requested ? SpeedVerdict.AsWritten : SpeedVerdict.Clamped);
    }

    /// <summary>What is said in the log, or null when there is nothing to say.</summary>
    public string? Complaint(string key) => Verdict switch
    {
        SpeedVerdict.AsWritten => null,
        SpeedVerdict.Clamped => $"{key} = {Requested} is over {Most}, using {Value}",
        SpeedVerdict.Rejected => $"{key} = {Requested} is not an amount of 0 or more, using the game's (1)",
        _ => throw new ArgumentOutOfRangeException(nameof(Verdict), Verdict, "unknown verdict")
    };
}
