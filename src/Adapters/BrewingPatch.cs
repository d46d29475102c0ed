/*
 * Hooks brewing on Furniture. The start and finish checks hand a running brew to BrewJob, which
 * HourJobs then steps at the chosen speed, while the panel and head bar hooks scale the shown
 * hours to match. Apply gives MachineHook two sets of patches, the job hooks and the display
 * hooks, and Use stores the speed before passing it on to that hook. Each hook catches its own
 * exceptions, so a failure leaves the game's own duration in place.
 */
using System;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Moves brews along at the chosen speed and scales the brew panel and the head bar
/// over the machine to match.
/// </summary>
internal static class BrewingPatch
{
    private static Speed _speed = Speed.GamePace;
    /// <summary>
    /// Jobs call this on every step, so a speed change reaches brews that are already tracked.
    /// </summary>
    private static readonly Func<Speed> SpeedNow = () => _speed;
    private static HookFailures _failures = HookFailures.Silent;

    private static MachineHook? _hook;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "speeding up a brew", "duration");
        BrewJob.UseLog(log);
        _hook = new MachineHook(
            log, "brewing",
            () =>
            {
                harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.OnBrewStart)),
                    postfix: Machine.Patch(typeof(BrewingPatch), nameof(Started)));
                harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.TryFinishBrew)),
                    postfix: Machine.Patch(typeof(BrewingPatch), nameof(Checked)));
            },
            () =>
            {
                harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.BuildBrewPanelData)),
                    postfix: Machine.Patch(typeof(BrewingPatch), nameof(ScalePanel)));
                harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.SyncBrewHeadBar)),
                    postfix: Machine.Patch(typeof(BrewingPatch), nameof(ScaleHeadBar)));
            });
    }

    public static void Use(Speed speed)
    {
        _speed = speed;
        _hook?.Use(speed);
    }

    private static void Started(Furniture __instance, bool __result)
    {
        // Only a brew that really started is tracked; a false result means OnBrewStart did not
        // start one.
        if (__result)
            Checked(__instance);
    }

    private static void Checked(Furniture? __instance)
    {
        try
        {
            if (__instance == null)
                return;
            // Skips furniture that HourJobLook rules out, given its parts and whether a brew job
            // is already kept for it.
            if (!HourJobLook.ShouldLook(FurnitureParts.Of(__instance), MachineParts.Brewing,
                    HourJobs.IsTracked("brew", __instance._InstanceId_k__BackingField)))
                return;
            BrewJob.TrackIfBrewing(__instance, SpeedNow);
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }

    public static Speed Speed => _speed;

    private static void ScalePanel(Furniture? __instance, BrewPanelData? __result)
    {
        try
        {
            if (__result == null)
                return;
            // TimerPage is given the game's own total before it is scaled.
            TimerPage.ShowingBrew(__instance, __result.TotalHours);
            // Both hours are turned into what is shown at this speed, so the panel agrees with the
            // sped-up brew.
            __result.TotalHours = Scaling.Shown(__result.TotalHours, _speed);
            __result.RemainHours = Scaling.Shown(__result.RemainHours, _speed);
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }

    private static void ScaleHeadBar(Furniture __instance)
    {
        try
        {
            // At game pace, or when the bar is not running, the game's own bar is left as it sent
            // it.
            if (_speed.IsGamePace || __instance._brewHeadBarState != GameHeadBar.Running)
                return;
            var brew = AgentTools.GetAgentComponent<BrewComponent>(__instance);
            if (brew == null || !brew.IsBrewing())
                return;
            var now = Furniture.GetBrewNowHour();
            // The game's whole hours since the start, the current seconds and hour, and this
            // brew's carry from HourJobs go into Countdown.Done.
            var done = Countdown.Done(now - brew.StartHour, Furniture.GetDyeNowSeconds(), now,
                HourJobs.Carry("brew", __instance._InstanceId_k__BackingField));
            // As a postfix this sends after SyncBrewHeadBar, so the scaled values replace the ones
            // the game just sent.
            GameHeadBar.Show(__instance, HeadBar.Job(brew.TotalHours, done, _speed),
                Furniture.GetBrewProductName(brew.ResultItemId));
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
