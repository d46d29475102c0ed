/*
 * Intercepts messages from Vuplex web views with a prefix on BaseWebView.HandleMessageEmitted.
 * Messages this mod recognises are kept from the game, parsed, and queued for TryTake, except
 * TimerNoScript, which is handled at once through TimerPage.AskInstall. The queue is concurrent,
 * and the failure flag is set with Interlocked, so only the first failure is logged.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Vuplex.WebView.Internal;
using HarmonyLib;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

internal static class OverviewMessages
{
    private static readonly ConcurrentQueue<OverviewCommand> Queue = new();
    private static Action<string> _log = _ => { };
    /// <summary>
    /// 0 until the first failure, then 1; Interlocked.Exchange lets only the first caller see 0 and
    /// log.
    /// </summary>
    private static int _hasReportedFailure;

    /// <summary>
    /// Set only after the patch succeeds, so it stays false when messages cannot be heard.
    /// </summary>
    public static bool IsListening { get; private set; }

    public static void Apply(Harmony harmony, Action<string> log)
    {
        _log = log;
        try
        {
            harmony.Patch(
                AccessTools.Method(typeof(BaseWebView), nameof(BaseWebView.HandleMessageEmitted)),
                new HarmonyMethod(typeof(OverviewMessages), nameof(TakeOurs)));
            IsListening = true;
            log("listening for Machines window messages");
        }
        catch (Exception ex)
        {
            log("could not hook Machines window messages, its HUD button and Rush buttons will do nothing: " + ex.Message);
        }
    }

    public static bool TryTake([NotNullWhen(true)] out OverviewCommand command) => Queue.TryDequeue(out command);

    // Messages of this mod are kept from the game; a throw here is reported once and the message passed on to the game.
    private static bool TakeOurs(string serializedMessage)
    {
        try
        {
            // Returning true lets the original handler deliver messages that are not this mod's.
            if (!OverviewCommand.IsOurs(serializedMessage))
                return true;
            // A message of ours that parses to null matches neither case and is still kept from
            // the game.
            switch (OverviewCommand.Parse(serializedMessage))
            {
                case OverviewCommand.TimerNoScript:
                    TimerPage.AskInstall();
                    break;
                case { } command:
                    Queue.Enqueue(command);
                    break;
            }
            return false;
        }
        catch (Exception ex)
        {
            ReportOnce(ex);
            // Passing the message on lets the game's handler still see it when our parsing throws.
            return true;
        }
    }

    private static void ReportOnce(Exception ex)
    {
        if (Interlocked.Exchange(ref _hasReportedFailure, 1) == 0)
            _log("reading a web UI message failed, it was passed on to the game (reported once): " + ex);
    }
}
