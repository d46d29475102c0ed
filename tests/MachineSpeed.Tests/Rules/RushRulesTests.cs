/*
 * Rush, collect and finish-note rules: the rush rate and price, the plan a row and a wallet give,
 * which rows hand over a dish, and which state changes DoneWatch reports.
 */
namespace MachineSpeed.Tests;

public sealed class RushRulesTests
{
    /// <summary>
    /// Builds a test row with an empty name and one item; only kind, id, state, remaining seconds
    /// and the rush flag vary between cases, so defaults give a rushable, one-minute-left machine
    /// with id 1.
    /// </summary>
    private static MachineRow R(MachineKind kind, MachineState state, double? remain = 60, long id = 1, bool canRush = true) =>
        new(kind, id, "", new Contents.Items(1), state, remain, canRush);

    /// <summary>
    /// Asked rates above and below the allowed band are clamped to its ends. Zero, negative, NaN
    /// and infinite rates fall back to the default instead, so a zero is not treated as a very low
    /// rate.
    /// </summary>
    [Theory]
    [InlineData(2.0, 2.0)]
    [InlineData(0.001, RushCost.FewestPointsPerHour)]
    [InlineData(5_000.0, RushCost.MostPointsPerHour)]
    [InlineData(0.0, RushCost.DefaultPointsPerHour)]
    [InlineData(-1.0, RushCost.DefaultPointsPerHour)]
    [InlineData(double.NaN, RushCost.DefaultPointsPerHour)]
    [InlineData(double.PositiveInfinity, RushCost.DefaultPointsPerHour)]
    public void RateDefaultsOrClamps(double asked, double rate) =>
        Assert.Equal(rate, RushCost.Rate(asked));

    /// <summary>
    /// Remaining seconds are priced as hours times the rate, rounded up. 14,400 s is 4 h, and at
    /// 0.25 that is 1 point; one second more gives 2. 180,000 s is 50 h, and at 1.1 that is 55,
    /// which a bare ceiling on the floating product could push to 56. A NaN rate uses the default
    /// rate, giving 3 for 10 hours. Zero, negative or infinite waits cost the minimum of 1.
    /// </summary>
    [Theory]
    [InlineData(14_400.0, 0.25, 1)]
    [InlineData(14_401.0, 0.25, 2)]
    [InlineData(36_000.0, 1.0, 10)]
    [InlineData(36_000.0, double.NaN, 3)]
    [InlineData(180_000.0, 1.1, 55)]
    [InlineData(0.0, 1.0, 1)]
    [InlineData(-500.0, 1.0, 1)]
    [InlineData(double.PositiveInfinity, 1.0, 1)]
    public void PriceRoundsUpPastTheSlackAndIsAtLeastOne(double remain, double rate, int points) =>
        Assert.Equal(points, RushCost.Of(remain, rate));

    /// <summary>
    /// Every case uses rate 0.25, so 28,800 s (8 h) costs 2 points: a wallet of 2 affords it and a
    /// wallet of 1 gets TooFew. Paused and finished machines, rows marked not rushable, and zero or
    /// unknown remaining time all give NotRushable, whatever the wallet holds.
    /// </summary>
    [Theory]
    [InlineData(MachineState.Running, 14_400.0, true, 1, "Affordable { Cost = 1 }")]
    [InlineData(MachineState.Running, 28_800.0, true, 2, "Affordable { Cost = 2 }")]
    [InlineData(MachineState.Running, 28_800.0, true, 1, "TooFew { Cost = 2, Points = 1 }")]
    [InlineData(MachineState.Paused, 14_400.0, true, 9, "NotRushable { }")]
    [InlineData(MachineState.Finished, 14_400.0, true, 9, "NotRushable { }")]
    [InlineData(MachineState.Running, 14_400.0, false, 9, "NotRushable { }")]
    [InlineData(MachineState.Running, 0.0, true, 9, "NotRushable { }")]
    [InlineData(MachineState.Running, null, true, 9, "NotRushable { }")]
    public void PlanPricesOnlyARushableRunningWait(MachineState state, double? remain, bool canRush, int points, string plan) =>
        Assert.Equal(plan, RushCost.Plan(R(MachineKind.Brewing, state, remain, canRush: canRush), points, 0.25).ToString());

    /// <summary>
    /// Collecting depends on both kind and state: a finished brew is not collected, and neither is
    /// an idle cook.
    /// </summary>
    [Theory]
    [InlineData(MachineKind.Cooking, MachineState.Finished, true)]
    [InlineData(MachineKind.Cooking, MachineState.Idle, false)]
    [InlineData(MachineKind.Brewing, MachineState.Finished, false)]
    public void OnlyAFinishedCookIsCollected(MachineKind kind, MachineState state, bool can) =>
        Assert.Equal(can, Collecting.Can(R(kind, state)));

    /// <summary>
    /// Each case sees a single row twice: the first sighting sets the baseline and the second is
    /// compared with it. Only a change into Finished from a running or idle machine, or into
    /// OutOfFuel from Running, gives a note. A machine already finished or paused, an unchanged
    /// state, and compost or plant rows give none.
    /// </summary>
    [Theory]
    [InlineData(MachineKind.Brewing, MachineState.Running, MachineState.Finished, DoneWhat.Finished)]
    [InlineData(MachineKind.Brewing, MachineState.Idle, MachineState.Finished, DoneWhat.Finished)]
    [InlineData(MachineKind.Generator, MachineState.Running, MachineState.OutOfFuel, DoneWhat.OutOfFuel)]
    [InlineData(MachineKind.Generator, MachineState.Finished, MachineState.OutOfFuel, null)]
    [InlineData(MachineKind.Generator, MachineState.Paused, MachineState.OutOfFuel, null)]
    [InlineData(MachineKind.Brewing, MachineState.Finished, MachineState.Finished, null)]
    [InlineData(MachineKind.Brewing, MachineState.Finished, MachineState.Idle, null)]
    [InlineData(MachineKind.Compost, MachineState.Running, MachineState.Finished, null)]
    [InlineData(MachineKind.Plants, MachineState.Running, MachineState.Finished, null)]
    public void WatchTellsOnlyFinishesAndFuelOutMidRun(MachineKind kind, MachineState was, MachineState now, DoneWhat? what)
    {
        var watch = new DoneWatch();
        // The first sighting of any key reports nothing, which is why each case can assert
        // emptiness here whatever the earlier state.
        Assert.Empty(watch.See(new[] { R(kind, was) }));
        var row = R(kind, now);
        var notes = watch.See(new[] { row });
        // Expects either exactly one note carrying the later row and the expected kind of change,
        // or an empty result.
        Assert.Equal(what is { } w ? new[] { new DoneNote(row, w) } : Array.Empty<DoneNote>(), notes);
    }

    [Fact]
    public void WatchKeysOnKindAndId()
    {
        var watch = new DoneWatch();
        watch.See(new[] { R(MachineKind.Brewing, MachineState.Running, id: 1) });
        // A different id with the same kind, and the same id with a different kind, both count as
        // new machines, so neither finish is reported.
        Assert.Empty(watch.See(new[] { R(MachineKind.Brewing, MachineState.Finished, id: 2), R(MachineKind.DyeVat, MachineState.Finished, id: 1) }));
    }

    [Fact]
    public void WatchForgetsMachinesThatAreGone()
    {
        var watch = new DoneWatch();
        watch.See(new[] { R(MachineKind.Brewing, MachineState.Running) });
        // An empty sighting drops the remembered brew, so the finish that follows is a first
        // sighting and stays silent.
        watch.See(Array.Empty<MachineRow>());
        Assert.Empty(watch.See(new[] { R(MachineKind.Brewing, MachineState.Finished) }));
    }

    [Fact]
    public void ForgetMakesTheNextSightFirst()
    {
        var watch = new DoneWatch();
        watch.See(new[] { R(MachineKind.Brewing, MachineState.Running) });
        watch.Forget();
        Assert.Empty(watch.See(new[] { R(MachineKind.Brewing, MachineState.Finished) }));
    }

    /// <summary>
    /// When one sighting holds the same key twice, only the first row is compared, and the state
    /// stored for that key is the first row's.
    /// </summary>
    [Fact]
    public void WatchComparesOnlyTheFirstOfARepeatedKey()
    {
        var watch = new DoneWatch();
        watch.See(new[] { R(MachineKind.Brewing, MachineState.Running) });
        // The finished row is compared with the remembered Running and gives one note; the later
        // running duplicate is ignored.
        Assert.Single(watch.See(new[] { R(MachineKind.Brewing, MachineState.Finished), R(MachineKind.Brewing, MachineState.Running) }));
        // Stays empty because Finished was stored for the key, not the duplicate's Running.
        Assert.Empty(watch.See(new[] { R(MachineKind.Brewing, MachineState.Finished) }));
    }
}
