/*
 * The brewing barrel and the dye vat in the host: their speed, panels, head bars, the brewing
 * output and the barrel's capacity.
 */
namespace MachineSpeed.Tests;

/// <summary>
/// Each case gives HostRun.Of a command script joined by semicolons and, where set, config text
/// under its section header, then checks the printed lines.
/// </summary>
public sealed class BrewAndDyeTests
{
    [Fact]
    public void BrewingTwiceAsFastFinishesInAboutHalfTheTime()
    {
        // The 4 h brew at Brewing = 2 takes about 2 h, so it is not made after 1.8 h but is made
        // by 2.2 h; at game pace the same 4 h falls between 3.8 h and 4.2 h.
        var fast = HostRun.Of("load; start brew; wait 1.8; wait 0.4", "[Machines]\nBrewing = 2");
        Assert.DoesNotContain("brew made", fast.Before("wait 0.4"));
        Assert.Contains("brew made 2 x Ale", fast.After("wait 0.4"));
        Assert.Contains("first brew moved along", fast.Log);

        var gamePace = HostRun.Of("load; start brew; wait 3.8; wait 0.4");
        Assert.DoesNotContain("brew made", gamePace.Before("wait 0.4"));
        Assert.Contains("brew made 2 x Ale", gamePace.After("wait 0.4"));
    }

    [Fact]
    public void ABrewStartedBeforeTheSpeedChangedSpeedsUpToo()
    {
        // At game pace, 1 h of a 4 h brew leaves 3 h; at double speed those 3 h take 1.5 h, which
        // fits inside the 2 h wait.
        var run = HostRun.Of("load; start brew; wait 1; set Machines Brewing 2; wait 2");
        Assert.Contains("brew made 2 x Ale", run.After("wait 2"));
    }

    [Fact]
    public void BrewPanelAndHeadBarShowTheSpedUpHours()
    {
        // The head bar counts in hours and minutes, so the 2 h brew reads 2:00 at the start and
        // 1:00 after an hour.
        var run = HostRun.Of("load; start brew; panel brew; wait 1", "[Machines]\nBrewing = 2");
        Assert.Contains("panel brew: state 1, total 2 h, remain 2 h, 2 bottles", run.Output);
        Assert.Contains("head bar over brew: 2:00", run.Before("panel brew"));
        Assert.Contains("head bar over brew: 1:00", run.After("wait 1"));
    }

    [Fact]
    public void BrewingOutputScalesTheBottlesAndCarriesTheFraction()
    {
        // Brewing 2 bottles with an output of 1.75 gives 3.5: the panel and the first brew show 3,
        // and the 0.5 carried over makes the second brew 3.5 + 0.5 = 4; 4.1 h covers each 4 h
        // brew.
        var run = HostRun.Of("load; panel brew; start brew; wait 4.1; start brew; wait 4.1", "[Amounts]\nBrewingOutput = 1.75");
        Assert.Contains("panel brew: state 0, total 4 h, remain 4 h, 3 bottles", run.Output);
        Assert.Contains("brew made 3 x Ale", run.Output);
        Assert.Contains("brew made 4 x Ale", run.Output);
    }

    [Fact]
    public void BarrelCapacityLetsABrewMakeMoreBottles()
    {
        // A capacity of 2 doubles the 2 bottles to 4, and the brew time stays 4 h.
        var run = HostRun.Of("load; start brew", "[Amounts]\nBarrelCapacity = 2");
        Assert.Contains("brew started: 4 x Ale in 4 h", run.Output);
    }

    [Fact]
    public void DyeThreeTimesAsFastFinishesASixHourOrderInAboutTwoHours()
    {
        // The 6 h order at three times the speed takes about 2 h: not made by 1.9 h, made by 2.2
        // h; after an hour at game pace, the 5 h left take about 1.7 h at 3x.
        var fast = HostRun.Of("load; start dye; wait 1.9; wait 0.3", "[Machines]\nDyeVat = 3");
        Assert.DoesNotContain("dye made", fast.Before("wait 0.3"));
        Assert.Contains("dye made 3 x Blue Dye", fast.After("wait 0.3"));

        var changed = HostRun.Of("load; start dye; wait 1; set Machines DyeVat 3; wait 2");
        Assert.Contains("dye made 3 x Blue Dye", changed.After("wait 2"));
    }

    [Fact]
    public void DyePanelAndHeadBarShowTheSpedUpBucket()
    {
        // Three 2 h buckets at 3x take 40 minutes each, so about 2400 s for this bucket and 7200 s
        // in all; the last two digits are left open for the game seconds of the frames after each
        // command.
        var run = HostRun.Of("load; start dye; panel dye", "[Machines]\nDyeVat = 3");
        Assert.Matches(@"panel dye: 1 h a bucket, 2 h in all, 23\d\d s left on this bucket, 71\d\d s left in all", run.Output);
        Assert.Contains("head bar over dye: 0:40", run.Output);
    }
}
