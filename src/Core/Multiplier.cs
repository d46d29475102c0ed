/*
 * Turns a configured number into the multiplier actually used, recording whether it was taken as
 * written, clamped to a range, or rejected in favour of 1. Complaint turns that verdict into a log
 * line.
 */
namespace MachineSpeed.Core;

/// <summary>A chosen speed, worked out once where the file is read: anything that is not a
/// multiplier this mod can use becomes the game's amount.</summary>
public sealed class Multiplier
{
    private Multiplier(float value, float requested, SpeedVerdict verdict, float least, float most)
    {
        Value = value;
        Requested = requested;
        Verdict = verdict;
        Least = least;
        Most = most;
    }

    /// <summary>The multiplier the game amount is scaled by: 1 is the game's amount,
    /// 2 twice as much, 0.5 half. Always finite and never negative.</summary>
    public float Value { get; }

    /// <summary>What the file said. It stays what it said even when Value could not be:
    /// that is what the log prints.</summary>
    public float Requested { get; }

    public SpeedVerdict Verdict { get; }
    public float Least { get; }
    public float Most { get; }

    /// <summary>The game's own amount: nothing needs scaling.</summary>
    public bool IsGameAmount => Value == 1f;

    /// <summary>The multiplier the file actually said, limited to the least and most
    /// worth applying.</summary>
    public static Multiplier From(float requested, float least, float most)
    {
        // NaN, infinities and negatives are rejected and use 1. Zero is rejected only when the
        // least allowed value is above 0: with a least of 0, From(0, 0, 20) keeps 0 as written.
        if (!float.IsFinite(requested) || requested < 0 || (requested == 0 && least > 0))
            return new Multiplier(1, requested, SpeedVerdict.Rejected, least, most);
        // For example, From(200000, 0.25, 100000) gives Value 100000 with the verdict Clamped,
        // while From(2, 0.25, 100000) gives 2 with AsWritten.
        float value = Math.Clamp(requested, least, most);
        return new Multiplier(value, requested,
            value == requested ? SpeedVerdict.AsWritten : SpeedVerdict.Clamped, least, most);
    }

    /// <summary>Why the value in use is not the one the file asked for, as words, or
    /// null when it is the one asked for.</summary>
    public string Complaint(string key) => Verdict switch
    {
        SpeedVerdict.AsWritten => null,
        SpeedVerdict.Clamped => $"{key} = {Requested} is outside {Least} to {Most}, using {Value}",
        SpeedVerdict.Rejected => $"{key} = {Requested} is not a usable amount, using the game's (1)",
        _ => throw new ArgumentOutOfRangeException(nameof(Verdict), Verdict, "unknown verdict"),
    };

    /// <summary>
    /// Least and Most are both 1, so this never clamps or complains.
    /// </summary>
    public static readonly Multiplier GameAmount = new(1, 1, SpeedVerdict.AsWritten, 1, 1);
}
