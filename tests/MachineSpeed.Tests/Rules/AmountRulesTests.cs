/*
 * Amount rules: whole counts scaled with a carried fraction, rates, capacities and cold rates
 * scaled by a multiplier, parts rescaled to a new total, and when an emptied shredder restarts.
 */
namespace MachineSpeed.Tests;

public sealed class AmountRulesTests
{
    /// <summary>
    /// M builds a multiplier bounded to the range 0 to 20.
    /// </summary>
    private static Multiplier M(float value) => Multiplier.From(value, 0, 20);

    /// <summary>
    /// Each Take scales the count, hands out the whole part and keeps the fraction for that key. At
    /// 0.7 the sums run 0.7, 1.4, 1.1, 0.8, 1.5, 1.2, 0.9, 1.6, 1.3, 1.0, giving 7 items over 10
    /// takes. A 0.5 multiplier on 3 acts like 1.5 on 1.
    /// </summary>
    [Theory]
    [InlineData(1.5f, 1, new[] { 1, 2, 1, 2 })]
    [InlineData(0.5f, 3, new[] { 1, 2, 1, 2 })]
    [InlineData(0.7f, 1, new[] { 0, 1, 1, 0, 1, 1, 0, 1, 1, 1 })]
    [InlineData(1f, 3, new[] { 3, 3 })]
    public void TakeCarriesTheFraction(float multiplier, int count, int[] given)
    {
        var carry = new RemainderCarry<string>();
        Assert.Equal(given, given.Select(_ => carry.Take("a", count, M(multiplier))));
    }

    [Fact]
    public void PeekLeavesTheCarry()
    {
        // Peek returns what Take would give without storing the new fraction, so repeated peeks
        // agree and the next Take still gives 2.
        var carry = new RemainderCarry<string>();
        carry.Take("a", 1, M(1.5f));
        Assert.Equal(2, carry.Peek("a", 1, M(1.5f)));
        Assert.Equal(2, carry.Peek("a", 1, M(1.5f)));
        Assert.Equal(2, carry.Take("a", 1, M(1.5f)));
    }

    /// <summary>
    /// A zero or negative count is returned as it is and leaves the half carried from the first
    /// take.
    /// </summary>
    [Theory]
    [InlineData(0, 0)]
    [InlineData(-3, -3)]
    public void NoCountIsGivenBackAndKeepsTheCarry(int count, int given)
    {
        var carry = new RemainderCarry<string>();
        carry.Take("a", 1, M(1.5f));
        Assert.Equal(given, carry.Take("a", count, M(1.5f)));
        Assert.Equal(2, carry.Take("a", 1, M(1.5f)));
    }

    [Fact]
    public void EachKeyHasItsOwnCarry()
    {
        // Keys 1 and 2 carry apart, so key 2's first take gets 1 while key 1 gets the 2 its
        // carried half completes.
        var carry = new RemainderCarry<int>();
        carry.Take(1, 1, M(1.5f));
        Assert.Equal(1, carry.Take(2, 1, M(1.5f)));
        Assert.Equal(2, carry.Take(1, 1, M(1.5f)));
    }

    /// <summary>
    /// Only a positive finite rate is multiplied. Zero, negatives and NaN come back unchanged.
    /// </summary>
    [Theory]
    [InlineData(2f, 1.5f, 3f)]
    [InlineData(2f, 1f, 2f)]
    [InlineData(0f, 1.5f, 0f)]
    [InlineData(-1f, 1.5f, -1f)]
    [InlineData(float.NaN, 1.5f, float.NaN)]
    public void RateScalesOnlyPositiveFiniteRates(float rate, float multiplier, float scaled) =>
        Assert.Equal(scaled, Amounts.Rate(rate, M(multiplier)));

    /// <summary>
    /// Reapply divides out the applied multiplier and puts on the new one: 6 / 2 × 3 = 9. An
    /// applied value of 0 or NaN leaves the current value as it is.
    /// </summary>
    [Theory]
    [InlineData(6f, 2f, 3f, 9f)]
    [InlineData(6f, 2f, 1f, 3f)]
    [InlineData(0f, 2f, 3f, 0f)]
    [InlineData(6f, 0f, 3f, 6f)]
    [InlineData(6f, float.NaN, 3f, 6f)]
    public void ReapplySwapsTheAppliedMultiplier(float current, float applied, float multiplier, float moved) =>
        Assert.Equal(moved, Amounts.Reapply(current, applied, M(multiplier)));

    /// <summary>
    /// 3 × 0.5 = 1.5 rounds up to 2. 5 × 0.1 and 5 × 0 are raised to 1. A capacity of 0 stays 0,
    /// and 2.5 at multiplier 1 is not rounded.
    /// </summary>
    [Theory]
    [InlineData(3f, 0.5f, 2f)]
    [InlineData(5f, 0.1f, 1f)]
    [InlineData(5f, 0f, 1f)]
    [InlineData(0f, 2f, 0f)]
    [InlineData(2.5f, 1f, 2.5f)]
    public void CapacityRoundsHalfUpAndKeepsOne(float capacity, float multiplier, float scaled) =>
        Assert.Equal(scaled, Amounts.Capacity(capacity, M(multiplier)));

    /// <summary>
    /// Rates below one are divided by the strength: 0.5 / 2 = 0.25. 0.003 / 2 is raised to
    /// ColdestRate, and 0.5 / 0.25 = 2 is held at 1. Rates of 1 and 0 pass unchanged.
    /// </summary>
    [Theory]
    [InlineData(0.5f, 2f, 0.25f)]
    [InlineData(0.003f, 2f, Amounts.ColdestRate)]
    [InlineData(0.5f, 0.25f, 1f)]
    [InlineData(0.5f, 1f, 0.5f)]
    [InlineData(1f, 2f, 1f)]
    [InlineData(0f, 2f, 0f)]
    public void ColdRateDividesRatesBelowOne(float rate, float strength, float cold) =>
        Assert.Equal(cold, Amounts.ColdRate(rate, Multiplier.From(strength, 0.25f, 100)));

    /// <summary>
    /// With talent 0.5, a rate of 0.5 goes to 0.25, while talent 2 yields TalentFloor. Talent 0, a
    /// rate of 1 or more, and NaN leave the rate as it is.
    /// </summary>
    [Theory]
    [InlineData(0.5f, 0.5f, 0.25f)]
    [InlineData(0.5f, 2f, Amounts.TalentFloor)]
    [InlineData(0.5f, 0f, 0.5f)]
    [InlineData(1.2f, 0.5f, 1.2f)]
    [InlineData(float.NaN, 0.5f, float.NaN)]
    public void TalentLowersRatesBelowOneToAFloor(float rate, float talent, float lowered) =>
        Assert.Equal(lowered, Amounts.TalentColdRate(rate, talent));

    /// <summary>
    /// The talent goes first and the strength of 2 second: 0.5 × 0.5 / 2 = 0.125. An infinite or
    /// NaN talent is skipped, giving 0.5 / 2 = 0.25.
    /// </summary>
    [Theory]
    [InlineData(0.5f, 0.5f, 0.125f)]
    [InlineData(0.5f, float.PositiveInfinity, 0.25f)]
    [InlineData(0.5f, float.NaN, 0.25f)]
    public void FridgeTakesTalentThenStrength(float rate, float talent, float cold) =>
        Assert.Equal(cold, Amounts.FridgeRate(rate, talent, Multiplier.From(2, 0.25f, 100)));

    /// <summary>
    /// Parts move from the old total to the new one. Three 1s from 3 to 4 give 1, 2, 1, and from 3
    /// to 2 give 1, 0, 1. A negative part becomes 0. An old total of 0 or a negative new total
    /// leaves the parts unchanged.
    /// </summary>
    [Theory]
    [InlineData(new[] { 1, 1, 1 }, 3, 4, new[] { 1, 2, 1 })]
    [InlineData(new[] { 1, 1, 1 }, 3, 2, new[] { 1, 0, 1 })]
    [InlineData(new[] { 2, -1, 2 }, 4, 8, new[] { 4, 0, 4 })]
    [InlineData(new[] { 5, 5 }, 10, 0, new[] { 0, 0 })]
    [InlineData(new[] { 1, 2 }, 0, 5, new[] { 1, 2 })]
    [InlineData(new[] { 1, 2 }, 3, -1, new[] { 1, 2 })]
    public void RescaleFollowsTheRunningTotal(int[] parts, int oldTotal, int newTotal, int[] scaled) =>
        Assert.Equal(scaled, Shares.Rescale(parts, oldTotal, newTotal));

    /// <summary>
    /// Seven parts of 3 scaled from 21 to 10 are each about 1.43, so plain rounding would sum to 7.
    /// The rescale still sums to exactly 10.
    /// </summary>
    [Fact]
    public void RescaledPartsAddUpToTheNewTotal() =>
        Assert.Equal(10, Shares.Rescale(new[] { 3, 3, 3, 3, 3, 3, 3 }, 21, 10).Sum());

    /// <summary>
    /// A refill starts only when the shredder is on and idle, a previous count is known and the
    /// count has risen above it.
    /// </summary>
    [Theory]
    [InlineData(true, true, 3, 4, true)]
    [InlineData(true, true, 3, 3, false)]
    [InlineData(true, true, 3, 2, false)]
    [InlineData(true, true, null, 4, false)]
    [InlineData(false, true, 3, 4, false)]
    [InlineData(true, false, 3, 4, false)]
    public void RefillStartsOnARiseWhileOnAndIdle(bool isOn, bool isIdle, int? before, int now, bool starts) =>
        Assert.Equal(starts, ShredderRefill.ShouldStart(isOn, isIdle, before, now));
}
