/*
 * The plug-in's start in the host: its settings file and log, the import from Action Speed, live
 * settings through the Toolkit and the UI size.
 */
namespace MachineSpeed.Tests;

public sealed class StartTests
{
    [Fact]
    public void StartWritesTheSettingsAndTheLogAndKeepsWhatThePlayerWrote()
    {
        var first = HostRun.Of("load; show; wait 1");
        foreach (var section in new[] { "[Machines]", "[Amounts]", "[Overview]", "[Interface]" })
            Assert.Contains(section, first.Settings);
        Assert.Contains("## Speed of brewing alcohol.", first.Settings);
        Assert.Contains("===== Machine Speed 0.8.1 started", first.Log);
        Assert.Contains("brewing left at the game's pace", first.Log);
        Assert.Contains("brew 104: idle", first.Output);

        // Rewrites the plug-in's own settings file the way a player would edit it, to check that a
        // second start keeps the edit and applies brewing x3.
        File.WriteAllText(Path.Combine(first.Dir, "config", "com.dev.survivallog.machinespeed.cfg"),
            first.Settings.Replace("Brewing = 1", "Brewing = 3"));
        var second = HostRun.In(first.Dir, "load");
        Assert.Contains("Brewing = 3", second.Settings);
        Assert.Contains("[Info   :Machine Speed] brewing x3", second.Output);
    }

    [Fact]
    public void FirstStartTakesBrewingAndCookingFromActionSpeedOnce()
    {
        var dir = HostRun.NewDir();
        // Only the Speed section counts: the 9 under Other and the commented 7 are not taken,
        // leaving brewing 2 and cooking 1.5.
        File.WriteAllText(Path.Combine(dir, "config", "com.dev.survivallog.actionspeed.cfg"),
            "[Other]\nBrewing = 9\n\n[Speed]\n# Brewing = 7\nBrewing = 2\nCooking = 1.5\n");

        var first = HostRun.In(dir, "load");
        Assert.Contains("took brewing x2 and cooking x1.5 from Action Speed's config", first.Output);
        Assert.Contains("Brewing = 2", first.Settings);
        Assert.Contains("Cooking = 1.5", first.Settings);

        // The second start ignores the changed Action Speed file and keeps Brewing = 2 from the
        // first import.
        File.WriteAllText(Path.Combine(dir, "config", "com.dev.survivallog.actionspeed.cfg"), "[Speed]\nBrewing = 4\n");
        var second = HostRun.In(dir, "load");
        Assert.DoesNotContain("took brewing", second.Output);
        Assert.Contains("Brewing = 2", second.Settings);
    }

    [Fact]
    public void SettingsChangedInTheMenuApplyAtOnceAndOddValuesAreSaid()
    {
        // Each set command is applied at once. Fast pins brewing at 5, and going back to Custom
        // returns to the own brewing value of 1. The odd values are reported with the setting's
        // section/key label, and the choice of Custom is written to the settings file.
        var run = HostRun.Of("load; set Machines Preset Fast; set Machines Preset Custom; set Machines Shredder 0; "
            + "set Machines Brewing 200000; set Amounts ShredderOutput 0.5");
        Assert.Contains("brewing x5", run.After("set Machines Preset Fast"));
        Assert.Contains("brewing left at the game's pace", run.After("set Machines Preset Custom"));
        Assert.Contains("Machines/Shredder = 0 is not a speed above 0, using the game's pace (1)", run.Output);
        Assert.Contains("Machines/Brewing = 200000 is outside 0.25 to 100000, using 100000", run.Output);
        Assert.Contains("Amounts/ShredderOutput = 0.5 is outside 1 to 100, using 1", run.Output);
        Assert.Contains("Preset = Custom", run.Settings);
    }

    [Fact]
    public void UiScaleReachesTheToolkitOnlyOnceSet()
    {
        // Nothing about the UI size is reported before it is set, and a value of 0 hands the size
        // back to the Toolkit.
        var run = HostRun.Of("load; set Interface UiScale 150; set Interface UiScale 0");
        Assert.DoesNotContain("ui size", run.Before("set Interface UiScale 150"));
        Assert.Contains("ui size of MachineSpeed: 150%", run.Output);
        Assert.Contains("ui size of MachineSpeed: the Toolkit's", run.After("set Interface UiScale 0"));
    }
}
