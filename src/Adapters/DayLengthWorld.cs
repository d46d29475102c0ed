/*
 * Keeps Factor, a DayFactor built from the current chapter's TimeScale and the game's
 * Toolset.TimeScale, and calls the listener given to Apply whenever it changes. Apply must run
 * first to store the Harmony instance, the log and the listener. Use then switches following on or
 * off. The first time following is turned on with Day Length loaded, it installs a postfix on
 * BattleLogicWorld.Initialize. While following is on, that postfix measures every new world, and
 * any failure to read the chapter falls back to DayFactor.None.
 */
using System;
using BepInEx.Unity.IL2CPP;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Machine speeds that follow the Day Length plugin: when the game starts a
/// battle world and when the setting changes, the chapter's length of day is
/// measured against the game's own and announced to whoever listens.
///
/// Gated on the setting: off, the machines run at the game's speed.
/// </summary>
internal static class DayLengthWorld
{
    /// <summary>The Day Length plugin's id.</summary>
    public const string DayLengthGuid = "com.dev.survivallog.daylength";

    private static HarmonyLib.Harmony? _harmony;
    private static SpeedLog? _log;

    /// <summary>Read whenever the game starts a world: on only while set.</summary>
    private static bool _isFollowing;

    /// <summary>True once the world-start hook is in.</summary>
    private static bool _isHooked;

    /// <summary>Whether the Day Length plugin is loaded.</summary>
    private static bool IsDayLengthInstalled =>
        IL2CPPChainloader.Instance.Plugins.ContainsKey(DayLengthGuid);

    /// <summary>
    /// The pace factor measured against the game's own length, none when
    /// unset or uninstalled.
    /// </summary>
    public static DayFactor Factor { get; private set; } = DayFactor.None;

    /// <summary>
    /// Keeps what the hook needs and what runs when the pace changes.  No
    /// hook is made here: it goes in when the setting asks.
    /// </summary>
    public static void Apply(HarmonyLib.Harmony harmony, SpeedLog log,
        Action changed)
    {
        _harmony = harmony;
        _log = log;
        _changed = changed;
    }

    /// <summary>
    /// Follow or not: on, the current world is measured at once, because the
    /// game may already be running one; the hook catches every one later.
    /// Off returns the machines to the game's own rates.
    /// </summary>
    public static void Use(bool follow)
    {
        // This is set first, so the postfix stops measuring as soon as following is turned off. It
        // also means the postfix already measures if the hook goes in below.
        _isFollowing = follow;

        if (!follow)
        {
            Change(DayFactor.None);
            return;
        }

        // Factor is left unchanged here, and no hook is tried without the plugin.
        if (!IsDayLengthInstalled)
        {
            _log?.Write(
                "FollowDayLength is on, but Day Length is not installed, so " +
                "machine speeds are not changed");
            return;
        }

        if (!Hook())
        {
            return;
        }

        // A missing save manager or save gives DayFactor.None through Measure.
        Change(Measure(GameSingleton.Existing<GameSaveManager>()?.gameSave));
    }

    private static bool Hook()
    {
        // Without Apply there is no Harmony instance, so this returns false. An earlier success
        // returns true without patching again.
        if (_isHooked || _harmony is null)
        {
            return _isHooked;
        }

        try
        {
            _harmony.Patch(
                Machine.Method(typeof(BattleLogicWorld), "Initialize"),
                postfix: Machine.Patch(typeof(DayLengthWorld), nameof(AfterWorldStart)));
            // This is set only on success, so a failed patch is tried again on the next Use(true).
            _isHooked = true;
        }
        catch (Exception error)
        {
            // Logged, so the log says why the machines did not follow.
            _log?.Write(
                "could not hook the world start, machine speeds do not follow " +
                "Day Length: " + error.Message);
        }

        return _isHooked;
    }

    /// <summary>After BattleLogicWorld.Initialize: the world's new save data.</summary>
    private static void AfterWorldStart(GameSaveData gameSave)
    {
        // Harmony fills gameSave by matching the name of Initialize's parameter, so renaming the
        // parameter here breaks the injection.
        if (_isFollowing)
        {
            Change(Measure(gameSave));
        }
    }

    /// <summary>
    /// The pace for the save's chapter, or none whenever it cannot be read —
    /// the game's own length, so a machine is never left at no speed.
    /// </summary>
    private static DayFactor Measure(GameSaveData? save)
    {
        try
        {
            var chapter = save is null
                ? null
                : GameSingleton.Existing<ConfigManager>()
                    ?.Get_Config_Chapter(save.InitChapterId);

            // A chapter not found in the config gives None, the game's own pace.
            return chapter is null
                ? DayFactor.None
                : DayFactor.From(chapter.TimeScale, Toolset.TimeScale);
        }
        catch (Exception error)
        {
            _log?.Write(
                "could not read the day length, machine speeds are not " +
                "changed: " + error.Message);
            return DayFactor.None;
        }
    }

    /// <summary>
    /// Announces a new pace once; an unchanged one is ignored.  The listener
    /// runs in its own try so its failure is only logged.
    /// </summary>
    private static void Change(DayFactor factor)
    {
        // Only Value is compared, so two factors with the same value never call the listener
        // twice.
        if (factor.Value == Factor.Value)
        {
            return;
        }

        // Factor is updated before the listener runs, so the listener reads the new pace.
        Factor = factor;
        _log?.Write(factor.IsNone
            ? "machine speeds no longer follow the day length"
            : $"days are {factor.Value:0.##}x as long, machine speeds follow");

        try
        {
            _changed();
        }
        catch (Exception error)
        {
            _log?.Write(
                "could not apply the day length to machine speeds: " + error.Message);
        }
    }

    /// <summary>Assigned by Apply.</summary>
    private static Action _changed = () => { };
}
