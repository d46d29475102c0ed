/*
 * Turns done-machine notes and short messages into toasts through ExiledToolkit's Toasts, in
 * English or Chinese. Notes get a body, a warning style when the machine ran out of fuel, a
 * per-machine key, and a click that opens the window. Plain messages get only their text and kind.
 */
using System;
using ExiledToolkit;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// 完成弹窗: a toast for each done machine; a click on it opens the window.
/// </summary>
internal sealed class DoneToasts
{
    private readonly Action _openWindow;

    /// <summary>Where a toast that was not shown gets logged.</summary>
    private readonly Action<string> _log;

    public DoneToasts(Action openWindow, Action<string> log)
    {
        _openWindow = openWindow;
        _log = log;
    }

    public void Show(DoneNote note, bool isChinese)
    {
        // Running out of fuel is the only note shown as a warning. Every other DoneWhat is shown
        // as a success.
        Show(new ToastRequest(
            OverviewTexts.ToastSource.Pick(isChinese),
            OverviewTexts.ToastTitle(note, isChinese))
        {
            Body = OverviewTexts.ToastBody(note, isChinese),
            Kind = note.What == DoneWhat.OutOfFuel
                ? ToastKind.Warning
                : ToastKind.Success,
            // Keyed per machine: several machines finishing at once are each
            // their own box.
            Key = $"machinespeed|{OverviewView.Key(note.Row)}",
            OnClick = _openWindow,
        });
    }

    /// <summary>A wording of our own, shown the same way.</summary>
    public void Say(string text, ToastKind kind, bool isChinese)
    {
        // Empty text shows nothing and logs nothing.
        if (text.Length > 0)
        {
            Show(new ToastRequest(OverviewTexts.ToastSource.Pick(isChinese), text)
            {
                Kind = kind,
            });
        }
    }

    /// <summary><see cref="Toasts.Show"/>, but a miss is logged.</summary>
    private void Show(ToastRequest request)
    {
        // IsNone means Toasts did not show the toast. The title is logged so the miss can be
        // traced.
        if (Toasts.Show(request).IsNone)
        {
            _log($"a toast was not shown: {request.Title}");
        }
    }
}
