/*
 * Hooks the dye vat on Furniture the same way as brewing. Starting a dye or checking whether it
 * has finished hands a running job to DyeJob, and HourJobs steps that job. The panel and head bar
 * hooks scale the shown times to the chosen speed. Unlike a brew, a dye order spans several
 * buckets, so both the per-bucket and the whole-order figures are rescaled, in hours and in
 * seconds. Use stores the speed that SpeedNow gives every tracked job and passes it on to the
 * MachineHook built in Apply.
 */
using System;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Moves dye jobs along at the chosen speed and scales the dye panel and the head bar
/// over the vat to match.
/// </summary>
internal static class DyeVatPatch
{
    private static Speed _speed = Speed.GamePace;
    /// <summary>
    /// Read on every step, so a speed change also reaches dye jobs already running.
    /// </summary>
    private static readonly Func<Speed> SpeedNow = () => _speed;
    private static HookFailures _failures = HookFailures.Silent;

    private static MachineHook? _hook;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "speeding up the dye vat", "duration");
        DyeJob.UseLog(log);
        _hook = new MachineHook(
            log, "dye vat",
            () =>
            {
                harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.OnDyeStart)),
                    postfix: Machine.Patch(typeof(DyeVatPatch), nameof(Started)));
                harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.TryFinishDye)),
                    postfix: Machine.Patch(typeof(DyeVatPatch), nameof(Checked)));
            },
            () =>
            {
                harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.BuildDyePanelData)),
                    postfix: Machine.Patch(typeof(DyeVatPatch), nameof(ScalePanel)));
                harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.SyncDyeHeadBar)),
                    postfix: Machine.Patch(typeof(DyeVatPatch), nameof(ScaleHeadBar)));
            });
    }

    public static void Use(Speed speed)
    {
        _speed = speed;
        _hook?.Use(speed);
    }

    private static void Started(Furniture __instance, bool __result)
    {
        // A false result means the dye did not start, so there is nothing to track.
        if (__result)
            Checked(__instance);
    }

    private static void Checked(Furniture? __instance)
    {
        try
        {
            if (__instance == null)
                return;
            // Skips furniture that HourJobLook rules out, given its parts and whether a dye job is
            // already kept for it.
            if (!HourJobLook.ShouldLook(FurnitureParts.Of(__instance), MachineParts.DyeVat,
                    HourJobs.IsTracked("dye", __instance._InstanceId_k__BackingField)))
                return;
            DyeJob.TrackIfRunning(__instance, SpeedNow);
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }

    public static Speed Speed => _speed;

    private static void ScalePanel(Furniture? __instance, DyePanelData? __result)
    {
        try
        {
            if (__result == null)
                return;
            // TimerPage is given the game's unscaled per-bucket and preview hours before they are
            // changed below.
            TimerPage.ShowingDye(__instance, __result.HoursPerBucket, __result.PreviewTotalHours);
            __result.HoursPerBucket = Scaling.Shown(__result.HoursPerBucket, _speed);
            __result.PreviewTotalHours = Scaling.Shown(__result.PreviewTotalHours, _speed);
            // The remaining seconds are scaled along with the hours, so the countdown and the
            // totals on the panel stay consistent.
            __result.CurrentBucketRemainSeconds = Scaling.Shown(__result.CurrentBucketRemainSeconds, _speed);
            __result.TotalRemainSeconds = Scaling.Shown(__result.TotalRemainSeconds, _speed);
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
            // At game pace, or with the bar not running, the game's own head bar values stand.
            if (_speed.IsGamePace || __instance._dyeHeadBarState != GameHeadBar.Running)
                return;
            var dye = AgentTools.GetAgentComponent<DyeComponent>(__instance);
            if (dye == null || !dye.IsRunning())
                return;
            var now = Furniture.GetDyeNowHour();
            // Progress is the game's whole hours since StartHour plus this job's carry, taken from
            // HourJobs by the vat's instance id.
            var done = Countdown.Done(now - dye.StartHour, Furniture.GetDyeNowSeconds(), now,
                HourJobs.Carry("dye", __instance._InstanceId_k__BackingField));
            // Sends per-bucket hours and bucket count, so the bar can show progress within the
            // whole order, e.g. 3 buckets at 4 hours each.
            GameHeadBar.Show(__instance,
                HeadBar.Bucket(dye.HoursPerBucket, dye.ResultCount, done, _speed),
                Furniture.GetDyeProductName(dye.ResultItemId));
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
