/*
 * The plug-in's start in the host: its settings file, its log, the import from Action Speed, live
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

        File.WriteAllText(Path.Combine(first.Dir, "config", "com.dev.survivallog.machinespeed.cfg"),
            first.Settings.Replace("Brewing = 1", "Brewing = 3"));
        var second = HostRun.In(first.Dir, "load");
        Assert.Contains("Brewing = 3", second.Settings);
        Assert.Contains("[Info   :Machine Speed] brewing x3", second.Output);
    }
}
