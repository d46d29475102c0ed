/*
 * Plants, the stove, the drone and the compost bin in the host: their speed, the harvest and
 * compost output, the cooking fuel and the finish clock over plants.
 */
namespace MachineSpeed.Tests;

public sealed class GardenAndKitchenTests
{
    [Fact]
    public void PlantGrowthSpeedsNewPlantsAndMovesGrowingOnesKeepingTheirShare()
    {
        var sown = HostRun.Of("load; start plant", "[Machines]\nPlantGrowth = 2");
        Assert.Contains("plant sown, grows for 2 h", sown.Output);

        // A quarter grown of 4 h, then twice as fast: the rest takes 1.5 h, not 3.
        var growing = HostRun.Of("load; start plant; wait 1; set Machines PlantGrowth 2; wait 1.35; wait 0.3");
        // The log gives growth times in seconds: 14400 is the game's 4 h, and 7200 is the 2 h at
        // double speed.
        Assert.Contains("first plant put on the current growth time: 14400 -> 7200", growing.Log);
        // At 1.35 h after the change the plant is still short of the 1.5 h it needs. The next 0.3
        // h passes that mark, so the ripe message appears only after the last wait.
        Assert.DoesNotContain("plant is ripe", growing.Before("wait 0.3"));
        Assert.Contains("plant is ripe", growing.After("wait 0.3"));
    }

    [Fact]
    public void HarvestOutputDoublesTheCropsButNotTheSeeds()
    {
        // The 4.1 h wait outlasts the 4 h growth at game pace, so the plant can be harvested. With
        // HarvestOutput 2 the crop comes out at 6 while the seed stays at one.
        var run = HostRun.Of("load; start plant; wait 4.1; harvest plant", "[Amounts]\nHarvestOutput = 2");
        Assert.Contains("harvest gave 6 x Tomato", run.Output);
        Assert.Contains("harvest gave 1 x Tomato Seed", run.Output);
    }

    [Fact]
    public void FinishClockMakesThePlantTimerReadTheFinishTime()
    {
        // With FinishClock on, the bar over the plant shows the clock time the plant ripens.
        // Without it, the bar shows the 4:00 still to grow.
        var on = HostRun.Of("load; start plant", "[Overview]\nFinishClock = true");
        Assert.Contains("head bar over plant: at 12:00", on.Output);
        var off = HostRun.Of("load; start plant");
        Assert.Contains("head bar over plant: 4:00", off.Output);
    }

    [Fact]
    public void CookingTwiceAsFastHalvesADishThatKeepsItsSpeed()
    {
        var fast = HostRun.Of("load; add stove fuel 2; start stove; wait 0.55", "[Machines]\nCooking = 2");
        Assert.Contains("stove made Stew", fast.Output);

        var changed = HostRun.Of("load; add stove fuel 2; start stove; wait 0.2; set Machines Cooking 2; wait 0.6; wait 0.3");
        Assert.DoesNotContain("stove made", changed.Before("wait 0.3"));
        Assert.Contains("stove made Stew", changed.After("wait 0.3"));
    }

    [Theory]
    [InlineData("Cooking = 2", "fuel left 1.00", null)]
    [InlineData("CookingFuel = 0.5", "fuel left 1.50", null)]
    [InlineData("CookingFuel = 0", "fuel left 2.00", null)]
    [InlineData("CookingFuel = 25", "stove ran out of fuel", "Machines/CookingFuel = 25 is over 20, using 20")]
    [InlineData("CookingFuel = -1", "fuel left 1.00", "Machines/CookingFuel = -1 is not an amount of 0 or more, using the game's (1)")]
    public void ADishUsesTheChosenFuelWhateverItsSpeed(string setting, string seen, string said)
    {
        // Each case puts in 2 fuel and waits 1.1 h, long enough for one dish. The game's use of 1
        // leaves 1.00, 0.5 leaves 1.50 and 0 uses none. 25 is cut to 20, more than the 2 put in,
        // so the stove runs out.
        var run = HostRun.Of("load; add stove fuel 2; start stove; wait 1.1", "[Machines]\n" + setting);
        Assert.Contains(seen, run.Output);
        // Only the out-of-range and negative settings leave a warning in the log.
        if (said != null)
            Assert.Contains(said, run.Log);
    }

    [Fact]
    public void DroneTripsThreeTimesAsFastComeBackInAnHourButNotForADroneAlreadyOut()
    {
        // The second run puts an unchanged trip between 2.9 and 3.1 h, so three times as fast
        // gives the 60 min reported here. A 1.05 h wait is enough for the drone to return with the
        // scrap.
        var fast = HostRun.Of("load; start drone; wait 1.05", "[Machines]\nDroneTrips = 3");
        Assert.Contains("drone sent out, back in 60 min", fast.Output);
        Assert.Contains("drone back with 3 x Scrap Metal", fast.Output);

        // The setting changes after the drone has left, so it keeps its trip: it is not back after
        // 2.9 h but is back after 3.1 h.
        var outAlready = HostRun.Of("load; start drone; set Machines DroneTrips 3; wait 2.9; wait 0.2");
        Assert.DoesNotContain("drone back", outAlready.Before("wait 0.2"));
        Assert.Contains("drone back", outAlready.After("wait 0.2"));
    }

    [Fact]
    public void CompostFourTimesAsFastTurnsFoodIntoCompostInAQuarterOfTheTime()
    {
        // At four times the speed the batch is not done at 5.5 h but is by 6.5 h, a quarter of a
        // time between 22 and 26 h.
        var run = HostRun.Of("load; add compost apple 3; wait 5.5; wait 1", "[Machines]\nCompost = 4");
        Assert.DoesNotContain("compost made", run.Before("wait 1"));
        Assert.Contains("compost made 3 x Compost", run.After("wait 1"));
    }

    [Fact]
    public void CompostOutputAddsAsMuchAgainToTheBinWhileItFits()
    {
        // Each 24.2 h wait lets a batch finish at game pace. The first 3 apples give 6 with
        // CompostOutput 2. The second batch of 14 brings the bin to 20 rather than 6 + 28 = 34, so
        // the extra stops where it no longer fits.
        var run = HostRun.Of("load; add compost apple 3; wait 24.2; show; add compost apple 14; wait 24.2; show",
            "[Amounts]\nCompostOutput = 2");
        Assert.Contains("compost 108: 6 x Compost", run.Output);
        Assert.Contains("compost 108: 20 x Compost", run.After("add compost apple 14"));
    }
}
