/*
 * Settings rules: how Speed, FuelUse and Multiplier take a configured number and word their
 * complaint, how SpeedPlan folds presets and the day factor in, and how ConfigText reads an old
 * settings file.
 */
namespace MachineSpeed.Tests;

public sealed class SettingsRulesTests
{
    /// <summary>
    /// The accepted range is 0.25 to 100,000. Values outside it are clamped to the nearer end.
    /// Zero, negative, NaN and infinite values are rejected and replaced by the game's pace of 1.
    /// </summary>
    [Theory]
    [InlineData(2f, 2f, SpeedVerdict.AsWritten)]
    [InlineData(0.25f, 0.25f, SpeedVerdict.AsWritten)]
    [InlineData(0.1f, 0.25f, SpeedVerdict.Clamped)]
    [InlineData(200_000f, 100_000f, SpeedVerdict.Clamped)]
    [InlineData(0f, 1f, SpeedVerdict.Rejected)]
    [InlineData(-3f, 1f, SpeedVerdict.Rejected)]
    [InlineData(float.NaN, 1f, SpeedVerdict.Rejected)]
    [InlineData(float.PositiveInfinity, 1f, SpeedVerdict.Rejected)]
    public void SpeedKeepsClampsOrRejects(float asked, float value, SpeedVerdict verdict)
    {
        var speed = Speed.From(asked);
        Assert.Equal(value, speed.Value);
        Assert.Equal(verdict, speed.Verdict);
    }

    /// <summary>
    /// A value kept as written has no complaint; otherwise the message starts with the label passed
    /// to Complaint.
    /// </summary>
    [Theory]
    [InlineData(2f, null)]
    [InlineData(0.1f, "S = 0.1 is outside 0.25 to 100000, using 0.25")]
    [InlineData(-1f, "S = -1 is not a speed above 0, using the game's pace (1)")]
    public void SpeedComplaintSaysWhy(float asked, string said) =>
        Assert.Equal(said, Speed.From(asked).Complaint("S"));

    /// <summary>
    /// Unlike Speed, zero is a valid fuel use, there is no lower clamp, and the upper limit is 20.
    /// Negative and NaN values are rejected and become 1.
    /// </summary>
    [Theory]
    [InlineData(0f, 0f, SpeedVerdict.AsWritten, null)]
    [InlineData(0.5f, 0.5f, SpeedVerdict.AsWritten, null)]
    [InlineData(25f, 20f, SpeedVerdict.Clamped, "F = 25 is over 20, using 20")]
    [InlineData(-0.5f, 1f, SpeedVerdict.Rejected, "F = -0.5 is not an amount of 0 or more, using the game's (1)")]
    [InlineData(float.NaN, 1f, SpeedVerdict.Rejected, "F = NaN is not an amount of 0 or more, using the game's (1)")]
    public void FuelUseAllowsZeroAndCutsAtTwenty(float asked, float value, SpeedVerdict verdict, string said)
    {
        var fuel = FuelUse.From(asked);
        Assert.Equal((value, verdict, said), (fuel.Value, fuel.Verdict, fuel.Complaint("F")));
    }

    /// <summary>
    /// The bounds come from the caller. Zero is kept when the least allowed is 0, but is rejected
    /// rather than clamped when the least is 0.25. A negative value is rejected even when the least
    /// is 0.
    /// </summary>
    [Theory]
    [InlineData(2f, 0.25f, 100_000f, 2f, SpeedVerdict.AsWritten, null)]
    [InlineData(0f, 0f, 20f, 0f, SpeedVerdict.AsWritten, null)]
    [InlineData(200_000f, 0.25f, 100_000f, 100_000f, SpeedVerdict.Clamped, "M = 200000 is outside 0.25 to 100000, using 100000")]
    [InlineData(0.1f, 0.25f, 4f, 0.25f, SpeedVerdict.Clamped, "M = 0.1 is outside 0.25 to 4, using 0.25")]
    [InlineData(0f, 0.25f, 4f, 1f, SpeedVerdict.Rejected, "M = 0 is not a usable amount, using the game's (1)")]
    [InlineData(-2f, 0f, 4f, 1f, SpeedVerdict.Rejected, "M = -2 is not a usable amount, using the game's (1)")]
    [InlineData(float.NaN, 0f, 4f, 1f, SpeedVerdict.Rejected, "M = NaN is not a usable amount, using the game's (1)")]
    public void MultiplierKeepsClampsOrRejects(float asked, float least, float most, float value, SpeedVerdict verdict, string said)
    {
        var m = Multiplier.From(asked, least, most);
        Assert.Equal((value, verdict, said), (m.Value, m.Verdict, m.Complaint("M")));
    }

    /// <summary>
    /// Custom and values outside the enum pin nothing, so the configured speed is used.
    /// </summary>
    [Theory]
    [InlineData(Preset.Custom, null)]
    [InlineData(Preset.Vanilla, 1f)]
    [InlineData(Preset.Relaxed, 2f)]
    [InlineData(Preset.Fast, 5f)]
    [InlineData(Preset.Instant, 100_000f)]
    [InlineData((Preset)99, null)]
    public void PresetPinsItsSpeed(Preset preset, float? pinned) =>
        Assert.Equal(pinned, SpeedPlan.PresetSpeed(preset));

    [Theory]
    [InlineData(Preset.Fast, Preset.Fast)]
    [InlineData((Preset)99, Preset.Custom)]
    [InlineData((Preset)(-1), Preset.Custom)]
    public void UnknownPresetFoldsToCustom(Preset preset, Preset known) =>
        Assert.Equal(known, SpeedPlan.Known(preset));

    /// <summary>
    /// The configured speed is 3 throughout. Under Custom it is multiplied by chapter over actual
    /// day length: 60/30 gives 2, so 6. A preset replaces the configured speed but keeps the
    /// factor: Fast 5 × 2 = 10, Vanilla 1 × 0.5 = 0.5. Instant stays at the 100,000 cap.
    /// </summary>
    [Theory]
    [InlineData(Preset.Custom, 60, 60, 3f)]
    [InlineData(Preset.Custom, 60, 30, 6f)]
    [InlineData(Preset.Fast, 60, 60, 5f)]
    [InlineData(Preset.Fast, 60, 30, 10f)]
    [InlineData(Preset.Vanilla, 30, 60, 0.5f)]
    [InlineData(Preset.Instant, 60, 30, 100_000f)]
    public void EffectiveIsPinnedOrOwnTimesTheDay(Preset preset, int chapter, int actual, float value) =>
        Assert.Equal(value, SpeedPlan.Effective(Speed.From(3), preset, DayFactor.From(chapter, actual)).Value);

    [Fact]
    public void EffectiveGivesOwnBackUnderCustomWithNoFactor()
    {
        var own = Speed.From(0.1f);
        // With nothing to change, the same instance comes back, so a clamped speed keeps its
        // verdict and complaint.
        Assert.Same(own, SpeedPlan.Effective(own, Preset.Custom, DayFactor.None));
    }

    /// <summary>
    /// The factor is chapter length over actual length. A zero chapter or a negative actual gives
    /// 1, and IsNone is true exactly when the value is 1.
    /// </summary>
    [Theory]
    [InlineData(60, 30, 2.0)]
    [InlineData(30, 60, 0.5)]
    [InlineData(60, 60, 1.0)]
    [InlineData(0, 30, 1.0)]
    [InlineData(60, -30, 1.0)]
    public void DayFactorIsChapterOverActual(int chapter, int actual, double value)
    {
        var day = DayFactor.From(chapter, actual);
        Assert.Equal((value, value == 1.0), (day.Value, day.IsNone));
    }

    /// <summary>
    /// The header must be the whole line apart from surrounding spaces. A longer name and a
    /// commented header do not count, and CRLF endings work.
    /// </summary>
    [Theory]
    [InlineData("a=1\n[Speed]\n", true)]
    [InlineData("  [Speed]  \r\nx=1", true)]
    [InlineData("[Speedy]\n# [Speed]\n", false)]
    [InlineData("", false)]
    public void HasSectionWantsAWholeHeaderLine(string text, bool has) =>
        Assert.Equal(has, ConfigText.HasSection(text, "Speed"));

    /// <summary>
    /// Only keys under a Speed header are read, and both CRLF and LF endings work. A later Speed
    /// section's value replaces an earlier one, while values in other sections or before any header
    /// are ignored. Commented lines, lines with no "=" or no key, empty values, words and comma
    /// decimals give null. Exponent notation is accepted, so 1e1 reads as 10.
    /// </summary>
    [Theory]
    [InlineData("[Speed]\nBrewing = 2\nCooking = 0.5", 2f, 0.5f)]
    [InlineData("[Speed]\r\nBrewing = 2\r\nCooking=3\r\n", 2f, 3f)]
    [InlineData("Brewing = 9\n[Other]\nCooking = 9\n[Speed]\nBrewing = 4", 4f, null)]
    [InlineData("[Speed]\nBrewing = 2\n[Other]\nCooking = 3", 2f, null)]
    [InlineData("[Speed]\n# Brewing = 2\nCooking = fast", null, null)]
    [InlineData("[Speed]\nBrewing = 1,5\nCooking =", null, null)]
    [InlineData("[Speed]\nBrewing = 1\n[Other]\n[Speed]\nBrewing = 7", 7f, null)]
    [InlineData("[Speed]\n= 2\nBrewing 2\nCooking = 1e1", null, 10f)]
    public void OldSpeedsComeFromTheSpeedSectionOnly(string text, float? brewing, float? cooking) =>
        Assert.Equal(new OldMachineSpeeds(brewing, cooking), ConfigText.ReadOldActionSpeed(text));
}
