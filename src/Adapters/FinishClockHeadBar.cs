/*
 * Hooks the game's refresh of the plant time label on furniture head bars so the label can show
 * when a machine finishes. Apply stores the Harmony instance and the log and has to come first,
 * because Patch does nothing without a Harmony instance. The hook goes in once, on the first
 * Use(true), and stays in place, while _isOn decides on each call whether Before watches. Before
 * records the shown minutes in __state, and After compares them to rewrite the text only after the
 * game refilled it. HookFailures logs each distinct failure once for the other hooks.
 */
using System;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using GameCore.HotUpdate.Battle.Show;
using HarmonyLib;
using MachineSpeed.Core;
using UnityEngine;
using UnityEngine.UI;

namespace MachineSpeed.Adapters;

/// <summary>
/// Lets the timers that hang over open machines read as the time they finish instead
/// of the time left. The game refills the label only when the minutes it shows have
/// changed, so the finish time is written only after such a refill.
/// </summary>
internal static class FinishClockHeadBar
{
    /// <summary>
    /// After treats this value as "skip", so it has to differ from any minute count the label
    /// keeps.
    /// </summary>
    private const int NotWatching = int.MinValue;

    private static bool _isOn;
    private static bool _isPatched;

    private static Harmony? _harmony;

    private static Action<string> _log = _ => { };
    private static readonly DistinctFailures Failures = new();

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _harmony = harmony;
        _log = log.Write;
    }

    public static void Use(bool isOn)
    {
        _isOn = isOn;
        if (isOn && !_isPatched)
            Patch();
    }

    private static void Patch()
    {
        // Set before the try, so a hook that failed is not tried again on later Use calls.
        _isPatched = true;
        if (_harmony == null)
            return;

        try
        {
            _harmony.Patch(
                AccessTools.Method(typeof(FurnitureHeadBar), nameof(FurnitureHeadBar.UpdatePlantTimeText)),
                prefix: new HarmonyMethod(typeof(FinishClockHeadBar), nameof(Before)),
                postfix: new HarmonyMethod(typeof(FinishClockHeadBar), nameof(After)));
            _log("timers over machines can show their finish time");
        }
        catch (Exception ex)
        {
            _log($"could not hook FurnitureHeadBar.UpdatePlantTimeText, timers over machines keep showing time left: {ex.Message}");
        }
    }

    private static void Before(FurnitureHeadBar __instance, out int __state)
    {
        // Set first, so that a throw or _isOn being off leaves After doing nothing.
        __state = NotWatching;
        try
        {
            if (_isOn)
                __state = __instance._lastPlantShownMinutes;
        }
        catch (Exception ex)
        {
            Report(ex);
        }
    }

    private static void After(FurnitureHeadBar __instance, int __state)
    {
        try
        {
            // Equal minutes means the game left the label untouched, so the finish time written on
            // the last refill is still there.
            if (__state == NotWatching || __instance._lastPlantShownMinutes == __state)
                return;

            var world = GameSingleton.Existing<BattleLogicWorld>();
            var text = __instance.Text_HpText;
            if (world?._GameTimeManager == null || text == null)
                return;

            // Clamped so an overrun reads as zero left, e.g. _plantDuring 10 against
            // _plantMaxDuring 8 gives 0, not -2.
            var left = Math.Max(0f, __instance._plantMaxDuring - __instance._plantDuring);
            text.text = OverviewTexts.HeadBarFinish(
                world._GameTimeManager.GetTotalSeconds(), left, GameLanguage.IsChinese());
        }
        catch (Exception ex)
        {
            Report(ex);
        }
    }

    private static void Report(Exception ex)
    {
        // Keyed on exception type and message, so a failure that repeats every frame is logged
        // only the first time.
        if (Failures.IsNew($"{ex.GetType().FullName}: {ex.Message}"))
            _log($"showing a finish time over a machine failed, it shows time left: {ex}");
    }
}

/// <summary>
/// Logs each distinct exception once, naming what failed and what the game keeps; Silent drops
/// everything and is used until a patch's Apply supplies the real log.
/// </summary>
internal sealed class HookFailures(Action<string> log, string what, string kept = "duration")
{
    public static HookFailures Silent { get; } = new(_ => { }, "", "duration");

    private readonly DistinctFailures _seen = new();

    public void Report(Exception ex)
    {
        if (_seen.IsNew($"{ex.GetType().FullName}: {ex.Message}"))
            log($"{what} failed, it keeps the game's {kept}: {ex}");
    }
}
