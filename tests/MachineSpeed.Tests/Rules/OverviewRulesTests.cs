/*
 * Overview rules: the page's JSON for each read, a row's rush field, grouping and
 * ordering of rows, the home scan's slices and plant summary, icon paths, string literals, the
 * page's commands and the shredder page's numbers.
 */
using System.Text.Json;

namespace MachineSpeed.Tests;

public sealed class OverviewRulesTests
{
    /// <summary>
    /// R builds a row holding two items, with the given state and remaining time.
    /// </summary>
    private static MachineRow R(MachineKind kind, MachineState state, double? remain = null, long id = 1, string name = "") =>
        new(kind, id, name, new Contents.Items(2), state, remain, true);

    /// <summary>
    /// The page text is parsed so fields can be read by name.
    /// </summary>
    private static JsonElement Page(MachineRead read, bool zh = false) =>
        JsonDocument.Parse(OverviewView.Write(read, new ViewSettings(zh, 0.25, false, 0))).RootElement;

    private static string[] Each(JsonElement page, string field) =>
        page.GetProperty("rows").EnumerateArray().Select(r => r.GetProperty(field).GetString()).ToArray();

    [Fact]
    public void HomeWritesCountsPointsAndOrderedRows()
    {
        // The rows go in as dye, brew, cook and come out as finished cook, running brew, idle dye.
        // Points of 0 print as "0", not blank.
        var page = Page(new MachineRead.Home(new[]
        {
            R(MachineKind.DyeVat, MachineState.Idle, id: 3),
            R(MachineKind.Brewing, MachineState.Running, 14_400, 2),
            R(MachineKind.Cooking, MachineState.Finished, id: 1),
        }, 0));
        Assert.Equal(new[] { "3 at home", "1 need you", "0", "" },
            new[] { "atHome", "needYou", "points", "note" }.Select(k => page.GetProperty(k).GetString()));
        Assert.Equal(new[] { "cook|1", "brew|2", "dye|3" }, Each(page, "key"));
        Assert.Equal(new[] { "finished", "running", "idle" }, Each(page, "state"));
        Assert.Equal(new[] { "needs", "working", "idle" }, Each(page, "group"));
    }

    [Theory]
    [InlineData("home", false, "No machines at home yet.")]
    [InlineData("away", false, "Machines are listed at home only.")]
    [InlineData("none", true, "请先载入游戏。")]
    public void NoRowsWriteBlankKeysAndANote(string read, bool zh, string note)
    {
        // With no rows the counts are blank strings and the note explains why; the no-game case is
        // checked in Chinese.
        var page = Page(read switch
        {
            "home" => new MachineRead.Home(Array.Empty<MachineRow>(), null),
            "away" => new MachineRead.Away(),
            _ => new MachineRead.NoGame(),
        }, zh);
        Assert.Equal(new[] { "", "", "", note },
            new[] { "atHome", "needYou", "points", "note" }.Select(k => page.GetProperty(k).GetString()));
        Assert.Equal(0, page.GetProperty("rows").GetArrayLength());
    }

    [Theory]
    [InlineData(null, 14_400.0, null)]
    [InlineData(1, 14_400.0, "1 True ")]
    [InlineData(0, 14_400.0, "1 False Need 1, have 0")]
    [InlineData(5, null, null)]
    public void RushIsNullPressableOrShortOfPoints(int? points, double? remain, string rush)
    {
        // The rush field reads as cost, ok and reason. It is null with unknown points or no
        // remaining time. One point makes it pressable, and zero gives the shortfall text.
        var row = Page(new MachineRead.Home(new[] { R(MachineKind.Brewing, MachineState.Running, remain) }, points))
            .GetProperty("rows")[0].GetProperty("rush");
        Assert.Equal(rush, row.ValueKind == JsonValueKind.Null ? null
            : $"{row.GetProperty("cost").GetString()} {row.GetProperty("ok").GetBoolean()} {row.GetProperty("why").GetString()}");
    }

    [Theory]
    [InlineData(MachineState.Running, MachineGroup.Working)]
    [InlineData(MachineState.Paused, MachineGroup.Working)]
    [InlineData(MachineState.Finished, MachineGroup.Needs)]
    [InlineData(MachineState.OutOfFuel, MachineGroup.Needs)]
    [InlineData(MachineState.Idle, MachineGroup.Idle)]
    public void StateSetsTheGroup(MachineState state, MachineGroup group) =>
        Assert.Equal(group, MachineList.Group(R(MachineKind.Shredder, state)));

    [Fact]
    public void CountTakesOneGroup()
    {
        var rows = new[] { MachineState.Finished, MachineState.OutOfFuel, MachineState.Running, MachineState.Idle }
            .Select(s => R(MachineKind.Drone, s)).ToArray();
        Assert.Equal((2, 1, 1, 0), (MachineList.Count(rows, MachineGroup.Needs), MachineList.Count(rows, MachineGroup.Working),
            MachineList.Count(rows, MachineGroup.Idle), MachineList.Count(Array.Empty<MachineRow>(), MachineGroup.Needs)));
    }

    [Fact]
    public void OrderedIsStateThenSoonestThenKindNameAndId()
    {
        // The rows go in reversed, so only the sort sets the order. Running rows follow the sooner
        // remaining time, with null last. The paused shredder with 500 s still leads the cooking
        // row with 1 s. Among finished rows the shredder leads the stoves. "B" precedes "a" as in
        // ordinal order, and equal names fall back to the id.
        var rows = new[]
        {
            R(MachineKind.Shredder, MachineState.Finished, id: 1),
            R(MachineKind.Cooking, MachineState.Finished, id: 2, name: "B"),
            R(MachineKind.Cooking, MachineState.Finished, id: 3, name: "a"),
            R(MachineKind.Cooking, MachineState.Finished, id: 4, name: "a"),
            R(MachineKind.Generator, MachineState.OutOfFuel, id: 5),
            R(MachineKind.Drone, MachineState.Running, 10, 6),
            R(MachineKind.Shredder, MachineState.Running, 50, 7),
            R(MachineKind.Shredder, MachineState.Running, null, 8),
            R(MachineKind.Shredder, MachineState.Paused, 500, 9),
            R(MachineKind.Cooking, MachineState.Paused, 1, 10),
            R(MachineKind.Shredder, MachineState.Idle, id: 11),
        };
        Assert.Equal(Enumerable.Range(1, 11).Select(i => (long)i), MachineList.Ordered(rows.Reverse()).Select(r => r.Id));
    }

    [Fact]
    public void AdvanceVisitsSlicesAndStopsWhenSpent()
    {
        // Each Advance visits up to its count of indexes and returns true once all are visited.
        // The spent check after index 2 ends that call early. After that a call with nothing left
        // returns true, and a negative start is already finished.
        var scan = new HomeScan();
        var seen = new List<int>();
        scan.Start(5);
        Assert.False(scan.Advance(2, seen.Add, () => false));
        Assert.False(scan.Advance(10, seen.Add, () => true));
        Assert.Equal(new[] { 0, 1, 2 }, seen);
        Assert.True(scan.Advance(10, seen.Add, () => false));
        Assert.True(scan.Advance(10, seen.Add, () => false));
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, seen);
        scan.Start(-3);
        Assert.True(scan.Advance(10, seen.Add, () => false));
        Assert.Equal(5, seen.Count);
    }

    [Fact]
    public void StartDropsTheLastScansRows()
    {
        // Start clears both machine rows and plant counts, so nothing is left from the scan
        // before.
        var scan = new HomeScan();
        scan.Start(1);
        scan.Add(R(MachineKind.Drone, MachineState.Idle));
        scan.AddReady();
        scan.Start(1);
        Assert.Empty(scan.Rows());
    }

    [Theory]
    [InlineData(new[] { 30, 10, -5 }, 0, MachineState.Running, 0.0)]
    [InlineData(new[] { 30, 10 }, 0, MachineState.Running, 10.0)]
    [InlineData(new[] { 30 }, 2, MachineState.Finished, null)]
    [InlineData(new int[0], 1, MachineState.Finished, null)]
    public void PlantsMakeOneSummaryRow(int[] growing, int ready, MachineState state, double? remain)
    {
        // All plants fold into one Plants row after the others, with id 0 and an empty name. With
        // only growing plants the row runs on the least time left, a negative time counting as 0.
        // Any ready plant makes it finished with no time.
        var scan = new HomeScan();
        scan.Start(0);
        scan.Add(R(MachineKind.Drone, MachineState.Idle));
        foreach (var left in growing) scan.AddGrowing(left);
        for (var i = 0; i < ready; i++) scan.AddReady();
        var rows = scan.Rows();
        Assert.Equal(2, rows.Count);
        Assert.Equal(new MachineRow(MachineKind.Plants, 0, "", new Contents.Plants(growing.Length, ready), state, remain, false,
            Icon: MachineIcons.KindIcon(MachineKind.Plants)), rows[1]);
    }

    /// <summary>
    /// Backslashes become slashes, and leading dots, slashes and spaces are dropped. The path must
    /// then start with Res/, end in .png in any case and hold no "..". Anything else falls back to
    /// the kind's icon.
    /// </summary>
    [Theory]
    [InlineData(@"..\Res\Furniture\a.png", "Res/Furniture/a.png")]
    [InlineData("../../Res/a.PNG", "Res/a.PNG")]
    [InlineData(" ./Res/b.png ", "Res/b.png")]
    [InlineData("Res/../x.png", null)]
    [InlineData("Res/a.jpg", null)]
    [InlineData("Other/a.png", null)]
    [InlineData("  ", null)]
    public void IconTakesASafeTablePathOrTheKinds(string table, string icon) =>
        Assert.Equal(icon ?? "Res/Furniture/UI_Item_Icon_laoshiranqizao.png", MachineIcons.Of(MachineKind.Cooking, table));

    [Theory]
    [InlineData(null, "\"\"")]
    [InlineData("a\"b\\c", "\"a\\\"b\\\\c\"")]
    [InlineData("\n\t\u001f", "\"\\u000a\\u0009\\u001f\"")]
    [InlineData("\u2028\u2029", "\"\\u2028\\u2029\"")]
    [InlineData("</script>", "\"\\u003c/script>\"")]
    [InlineData("é 火 '", "\"é 火 '\"")]
    public void LiteralEscapesWhatCouldBreakTheScript(string text, string literal) =>
        Assert.Equal(literal, JsText.Literal(text));

    /// <summary>
    /// Heads must be lower case and exact, and kinds use their short page names. Ids must be signed
    /// whole numbers with no spaces, and each head takes a fixed number of parts. The diag head
    /// keeps the rest, pipes included, as text.
    /// </summary>
    [Theory]
    [InlineData("toggle", "Toggle { }")]
    [InlineData("close", "Close { }")]
    [InlineData("ready", "Ready { }")]
    [InlineData("noscript", "NoScript { }")]
    [InlineData("timernoscript", "TimerNoScript { }")]
    [InlineData("rush|cook|-12", "Rush { Kind = Cooking, Id = -12 }")]
    [InlineData("collect|dye|5", "Collect { Kind = DyeVat, Id = 5 }")]
    [InlineData("diag|a|b", "Note { Text = a|b }")]
    [InlineData("", null)]
    [InlineData("Toggle", null)]
    [InlineData("toggle|", null)]
    [InlineData("rush|cook", null)]
    [InlineData("rush|cook|1|2", null)]
    [InlineData("rush|Cook|1", null)]
    [InlineData("collect|oven|1", null)]
    [InlineData("rush|cook| 1", null)]
    [InlineData("collect|cook|1.5", null)]
    [InlineData("rush|cook|", null)]
    public void ParseKnowsEachHeadAndItsParts(string body, string command) =>
        Assert.Equal(command, OverviewCommand.Parse(OverviewCommand.Prefix + body)?.ToString());

    /// <summary>
    /// The prefix must match exactly and in case, or the message is not a command.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("toggle")]
    [InlineData("SLMOD|machinespeed|toggle")]
    [InlineData("slmod|other|toggle")]
    public void ParseIgnoresOtherMessages(string message) =>
        Assert.Null(OverviewCommand.Parse(message));

    /// <summary>
    /// The game pace writes the shredder as null, and a missing brew or dye as null. Seconds round
    /// up: 0.2 to 1 and 59.01 to 60. -3 becomes 0, and NaN becomes null.
    /// </summary>
    [Fact]
    public void PageJsonRoundsSecondsUpAndNullsTheMissing()
    {
        Assert.Equal("{\"shredder\":null,\"brew\":{\"preview\":null,\"remain\":null},\"dye\":null}",
            PageState.Json(Speed.GamePace, new BrewTimes(null, null), null));
        Assert.Equal("{\"shredder\":1.5,\"brew\":null,\"dye\":{\"perBucket\":1,\"preview\":60,\"bucketRemain\":0,\"totalRemain\":null}}",
            PageState.Json(Speed.From(1.5f), null, new DyeTimes(0.2, 59.01, -3, double.NaN)));
    }
}
