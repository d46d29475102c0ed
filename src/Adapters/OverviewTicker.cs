/*
 * A Unity component whose per-frame Update calls the session's Update, which is set through the
 * static Session field. Failures go through the static Log delegate, which does nothing until it
 * is replaced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MachineSpeed.Adapters;

/// Drives the Machines window, its rush buttons and the done-toast clicks every frame.
public sealed class OverviewTicker : MonoBehaviour
{
    internal static OverviewSession? Session;
    internal static Action<string> Log = _ => { };

    /// <summary>
    /// Il2CppInterop wraps the native object through this pointer constructor.
    /// </summary>
    public OverviewTicker(IntPtr pointer) : base(pointer)
    {
    }

    private void Update()
    {
        try
        {
            // With no session assigned yet, the frame passes without any work.
            Session?.Update();
        }
        catch (Exception exception)
        {
            ReportFailure(exception);
        }
    }

    /// The ticker runs every frame, so an exception it keeps meeting could otherwise
    /// fill the log. Each distinct failure is reported once, up to a cap, and an
    /// identical one after that is not repeated either.
    private const int MaxReportedFailures = 20;
    private static readonly HashSet<string> ReportedFailures = new();

    private static void ReportFailure(Exception exception)
    {
        if (ReportedFailures.Count >= MaxReportedFailures) return;
        if (!ReportedFailures.Add(exception.GetType().FullName + ": " + exception.Message)) return;
        Log($"Machines window update failed (each distinct failure reported once): {exception}");
        // The cap notice is written only once, on the add that reaches twenty, because every later
        // call returns at the first check.
        if (ReportedFailures.Count == MaxReportedFailures)
            Log($"{MaxReportedFailures} distinct Machines window failures reported; further ones are not logged");
    }
}
