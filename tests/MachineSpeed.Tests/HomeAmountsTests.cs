/*
 * Robots, fridges and defense devices, and machine speeds that follow Day Length, in the host.
 */
namespace MachineSpeed.Tests;

public sealed class HomeAmountsTests
{
    [Fact]
    public void RobotChargingReachesBuiltRobotsWhenTheirModulesChangeAndMovesWithLaterChanges()
    {
        // The first show still has the game's 15% because the setting reaches a built robot only
        // when its modules change. The added module brings 40%, and setting 3 moves that to 60%.
        // Reloading the save gives the robot its one module again, at 15 × 3 = 45%.
        var run = HostRun.Of("load; set Amounts RobotCharging 2; show; add robot module 1; set Amounts RobotCharging 3; show; load; show");
        Assert.Matches(@"robot 110: 1 modules, charge [\d.]+%, 15% an hour", run.Before("add robot"));
        Assert.Matches(@"robot 110: 2 modules, charge [\d.]+%, 40% an hour", run.Before("set Amounts RobotCharging 3"));
        Assert.Matches(@"robot 110: 2 modules, charge [\d.]+%, 60% an hour", run.After("set Amounts RobotCharging 3"));
        // Lines.Last picks the robot line printed by the final show, after the second load.
        Assert.Matches(@"1 modules, charge [\d.]+%, 45% an hour", run.Lines.Last(l => l.StartsWith("robot 110")));
    }

    /// <summary>
    /// From the talented fridge's 0.8% an hour, strength 2 gives 0.4, 0.5 gives 1.6 and 100 gives
    /// 0.008. Strength 0.1 would give 8, so it is held at the 2% that food loses outside.
    /// </summary>
    [Theory]
    [InlineData("2", 0.4)]
    [InlineData("0.5", 1.6)]
    [InlineData("100", 0.008)]
    [InlineData("0.1", 2.0)]
    public void FridgeStrengthSlowsOrHastensSpoilingButNeverPastOutside(string strength, double lossAnHour)
    {
        // Outside a fridge food loses 2% an hour; the game's fridge with the talent spoils at 0.4 of that.
        var run = HostRun.Of("load; wait 1; show", "[Amounts]\nFridgeStrength = " + strength);
        var fresh = double.Parse(System.Text.RegularExpressions.Regex.Match(run.Output, @"Milk ([\d.]+)% fresh").Groups[1].Value,
            System.Globalization.CultureInfo.InvariantCulture);
        // Freshness is read from printed text after one hour, so the check allows 3% either side
        // of the expected loss.
        Assert.InRange(100 - fresh, lossAnHour * 0.97, lossAnHour * 1.03);
    }

    [Fact]
    public void EquipmentWearIsScaledWithFractionsCarried()
    {
        // The turret loses 5 a hit at game pace. At 0.5 the first hit takes 2 and carries half a
        // point, so the second takes 3. Then 0 takes nothing, and -1 falls back to the game's 5.
        var run = HostRun.Of("load; set Amounts EquipmentWear 0.5; hit turret; hit turret; set Amounts EquipmentWear 0; hit turret; "
            + "set Amounts EquipmentWear -1; hit turret");
        Assert.Contains("turret durability 98 (lost 2)", run.Output);
        Assert.Contains("turret durability 95 (lost 3)", run.Output);
        Assert.Contains("turret durability 95 (lost 0)", run.Output);
        Assert.Contains("Amounts/EquipmentWear = -1 is not a usable amount, using the game's (1)", run.Output);
        Assert.Contains("turret durability 90 (lost 5)", run.Output);
    }

    [Fact]
    public void MachineSpeedsFollowDayLengthWhileOn()
    {
        // The Day Length argument makes days twice as long, and with FollowDayLength on the host
        // says machine speeds follow. Switching the setting off puts brewing back at the game's
        // pace.
        var run = HostRun.Of("load; start brew; wait 2.1; set Machines FollowDayLength false",
            "[Machines]\nFollowDayLength = true", "--daylength 30");
        Assert.Contains("days are 2x as long, machine speeds follow", run.After("load"));
        Assert.Contains("brew made 2 x Ale", run.After("wait 2.1"));
        Assert.Contains("machine speeds no longer follow the day length", run.Output);
        Assert.Contains("brewing left at the game's pace", run.After("set Machines FollowDayLength false"));
    }

    [Fact]
    public void WithoutDayLengthFollowingChangesNoSpeed()
    {
        // No Day Length argument is passed here, so switching the setting on only prints a notice,
        // and no brewing speed line appears.
        var run = HostRun.Of("load; set Machines FollowDayLength true");
        Assert.Contains("FollowDayLength is on, but Day Length is not installed, so machine speeds are not changed", run.Output);
        Assert.DoesNotContain("brewing x", run.Output);
    }
}
