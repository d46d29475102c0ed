/*
 * Timing rules: the sped-up clock's carried hours, countdowns and head bars in real seconds,
 * scaling of durations, timer seconds, fuel rates and trip returns, the shredder's idle wait, the
 * speed a cook keeps, plant cycle resyncs and the game clock's texts.
 */
namespace MachineSpeed.Tests;

public sealed class TimingRulesTests
{
    private static Speed S(float value) => Speed.From(value);

    [Fact]
    public void ClockFirstCallOnlySetsTheBaseline()
    {
        // ExtraHours turns real seconds into the game hours the speed adds beyond normal pace. The
        // extra game seconds are the real seconds elapsed times (speed − 1). From 5,000 to 6,800
        // at speed 3 that is 1,800 × 2 = 3,600, which is 1 hour.
        var clock = new SpedUpClock();
        Assert.Equal(0, clock.ExtraHours(5_000, S(3)));
        Assert.Equal(1, clock.ExtraHours(6_800, S(3)));
    }

    [Fact]
    public void ClockCarriesPartHoursAcrossCalls()
    {
        var clock = new SpedUpClock();
        // Establishes the baseline at 0. The next 900 s at speed 3 make 1,800 extra seconds, held
        // as carry; 900 s more reach 3,600, which pays out one hour and empties the carry.
        clock.ExtraHours(0, S(3));
        Assert.Equal(0, clock.ExtraHours(900, S(3)));
        Assert.Equal(1_800, clock.CarrySeconds);
        Assert.Equal(1, clock.ExtraHours(1_800, S(3)));
        Assert.Equal(0, clock.CarrySeconds);
    }

    [Fact]
    public void ClockBelowGamePaceTakesHoursAway()
    {
        var clock = new SpedUpClock();
        // Below game pace the factor is negative: 6,000 s × (0.25 − 1) = −4,500, which gives −1
        // hour and carries −900.
        clock.ExtraHours(0, S(0.25f));
        Assert.Equal(-1, clock.ExtraHours(6_000, S(0.25f)));
        Assert.Equal(-900, clock.CarrySeconds);
    }

    [Fact]
    public void ClockGoingBackwardsDropsTheCarry()
    {
        var clock = new SpedUpClock();
        clock.ExtraHours(1_000, S(3));
        clock.ExtraHours(1_900, S(3));
        // A time earlier than the last one returns 0, clears the 1,800 s carry and resets the
        // baseline to 500. That is why 1,400 only builds 1,800 s of carry again and still gives 0.
        Assert.Equal(0, clock.ExtraHours(500, S(3)));
        Assert.Equal(0, clock.CarrySeconds);
        Assert.Equal(0, clock.ExtraHours(1_400, S(3)));
    }

    [Theory]
    [InlineData(4, 10, 5)]
    [InlineData(10, 10, 10)]
    [InlineData(4, -3, 0)]
    public void ElapsedAddsExtraHoursWithinTheTotal(int gameHours, int total, int shown)
    {
        // At speed 2, 5,400 s adds 5,400 extra seconds, which is one whole hour with 1,800 s
        // carried. The shown hours are the game's hours plus that hour, capped at the total, and a
        // negative total gives 0.
        var clock = new SpedUpClock();
        clock.Elapsed(0, 0, total, S(2));
        Assert.Equal(shown, clock.Elapsed(5_400, gameHours, total, S(2)));
    }

    [Fact]
    public void ElapsedPastTheTotalDropsTheCarry()
    {
        var clock = new SpedUpClock();
        clock.Elapsed(0, 0, 3, S(2));
        // Here 3 + 1 would pass the total of 3, so the result is capped and the 1,800 s left over
        // is dropped, not kept for later.
        Assert.Equal(3, clock.Elapsed(5_400, 3, 3, S(2)));
        Assert.Equal(0, clock.CarrySeconds);
    }

    /// <summary>
    /// In these cases the result stays inside hour number "hours". For 1 that means 3,600 to 7,199,
    /// so 20,000 becomes 7,199 and 100 becomes 3,600. With 2 hours, 7,500 lies inside its range and
    /// the carry is added to give 7,600.
    /// </summary>
    [Theory]
    [InlineData(2, 7_500, 2, 0, 7_500)]
    [InlineData(2, 7_500, 2, 100, 7_600)]
    [InlineData(1, 20_000, 2, 0, 7_199)]
    [InlineData(1, 100, 2, 0, 3_600)]
    public void DoneKeepsSecondsInsideTheHour(int hours, int now, int nowHour, double carry, double done) =>
        Assert.Equal(done, Countdown.Done(hours, now, nowHour, carry));

    /// <summary>
    /// A job of 2 game hours is 7,200 s, and at speed 4 that is 1,800 real seconds. Jobs of no
    /// length or negative length have no estimate.
    /// </summary>
    [Theory]
    [InlineData(2, 4f, 1_800.0)]
    [InlineData(0, 4f, null)]
    [InlineData(-1, 4f, null)]
    public void EstimateIsHoursAtSpeedOrNull(int hours, float speed, double? seconds) =>
        Assert.Equal(seconds, Countdown.Estimate(hours, S(speed)));

    /// <summary>
    /// The left game seconds are divided by the speed: (7,200 − 3,600) / 2 = 1,800. Passing the end
    /// gives 0 rather than a negative.
    /// </summary>
    [Theory]
    [InlineData(2, 3_600, 2f, 1_800)]
    [InlineData(2, 9_000, 2f, 0)]
    public void RemainingIsWhatIsLeftAtSpeed(int hours, double done, float speed, double left) =>
        Assert.Equal(left, Countdown.Remaining(hours, done, S(speed)));

    /// <summary>
    /// Each bucket is "hours" long; here that is 3,600 game seconds of a 3-bucket total. With 5,000
    /// done, the current bucket ends at 7,200, leaving 2,200, which is 1,100 at speed 2. At exactly
    /// 3,600 a fresh bucket has begun, giving 1,800, and negative progress counts as the first
    /// bucket. Completed work and zero sizes give 0.
    /// </summary>
    [Theory]
    [InlineData(1, 3, 5_000, 1_100)]
    [InlineData(1, 3, 3_600, 1_800)]
    [InlineData(1, 3, -50, 1_800)]
    [InlineData(1, 3, 10_800, 0)]
    [InlineData(0, 3, 100, 0)]
    [InlineData(1, 0, 0, 0)]
    public void BucketRemainingCountsTheCurrentBucket(int hours, int buckets, double done, double left) =>
        Assert.Equal(left, Countdown.BucketRemaining(hours, buckets, done, S(2)));

    /// <summary>
    /// The total is 7,200 / 4 = 1,800. Elapsed is done / 4, clamped to 0 and the total, so 9,000
    /// shows a full bar and −10 an empty one.
    /// </summary>
    [Theory]
    [InlineData(2, 9_000, 1_800f, 1_800f)]
    [InlineData(2, 3_600, 1_800f, 900f)]
    [InlineData(2, -10, 1_800f, 0f)]
    public void JobBarNeverOverfills(int hours, double done, float total, float elapsed) =>
        Assert.Equal(new HeadBar(total, elapsed), HeadBar.Job(hours, done, S(4)));

    /// <summary>
    /// The bar covers one 3,600 s bucket, which is 1,800 at speed 2. At 5,000 done it is (5,000 −
    /// 3,600) / 2 = 700 into the bucket; beyond the end it is full.
    /// </summary>
    [Theory]
    [InlineData(1, 3, 5_000, 1_800f, 700f)]
    [InlineData(1, 3, 20_000, 1_800f, 1_800f)]
    [InlineData(0, 3, 100, 0f, 0f)]
    public void BucketBarCoversTheCurrentBucket(int hours, int buckets, double done, float total, float elapsed) =>
        Assert.Equal(new HeadBar(total, elapsed), HeadBar.Bucket(hours, buckets, done, S(2)));

    [Theory]
    [InlineData(10f, 4f, 2.5f)]
    [InlineData(10f, 1f, 10f)]
    [InlineData(0f, 4f, 0f)]
    [InlineData(-8f, 4f, -8f)]
    [InlineData(float.PositiveInfinity, 4f, float.PositiveInfinity)]
    public void DurationDividesOnlyPositiveFiniteTimes(float game, float speed, float real) =>
        Assert.Equal(real, Scaling.Duration(game, S(speed)));

    /// <summary>
    /// 5 / 2 = 2.5 rounds up to 3, and 10 / 3 rounds to 3. A positive time is never cut to zero, so
    /// 1 / 100 stays 1. Zero and negative times pass through unchanged.
    /// </summary>
    [Theory]
    [InlineData(5, 2f, 3)]
    [InlineData(10, 3f, 3)]
    [InlineData(1, 100f, 1)]
    [InlineData(0, 2f, 0)]
    [InlineData(-7, 2f, -7)]
    [InlineData(7, 1f, 7)]
    public void SecondsRoundHalfUpAndNeverReachZero(int game, float speed, int real) =>
        Assert.Equal(real, Scaling.Seconds(game, S(speed)));

    /// <summary>
    /// Unlike Seconds, any fraction rounds up: 7 / 3 shows 3, and 6 / 3 stays exactly 2.
    /// </summary>
    [Theory]
    [InlineData(7, 3f, 3)]
    [InlineData(6, 3f, 2)]
    [InlineData(1, 100_000f, 1)]
    [InlineData(0, 3f, 0)]
    public void ShownRoundsUp(int game, float speed, int shown) =>
        Assert.Equal(shown, Scaling.Shown(game, S(speed)));

    /// <summary>
    /// Positive rates are multiplied by speed and fuel use: 2 × 4 × 0.5 = 4, and fuel use 0 gives
    /// 0. Zero, negative and NaN rates come back unchanged.
    /// </summary>
    [Theory]
    [InlineData(2f, 4f, 0.5f, 4f)]
    [InlineData(2f, 1f, 0.5f, 1f)]
    [InlineData(2f, 4f, 0f, 0f)]
    [InlineData(0f, 4f, 2f, 0f)]
    [InlineData(-1f, 4f, 2f, -1f)]
    [InlineData(float.NaN, 4f, 2f, float.NaN)]
    public void FuelRateTakesSpeedAndFuelUse(float rate, float speed, float fuel, float used) =>
        Assert.Equal(used, Scaling.CookingFuelRate(rate, S(speed), FuelUse.From(fuel)));

    /// <summary>
    /// Only the trip length after departure is scaled: 100 + 3,600 / 2 = 1,900. A return at or
    /// before departure is kept, and so is a one-second trip at speed 100.
    /// </summary>
    [Theory]
    [InlineData(100, 3_700, 2f, 1_900)]
    [InlineData(100, 3_700, 1f, 3_700)]
    [InlineData(100, 100, 2f, 100)]
    [InlineData(100, 40, 2f, 40)]
    [InlineData(0, 1, 100f, 1)]
    public void ReturnScalesTheTripFromDeparture(int depart, int back, float speed, int at) =>
        Assert.Equal(at, Scaling.ReturnTime(depart, back, S(speed)));

    /// <summary>
    /// Only a total equal to minutes × 60 (300 here) is halved at speed 2; totals even one second
    /// off are left as they are.
    /// </summary>
    [Theory]
    [InlineData(300, 5, 150)]
    [InlineData(301, 5, 301)]
    [InlineData(299, 5, 299)]
    public void IdleWaitScalesOnlyTheExpectedMinutes(int total, int minutes, int seconds) =>
        Assert.Equal(seconds, ShredderTimes.IdleSeconds(total, minutes, S(2)));

    [Fact]
    public void CookKeepsItsStartSpeedUntilForgotten()
    {
        Speed unseen = S(1), two = S(2), five = S(5);
        // Cooks not started while tracked get the speed given to the constructor. A restart
        // replaces the kept speed, and Forget clears every entry.
        var cooks = new CookSpeeds(unseen);
        cooks.Started(7, two);
        Assert.Same(two, cooks.For(7));
        Assert.Same(unseen, cooks.For(8));
        cooks.Started(7, five);
        Assert.Same(five, cooks.For(7));
        cooks.Forget();
        Assert.Same(unseen, cooks.For(7));
    }

    /// <summary>
    /// The cases mark 126 against 100 and 70 against 100 as stale, but not 125. Zero, negative or
    /// NaN kept lengths and an infinite target are never stale.
    /// </summary>
    [Theory]
    [InlineData(100f, 100f, false)]
    [InlineData(125f, 100f, false)]
    [InlineData(126f, 100f, true)]
    [InlineData(70f, 100f, true)]
    [InlineData(0f, 100f, false)]
    [InlineData(-500f, 100f, false)]
    [InlineData(float.NaN, 100f, false)]
    [InlineData(500f, float.PositiveInfinity, false)]
    public void StaleMeansDriftPastAQuarter(float kept, float target, bool stale) =>
        Assert.Equal(stale, PlantResync.IsStale(kept, target));

    /// <summary>
    /// The elapsed fraction of the kept length is carried over to the target length. 200 of 400
    /// elapsed is half, and half of 100 puts the start at 1,000 − 50 = 950. A zero kept length or a
    /// NaN target leaves the start alone. The last case spans 4,294,967,294 seconds, beyond int
    /// range, yet lands on 1,073,741,823, so the span is not wrapped.
    /// </summary>
    [Theory]
    [InlineData(1_000, 800, 400f, 100f, 950)]
    [InlineData(10, 5, 2f, 1f, 7)]
    [InlineData(1_000, 800, 0f, 100f, 800)]
    [InlineData(1_000, 800, 400f, float.NaN, 800)]
    [InlineData(int.MaxValue, int.MinValue, 4f, 1f, 1_073_741_823)]
    public void NewStartKeepsTheElapsedFraction(int now, int start, float kept, float target, int moved) =>
        Assert.Equal(moved, PlantResync.NewStart(now, start, kept, target));

    /// <summary>
    /// 8,220 s is 2 h 17 min. Minutes are floored, so 59 s shows 0:00. Whole days come first, with
    /// 天 in place of d for Chinese, and negative or NaN input shows 0:00.
    /// </summary>
    [Theory]
    [InlineData(8_220, false, "2:17")]
    [InlineData(59, false, "0:00")]
    [InlineData(90_000, false, "1d 1:00")]
    [InlineData(90_000, true, "1天 1:00")]
    [InlineData(-30, false, "0:00")]
    [InlineData(double.NaN, false, "0:00")]
    public void LeftIsHoursAndMinutesWithDaysFirst(double seconds, bool zh, string text) =>
        Assert.Equal(text, GameClock.Left(seconds, zh));

    /// <summary>
    /// The finish time is shown within its day, with +Nd only for days crossed from now's day.
    /// 86,000 + 1,000 = 87,000 crosses once and shows 00:10. 90,000 + 3,600 stays in day 1, so it
    /// shows 02:00 with no prefix. A negative now and a NaN remaining both behave as zero, giving
    /// 00:01 in the last two cases.
    /// </summary>
    [Theory]
    [InlineData(86_000, 1_000, false, "+1d 00:10")]
    [InlineData(3_600, 60.2, false, "01:01")]
    [InlineData(90_000, 3_600, false, "02:00")]
    [InlineData(0, 172_860, true, "+2天 00:01")]
    [InlineData(-500, 60, false, "00:01")]
    [InlineData(100, double.NaN, false, "00:01")]
    public void FinishRollsOnlyTheDaysItCrosses(long now, double remain, bool zh, string text) =>
        Assert.Equal(text, GameClock.Finish(now, remain, zh));
}
