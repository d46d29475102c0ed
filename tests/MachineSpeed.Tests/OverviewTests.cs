/*
 * The Machines window in the host: its script's install, opening, refreshing and closing, the
 * HUD badge, the input gate, the finish clock and the language; then Rush, Collect, the finish
 * toasts and the timer page.
 */
namespace MachineSpeed.Tests;

public sealed class OverviewTests
{
    /// <summary>
    /// Each call the host sends to the page is guarded by the global's existence, so it does
    /// nothing while the script is missing. Tests search the output for calls with this prefix.
    /// </summary>
    private const string Window = "window.__slmachineoverview?window.__slmachineoverview.";

    /// <summary>
    /// Splitting on the part leaves one more piece than there are matches: "a-b-a" split on "a"
    /// gives 3 pieces and a count of 2.
    /// </summary>
    private static int Count(string text, string part) => text.Split(part).Length - 1;

    [Fact]
    public void APageWithoutTheScriptGetsItAndAReadyPageGetsTheStateAgain()
    {
        // Loading sends a probe that posts noscript when the page has no script. The host answers
        // noscript with the script itself, and ready with the window's state and the badge again.
        var run = HostRun.Of("load; web slmod|machinespeed|noscript; web slmod|machinespeed|ready; wait 0.01");
        Assert.Contains("web view runs: window.__slmachineoverview||window.vuplex&&window.vuplex.postMessage('slmod|machinespeed|noscript')", run.Before("web"));
        Assert.Contains("web view runs: /*\n * Machine Speed: the Machines window", run.After("web slmod|machinespeed|noscript"));
        Assert.Contains("Machines window script sent to the web UI", run.Log);
        var ready = run.After("web slmod|machinespeed|ready");
        Assert.Contains("Machines window script ready", ready);
        Assert.Contains(Window + "live(true,\"Machines\",", ready);
        Assert.Contains(Window + "badge(0,1)", ready);
    }

    [Fact]
    public void TheWindowOpensOnTheHomeRefreshesWhenItChangesAndCloses()
    {
        // The generator is started without fuel and the press finishes within 0.6 h, which makes
        // the two machines that need the player, while the brew runs on.
        var run = HostRun.Of("load; start brew; start generator; start press; wait 0.6; "
            + "web slmod|machinespeed|toggle; wait 0.1; key escape; web slmod|machinespeed|toggle; web slmod|machinespeed|close");
        var open = run.After("web slmod|machinespeed|toggle");
        Assert.Contains(Window + "open({\"title\":\"Machines\"", open);
        Assert.Contains("\"atHome\":\"8 at home\",\"needYou\":\"2 need you\",\"points\":\"10\"", open);
        Assert.Contains("\"key\":\"press|102\",\"kind\":\"press\",\"id\":\"102\",\"name\":\"Ration Press\",\"product\":\"\",\"state\":\"finished\"", open);
        Assert.Contains("\"key\":\"generator|107\",\"kind\":\"generator\",\"id\":\"107\",\"name\":\"Fuel generator\",\"product\":\"\",\"state\":\"outoffuel\"", open);
        // Four hours less 0.6 h leaves 3:24 on the brew, and the pattern accepts any 3:2x.
        Assert.Matches("\"key\":\"brew\\|104\".*\"state\":\"running\".*\"group\":\"working\".*\"time\":\\{\"main\":\\{\"value\":\"3:2\\d\",\"word\":\"left\"\\}", open);
        Assert.Contains("\"key\":\"dye|103\",\"kind\":\"dye\",\"id\":\"103\",\"name\":\"Dye vat\",\"product\":\"\",\"state\":\"idle\",\"stateText\":\"Idle\",\"group\":\"idle\"", open);
        // A minute of the brew's time left changes each real second, so each refresh sends it.
        Assert.InRange(Count(run.After("wait 0.1").Split("> key")[0], Window + "setData("), 5, 7);
        // Escape closes the window before the second toggle opens it again, and the close command
        // shuts it after that.
        Assert.Contains(Window + "close()", run.After("key escape").Split("> web")[0]);
        Assert.Contains(Window + "close()", run.After("web slmod|machinespeed|close"));

        // Nothing runs in this run, so no value changes and the open window gets no refresh.
        var still = HostRun.Of("load; web slmod|machinespeed|toggle; wait 0.1");
        Assert.DoesNotContain("setData(", still.Output);
    }

    [Fact]
    public void WithoutASaveTheWindowStaysShutAndAwayItSaysSo()
    {
        // Before a save is loaded, a toggle only gives a warning toast. Away from home, the window
        // opens with a note and no rows.
        var run = HostRun.Of("web slmod|machinespeed|toggle; load; away; web slmod|machinespeed|toggle");
        Assert.Contains("toast [Warning] Machine Speed | Load a game first.", run.Before("load"));
        Assert.DoesNotContain("open(", run.Before("load"));
        Assert.Contains("\"note\":\"Machines are listed at home only.\",\"rows\":[]", run.After("away"));
    }

    [Fact]
    public void TheBadgeFollowsTheCountsAndIsSentOnlyWhenTheyChange()
    {
        // Badge counts are working first, then needing the player. They go from 0,1 to 1,1, 2,1
        // and 1,2 as the brew starts, the press starts and the press finishes. Each pair is sent
        // once, so a refresh with the same counts sends nothing.
        var run = HostRun.Of("load; wait 0.1; start brew; wait 0.1; start press; wait 0.6");
        // The dry generator needs the player from the start.
        foreach (var counts in new[] { "0,1", "1,1", "2,1", "1,2" })
            Assert.Equal(1, Count(run.Output, Window + "badge(" + counts + ")"));
    }

    [Fact]
    public void WhileTheWindowIsOpenKeysAndClicksStayWithIt()
    {
        // Before the window opens, the hotkey and the click reach the game. While it is open, the
        // hotkey is held back and the click goes to the web UI. After Escape, the test expects one
        // of the two presses of i to reach the game.
        var run = HostRun.Of("load; key i; key mouse0; web slmod|machinespeed|toggle; key i; key mouse0; key escape; key i; key i; key mouse0");
        Assert.Contains("hotkey i reaches the game", run.Before("web"));
        Assert.Contains("click reaches the game world", run.Before("web"));
        var open = run.After("web").Split("> key escape")[0];
        Assert.DoesNotContain("hotkey", open);
        Assert.Contains("click lands on the web UI", open);
        var closed = run.After("key escape");
        Assert.Equal(1, Count(closed, "hotkey i reaches the game"));
        Assert.Contains("click reaches the game world", closed);
    }

    [Fact]
    public void FinishClockPutsTheFinishTimeFirst()
    {
        // With the finish clock on, the main value is the finish time, and the remaining 3:59
        // moves to the second place.
        var run = HostRun.Of("load; start brew; web slmod|machinespeed|toggle", "[Overview]\nFinishClock = true");
        Assert.Contains("\"time\":{\"main\":{\"value\":\"12:00\",\"word\":\"done\"},\"other\":{\"value\":\"3:59\",\"word\":\"left\"}}", run.Output);
    }

    [Fact]
    public void InChineseTheWindowHasItsChineseWords()
    {
        var run = HostRun.Of("lang zh; load; start brew; web slmod|machinespeed|toggle");
        Assert.Contains("open({\"title\":\"机器总览\",\"pointsLabel\":\"生存点\"", run.Output);
        Assert.Contains("\"name\":\"酿酒桶\",\"product\":\"麦酒\",\"state\":\"running\",\"stateText\":\"运行中\"", run.Output);
    }

    [Fact]
    public void RushSpendsItsPriceAndFinishesEachKindNow()
    {
        // Points start at 10. Shredder, press and dye together cost 4, leaving 6 after the dye's
        // 2. Brew, stove and drone cost 3 more, leaving 3 after the drone's 1. The last command
        // rushes the brew again after it is done.
        var run = HostRun.Of("load; add stove fuel 2; start stove; start brew; add shredder cloth 1; start shredder; start press; "
            + "start dye; start drone; web slmod|machinespeed|toggle; web slmod|machinespeed|rush|shredder|101; "
            + "web slmod|machinespeed|rush|press|102; web slmod|machinespeed|rush|dye|103; web slmod|machinespeed|rush|brew|104; "
            + "web slmod|machinespeed|rush|cook|105; web slmod|machinespeed|rush|drone|106; web slmod|machinespeed|rush|brew|104");
        foreach (var (kind, made) in new[] { ("shredder|101", "shredder made"), ("press|102", "press made"), ("dye|103", "dye made"),
            ("brew|104", "brew made"), ("cook|105", "stove made"), ("drone|106", "drone back") })
        {
            var rushed = run.After("web slmod|machinespeed|rush|" + kind);
            // Splitting at the next echoed command keeps only this rush's own output for the
            // status check.
            Assert.Matches(@"status\(""Finished [A-Za-z ]+ for \d survival points""\)", rushed.Split("\n> ")[0]);
            Assert.Contains(made, rushed);
        }
        Assert.Contains("survival points: 6 (spent 2)", run.After("web slmod|machinespeed|rush|dye|103"));
        Assert.Contains("survival points: 3 (spent 1)", run.After("web slmod|machinespeed|rush|drone|106"));
        // Piece 1 is the output of the repeated brew rush, which has nothing left to finish.
        Assert.Contains("status(\"This machine cannot be rushed now\")", run.After("web slmod|machinespeed|rush|drone|106").Split("\n> ")[1]);

        // At 1000 points an hour the player lacks the points for the brew, so no points are spent.
        var poor = HostRun.Of("load; start brew; web slmod|machinespeed|toggle; web slmod|machinespeed|rush|brew|104",
            "[Overview]\nRushPointsPerHour = 1000");
        Assert.Contains("status(\"Not enough survival points\")", poor.Output);
        Assert.DoesNotContain("survival points:", poor.Output);
    }

    [Fact]
    public void CollectSendsTheSurvivorForAFinishedDish()
    {
        // The dish is done after 1.1 h. The first collect sends the survivor, and the repeat
        // reports nothing to collect. The text after the first collect holds both answers.
        var run = HostRun.Of("load; add stove fuel 2; start stove; wait 1.1; web slmod|machinespeed|toggle; "
            + "web slmod|machinespeed|collect|cook|105; web slmod|machinespeed|collect|cook|105");
        Assert.Contains("\"collect\":\"Collect\"", run.After("web slmod|machinespeed|toggle"));
        var first = run.After("web slmod|machinespeed|collect");
        Assert.Contains("takes Stew from the stove", first);
        Assert.Contains("status(\"Going to collect from Stove\")", first);
        Assert.Contains("status(\"Nothing to collect here now\")", first[10..]);
    }

    [Fact]
    public void FinishedMachinesToastOnceAndAClickOpensTheWindow()
    {
        // After 24.2 h the brew, the drone and the dry generator each toast once, while the
        // compost and the plant add none. A click on a toast then opens the window.
        var run = HostRun.Of("load; start brew; start drone; add generator fuel 1; start generator; add compost apple 1; start plant; "
            + "wait 24.2; toast");
        Assert.Contains("toast [Success] Machine Speed | Brew ready | Brewing barrel: Ale", run.Output);
        Assert.Contains("toast [Success] Machine Speed | Drone back | Drone", run.Output);
        Assert.Contains("toast [Warning] Machine Speed | Generator out of fuel | Fuel generator", run.Output);
        Assert.Equal(3, Count(run.Output, "toast ["));
        Assert.Contains("Machines window opened", run.After("toast"));

        // A brew that finishes while the player is away gives no toast on return. With Toasts off,
        // the drone's return is silent too.
        var quiet = HostRun.Of("load; start brew; away; wait 4.1; home; wait 0.1; set Overview Toasts false; start drone; wait 3.1");
        Assert.DoesNotContain("toast [", quiet.Output);
    }

    [Fact]
    public void TheTimerPageGetsTheOpenPanelsTimesAtTheMachinesSpeed()
    {
        // Brewing 2 halves the brew's 4 h, so its preview is 7200 s.
        var run = HostRun.Of("load; wait 0.05; start brew; panel brew; wait 0.05; panel dye; wait 0.02; "
            + "web slmod|machinespeed|timernoscript; load; wait 0.05", "[Machines]\nBrewing = 2\nDyeVat = 2");
        const string Timers = "window.__slmachinetimers?window.__slmachinetimers.set(";
        // The all-null state goes out once while no panel is open, not on every refresh.
        Assert.Equal(1, Count(run.Before("start brew"), Timers + "{\"shredder\":null,\"brew\":null,\"dye\":null})"));
        Assert.Matches(@"set\(\{""shredder"":null,""brew"":\{""preview"":7200,""remain"":70\d\d\},""dye"":null\}\)", run.After("panel brew"));
        Assert.Contains("\"dye\":{\"perBucket\":3600,\"preview\":10800,\"bucketRemain\":null,\"totalRemain\":null}", run.After("panel dye"));
        // Running timernoscript brings the timer script and sends the state again.
        Assert.Contains("web view runs: /*\n * Machine Speed: the timer box", run.After("web slmod|machinespeed|timernoscript"));
        Assert.Contains(Timers + "{\"shredder\":null,\"brew\":null,\"dye\":null})", run.After("web slmod|machinespeed|timernoscript"));
    }
}
