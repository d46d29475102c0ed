/*
 * The shredder and the Ration Press in the host: their speed, their output and the shredder's
 * auto start.
 */
namespace MachineSpeed.Tests;

public sealed class ShredderAndPressTests
{
    [Fact]
    public void ShredderFiveTimesAsFastTakesAMinuteAnItem()
    {
        // The 60 s per item at speed 5 means the item takes five times as long at game pace.
        var run = HostRun.Of("load; add shredder cloth 1; start shredder; wait 0.02", "[Machines]\nShredder = 5");
        Assert.Contains("shredder started: 1 queued, 60 s for this item", run.Output);
        Assert.Contains("shredder made 1 x Fiber", run.After("wait 0.02"));
    }

    [Fact]
    public void ShredderOutputPaysMoreAndCarriesOnlyWhatASettleUsedUp()
    {
        var twice = HostRun.Of("load; add shredder cloth 1; start shredder; wait 0.1", "[Amounts]\nShredderOutput = 2");
        Assert.Contains("shredder made 2 x Fiber", twice.Output);

        // 1 and 2 by turns fill the output of 6; the settles stuck on a full output take no carry.
        var run = HostRun.Of("load; add shredder cloth 6; start shredder; wait 0.5; add shredder fiber -6; wait 0.2",
            "[Amounts]\nShredderOutput = 1.5");
        var made = run.Lines.Where(l => l.StartsWith("shredder made")).ToArray();
        // The third word of "shredder made N x Fiber" is the count. Six output lines mean every
        // cloth was turned into fiber once the full output was emptied.
        Assert.Equal(new[] { "1", "2", "1", "2", "1", "2" }, made.Select(l => l.Split(' ')[2]));
        Assert.Contains("shredder output is full", run.Before("add shredder fiber"));
    }

    [Fact]
    public void ARefilledIdleShredderStartsItselfOnlyWhenSwitchedOn()
    {
        var on = HostRun.Of("load; add shredder cloth 2; start shredder; add shredder cloth -1; add shredder cloth 1",
            "[Machines]\nShredderAutoStart = true");
        // With auto start on, adding cloth to the idle shredder starts it before any start command
        // is given.
        Assert.Contains("shredder started", on.Before("start shredder"));
        Assert.Contains("shredder stopped", on.Output);
        // Takes only the text between removing cloth and adding it back: taking cloth out must not
        // start the shredder.
        Assert.DoesNotContain("shredder started", on.After("add shredder cloth -1").Split("> add shredder cloth 1")[0]);
        Assert.Contains("shredder started", on.After("add shredder cloth 1"));

        var off = HostRun.Of("load; add shredder cloth 2");
        Assert.DoesNotContain("shredder started", off.Output);
    }

    [Fact]
    public void RationPressTwiceAsFastHalvesABatch()
    {
        // A batch takes 15 min at speed 2, so at game pace it takes 30 min.
        var run = HostRun.Of("load; start press; wait 0.26", "[Machines]\nRationPress = 2");
        Assert.Contains("press started: a batch in 15 min", run.Output);
        Assert.Contains("press made 4 blocks (2 berry, 2 meat) and 3 crumbs", run.Output);
    }

    [Fact]
    public void RationPressOutputKeepsTheFlavoursAddingUpAndCarriesTheCrumbs()
    {
        // Each batch of 4 blocks becomes 6, split evenly between flavours as 3 and 3. The 3 crumbs
        // become 4.5, so the first batch gives 4 and the carried half makes the second batch's 5.
        var run = HostRun.Of("load; start press; wait 0.6; start press; wait 0.6", "[Amounts]\nRationPressOutput = 1.5");
        Assert.Contains("press made 6 blocks (3 berry, 3 meat) and 4 crumbs", run.Output);
        Assert.Contains("press made 6 blocks (3 berry, 3 meat) and 5 crumbs", run.Output);
    }
}
