/*
 * Sets up the Machines window. It binds the three Overview settings and builds an OverviewSession
 * over a MachineReader and an OverviewPage. It then installs the input gate, the web-message hook
 * and the finish-clock head bars, and starts the OverviewTicker component that drives the session.
 * One watch on all three entries pushes the settings to the session and the head bars. The ticker
 * gets the session and the log through static fields set before it is added, and a failure to add
 * it is logged rather than thrown.
 */
using System;
using BepInEx.Configuration;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

internal static class Overview
{
    private const string Section = "Overview";

    // Settings are applied through OptionalLive, so they follow changes while the game runs when Exiled's Toolkit is installed.
    public static void Install(
        BasePlugin plugin, ConfigFile config, Harmony harmony, SpeedLog log)
    {
        var toasts = config.Bind(Section, "Toasts", true,
            "Show a notice when a machine finishes, a drone comes back or a fuel generator runs out of fuel. Clicking it opens the Machines window.\n" +
            "机器完成、无人机返回或燃油发电机燃料耗尽时显示通知，点击通知打开「机器总览」窗口。");
        var rushPointsPerHour = config.Bind(Section, "RushPointsPerHour", 0.25f,
            "Survival points the Rush button in the Machines window costs for each game hour a job has left. The cost is rounded up to whole points, at least 1. From 0.01 to 1000; 0 or less counts as 0.25.\n" +
            "「机器总览」窗口中「加速完成」按钮按任务剩余的每个游戏小时花费的生存点。花费向上取整，至少 1 点。范围 0.01 到 1000，0 或更小按 0.25 计算。");
        var finishClock = config.Bind(Section, "FinishClock", false,
            "Show the game time a job will be done instead of the time it has left, in the Machines window and in the timers over plants, brewing barrels and dye vats.\n" +
            "在「机器总览」窗口以及植物、酿酒桶和染料桶上方的计时中，显示任务完成时的游戏时间，而不是剩余时间。");

        var session = new OverviewSession(
            new MachineReader(log.Write), new OverviewPage(log.Write), log.Write);
        // Each of these logs its own hook failures, so one that fails does not stop the others or
        // the ticker.
        OverviewInputGate.Apply(harmony, log.Write);
        OverviewMessages.Apply(harmony, log.Write);
        FinishClockHeadBar.Apply(harmony, log);
        // The action pushes all three values together, so a change to any one of them applies the
        // whole set again.
        OptionalLive.Watch(() =>
        {
            session.UseSettings(toasts.Value, rushPointsPerHour.Value, finishClock.Value);
            FinishClockHeadBar.Use(finishClock.Value);
        }, toasts, rushPointsPerHour, finishClock);

        // Assigned before the component is added, so the ticker finds them already in place when
        // it starts.
        OverviewTicker.Session = session;
        OverviewTicker.Log = log.Write;
        try
        {
            plugin.AddComponent<OverviewTicker>();
        }
        catch (Exception ex)
        {
            // The ticker is what drives the session, so without it the HUD button and everything else are off.
            log.Write("could not start the Machines window, its HUD button, toasts and Rush are off: " + ex.Message);
        }
    }
}
