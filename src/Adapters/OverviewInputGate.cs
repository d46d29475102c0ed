/*
 * Keeps game input away while the Machines window is open. A prefix on HotKeyManager.Update skips
 * it, and a postfix on WebUILayer.ValidateRaycast forces the raycast result to true. WindowOpened
 * and WindowClosed set a shared flag. Closing also sets a frame up to which hotkeys stay skipped.
 * Each hook is patched separately, so if one fails the other stays in place.
 */
using System;
using GameCore.HotUpdate.Battle.Show;
using GameCore.HotUpdate.ReduxUI;
using HarmonyLib;
using UnityEngine;

namespace MachineSpeed.Adapters;

// While the Machines window is open, the game's hotkeys are skipped and clicks are routed to the window.
internal static class OverviewInputGate
{
    // Hotkeys stay blocked through this many frames after the window closes.
    private const int BlockOnRelease = 1;

    /// <summary>
    /// -1 means no block after closing is pending.
    /// </summary>
    private static int _blockedThroughFrame = -1;
    private static bool _isWindowOpen;
    private static Action<string> _log = _ => { };

    public static void Apply(Harmony harmony, Action<string> log)
    {
        _log = log;
        Patch(harmony, typeof(HotKeyManager), nameof(HotKeyManager.Update),
            prefix: nameof(SkipWhileBlocked),
            done: "hotkeys are blocked while the Machines window is open",
            consequence: "keys pressed over the Machines window will also reach the game");
        Patch(harmony, typeof(WebUILayer), nameof(WebUILayer.ValidateRaycast),
            postfix: nameof(RouteClicksToWindow),
            done: "clicks go to the Machines window while it is open",
            consequence: "clicks on the Machines window may fall through to the game");
    }

    public static void WindowOpened()
    {
        _isWindowOpen = true;
    }

    public static void WindowClosed()
    {
        _isWindowOpen = false;
        // Example: closing at frame 100 sets 101, so Update is skipped in frames 100 and 101 and
        // runs again from 102.
        _blockedThroughFrame = Time.frameCount + BlockOnRelease;
    }

    private static void Patch(Harmony harmony, Type type, string method,
        string prefix = null, string postfix = null, string done = "", string consequence = "")
    {
        try
        {
            // A null prefix or postfix name passes null to Harmony, so only the given side is
            // patched.
            harmony.Patch(AccessTools.Method(type, method),
                prefix: prefix == null ? null : new HarmonyMethod(typeof(OverviewInputGate), prefix),
                postfix: postfix == null ? null : new HarmonyMethod(typeof(OverviewInputGate), postfix));
            _log(done);
        }
        catch (Exception ex)
        {
            _log($"could not hook {type.Name}.{method}, {consequence}: {ex.Message}");
        }
    }

    // Skips the game's hotkeys while the window is open and through the frames after it closes.
    private static bool SkipWhileBlocked()
    {
        // Returning false from a Harmony prefix skips the original HotKeyManager.Update.
        if (_isWindowOpen)
            return false;
        // The usual path when the window is closed and no block is pending.
        if (_blockedThroughFrame < 0)
            return true;
        if (Time.frameCount <= _blockedThroughFrame)
            return false;
        // Resetting to -1 lets later frames take the early branch above without comparing frame
        // numbers.
        _blockedThroughFrame = -1;
        return true;
    }

    private static void RouteClicksToWindow(ref bool __result)
    {
        // When the window is closed the game's own result is left as it was.
        if (_isWindowOpen)
            __result = true;
    }
}
