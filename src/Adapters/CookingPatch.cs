/*
 * Scales cooking at stoves and hot pots. A postfix on Furniture.OnCookStart, once a dish really
 * started, passes its cook time through Scaling.Duration at the chosen speed and keeps that speed
 * in CookSpeeds by its cook, so the dish keeps it when the setting changes and CookingFuelPatch
 * burns its fuel at it. Forget, on a new world, drops the kept speeds.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Cooks each dish at the speed it started at.
/// </summary>
internal static class CookingPatch
{
    /// <summary>A dish started before the hook went in cooks at the game's pace.</summary>
    private static readonly CookSpeeds Speeds = new(Speed.GamePace);
    private static Speed _speed = Speed.GamePace;
    private static HookFailures _failures = HookFailures.Silent;
    private static FirstUse _first = FirstUse.Silent;

    private static MachineHook? _hook;

    public static void Apply(Harmony harmony, SpeedLog log)
    {
        _failures = new HookFailures(log.Write, "speeding up cooking", "duration");
        _first = new FirstUse(log.WriteFileOnly);
        _hook = new MachineHook(log, "cooking", () =>
            harmony.Patch(Machine.Method(typeof(Furniture), nameof(Furniture.OnCookStart)),
                postfix: Machine.Patch(typeof(CookingPatch), nameof(Started))));
    }

    public static void Use(Speed speed)
    {
        _speed = speed;
        _hook?.Use(speed);
    }

    /// <summary>The speed the cook's current dish started at.</summary>
    public static Speed SpeedOf(long cook) => Speeds.For(cook);

    public static void Forget() => Speeds.Forget();

    private static void Started(Furniture __instance, bool __result)
    {
        try
        {
            // A false result means no dish started, so there is nothing to time.
            if (!__result || AgentTools.GetAgentComponent<CookingComponent>(__instance) is not { } cooking)
                return;
            Speeds.Started(__instance.InstanceId, _speed);
            float game = cooking.CookDuration;
            cooking.CookDuration = Scaling.Duration(game, _speed);
            if (_first.IsPending && cooking.CookDuration != game)
                _first.Note($"first dish: game {game:0}s, now {cooking.CookDuration:0}s");
        }
        catch (Exception ex)
        {
            _failures.Report(ex);
        }
    }
}
