namespace MachineSpeed.Core;

/// <summary>Scales the amounts and rates a machine works with by a chosen multiplier.</summary>
public static class Amounts
{
    /// <summary>The lowest a cold rate is scaled down to.</summary>
    public const float ColdestRate = 0.002f;

    /// <summary>The least a talent leaves of a cold rate below 1.</summary>
    public const float TalentFloor = 0.1f;

    /// <summary>The game's rate times the multiplier; left as it is at the game's amount or
    /// when it is not a positive finite number.</summary>
    public static float Rate(float gameRate, Multiplier multiplier) =>
        multiplier.IsGameAmount || !float.IsFinite(gameRate) || gameRate <= 0
            ? gameRate
            : gameRate * multiplier.Value;

    /// <summary>A value that already holds the applied multiplier, moved to another one:
    /// the applied one is divided out and the new one put in.</summary>
    public static float Reapply(float current, float applied, Multiplier multiplier) =>
        !float.IsFinite(current) || current <= 0 || !float.IsFinite(applied) || applied <= 0
            ? current
            : current / applied * multiplier.Value;

    /// <summary>A capacity scaled and rounded to a whole number, never below 1.</summary>
    public static float Capacity(float gameCapacity, Multiplier multiplier) =>
        multiplier.IsGameAmount || !float.IsFinite(gameCapacity) || gameCapacity <= 0
            ? gameCapacity
            : Math.Max(1, MathF.Round(gameCapacity * multiplier.Value, MidpointRounding.AwayFromZero));

    /// <summary>A cold rate below 1 divided by the strength, kept between ColdestRate and 1.
    /// A rate of 0 or less, 1 or more, or not finite is unchanged.</summary>
    public static float ColdRate(float gameRate, Multiplier strength) =>
        strength.IsGameAmount || !float.IsFinite(gameRate) || gameRate <= 0 || gameRate >= 1
            ? gameRate
            : Math.Clamp(gameRate / strength.Value, ColdestRate, 1);

    /// <summary>A cold rate below 1 lowered by the talent ratio, never below TalentFloor.</summary>
    public static float TalentColdRate(float gameRate, float talentRatio) =>
        !(gameRate < 1) || !(talentRatio > 0)
            ? gameRate
            : Math.Max(TalentFloor, Math.Max(0, 1 - talentRatio) * gameRate);

    /// <summary>The talent applied first, then the strength; a talent ratio that is not
    /// finite counts as none.</summary>
    public static float FridgeRate(float gameRate, float talentRatio, Multiplier strength) =>
        ColdRate(TalentColdRate(gameRate, float.IsFinite(talentRatio) ? talentRatio : 0), strength);
}
