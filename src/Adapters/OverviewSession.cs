/*
 * Keeps the Machines window, its badge and its live state in step with the machines, driven by
 * Update once per frame. Each frame drains the page's commands, opens the window if a toast asked
 * for it and closes it on Escape. Otherwise it either advances a read spread over frames or starts
 * one when due: every second while the window is open, every five seconds while it is closed. A
 * finished read goes to WatchForDone, the live flag, the badge counts and, when the window is
 * open, the view. Each push remembers what it sent, so an unchanged value is not sent again.
 */
using System;
using ExiledToolkit;
using MachineSpeed.Core;
using R3;
using UnityEngine;

namespace MachineSpeed.Adapters;

/// The Machines window and its rush buttons, and everything behind them: the reads,
/// the pushes and the pop-ups.
internal sealed partial class OverviewSession
{
    private const float OpenRefreshSeconds = 1f;
    private const float ClosedRefreshSeconds = 5f;
    private static bool IsChinese => GameLanguage.IsChinese();

    private readonly MachineReader _reader;
    private readonly Rusher _rusher;
    private readonly Collector _collector;
    private readonly OverviewPage _page;
    private readonly DoneToasts _toasts;
    private readonly DoneWatch _watch = new();
    private readonly Action<string> _log;

    private bool _isToasting = true;
    /// <summary>
    /// Used until UseSettings supplies a rate, which is passed through RushCost.Rate before it is
    /// kept.
    /// </summary>
    private double _pointsPerHour = RushCost.DefaultPointsPerHour;
    private bool _isFinishClock;
    private bool _isOpen;

    /// The view last pushed, so an unchanged one is not sent again.
    private string _shownView = "";

    /// The last badge pushed, so pushing stops when nothing changed.
    private (int Working, int Needs)? _sentBadge;

    /// The last live state pushed, null until the page has taken one.
    private (bool HasMachines, bool IsChinese)? _sentLive;
    /// <summary>
    /// Zero makes the next Update start a read at once, because unscaled time is never below zero.
    /// </summary>
    private float _nextRefreshAt;

    /// A read is spread over a few frames; while one is in flight another is not started.
    private bool _isScanning;

    private nint _world = IntPtr.Zero;


    public OverviewSession(MachineReader reader, OverviewPage page, Action<string> log)
    {
        _reader = reader;
        _rusher = new Rusher(reader, log);
        _collector = new Collector(reader, log);
        _page = page;
        _toasts = new DoneToasts(AskToOpen, log);
        _log = log;
    }

    public void UseSettings(bool isToasting, double pointsPerHour, bool isFinishClock)
    {
        _isToasting = isToasting;
        _pointsPerHour = RushCost.Rate(pointsPerHour);
        _isFinishClock = isFinishClock;
        // Emptied so the next view is pushed even if its text matches the last one sent.
        _shownView = "";
        RefreshNow();
    }

    /// Handles what the page dispatched since the last frame, then goes on with the
    /// refresh that is under way or starts the next one when it is due.
    public void Update()
    {
        float now = Time.unscaledTime;
        _page.KeepInstalled(now);
        // All queued commands run before the refresh decision, so a Close or Toggle from the page
        // already counts in this frame.
        while (OverviewMessages.TryTake(out OverviewCommand command))
            HandleSafely(command);
        if (_isOpenAsked)
        {
            _isOpenAsked = false;
            if (!_isOpen) Open();
        }
        if (_isOpen && Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
            // Returning here skips this frame's refresh, so no view is pushed to a window that has
            // just closed.
            return;
        }
        if (_isScanning)
        {
            ContinueRefresh();
            // One step per frame; no new read starts until this one finishes or is dropped.
            return;
        }
        if (now >= _nextRefreshAt) StartRefresh(now);
    }

    private void RefreshNow()
    {
        _nextRefreshAt = 0f;
        // Clearing the flag drops a read in flight: ContinueScan is no longer called for it.
        _isScanning = false;
    }

    /// The toast's button is a message like another one, handled next frame rather than
    /// here, because opening a window while a toast button is being clicked could let
    /// the click that follows it travel through to the game.
    private bool _isOpenAsked;

    private void AskToOpen() => _isOpenAsked = true;

    private void HandleSafely(OverviewCommand command)
    {
        try
        {
            Handle(command);
        }
        catch (Exception exception)
        {
            _log($"Machines window command {command} failed: {exception}");
            // Only the two player actions get an error pop-up; any other failing command leaves
            // just the log line.
            if (command is OverviewCommand.Rush) Say(OverviewTexts.RushFailed.Pick(IsChinese), ToastKind.Error);
            if (command is OverviewCommand.Collect) Say(OverviewTexts.CollectFailed.Pick(IsChinese), ToastKind.Error);
        }
    }

    private void Handle(OverviewCommand command)
    {
        switch (command)
        {
            case OverviewCommand.Toggle: Toggle(); break;
            case OverviewCommand.Close: Close(); break;
            case OverviewCommand.Ready: Reloaded(); break;
            case OverviewCommand.NoScript:
                _page.Install();
                break;
            // The timer page has its own install request, handed on to TimerPage.
            case OverviewCommand.TimerNoScript: TimerPage.AskInstall(); break;
            case OverviewCommand.Note note:
                _log("Machines window page: " + note.Text);
                break;
            case OverviewCommand.Rush rush:
                Rush(rush);
                break;
            case OverviewCommand.Collect collect:
                Collect(collect);
                break;
            default:
                // An unknown command throws so that HandleSafely logs it like any other failure.
                throw new InvalidOperationException($"unhandled Machines window command {command}");
        }
    }

    /// The page loaded afresh: there is no window and no readings to send an update to,
    /// and the next refresh rebuilds it.
    private void Reloaded()
    {
        _log("Machines window script ready");
        // The input gate is released only when the window was counted as open, so WindowOpened and
        // WindowClosed stay paired.
        if (_isOpen)
        {
            _isOpen = false;
            OverviewInputGate.WindowClosed();
        }
        // Nulled so the live state and badge are pushed again to the fresh page, even if their
        // values did not change.
        _sentLive = null;
        _sentBadge = null;
        _shownView = "";
        RefreshNow();
    }

    private void Rush(OverviewCommand.Rush rush)
    {
        bool isChinese = IsChinese;
        RushOutcome outcome = _rusher.Rush(rush.Kind, rush.Id, _pointsPerHour, isChinese);
        Say(OverviewTexts.Describe(outcome, isChinese));
        // Refreshes on the next frame, so the rushed machine shows its new state without waiting
        // the one or five seconds.
        RefreshNow();
    }

    private void Collect(OverviewCommand.Collect collect)
    {
        bool isChinese = IsChinese;
        Say(OverviewTexts.Describe(_collector.Collect(collect.Kind, collect.Id, isChinese), isChinese));
        RefreshNow();
    }

    private void Say(string text, ToastKind kind = ToastKind.Info)
    {
        _page.Status(text);
        // With the window open the status line shows it; otherwise a pop-up does.
        if (!_isOpen)
            _toasts.Say(text, kind, IsChinese);
    }

    private void StartRefresh(float now)
    {
        _nextRefreshAt = now + (_isOpen ? OpenRefreshSeconds : ClosedRefreshSeconds);
        // True means the read goes on over later frames. False means it is already done and `read`
        // holds it.
        if (_reader.BeginScan(out MachineRead? read))
        {
            _isScanning = true;
            return;
        }
        // A read finished within one frame is passed on with zero as its current seconds.
        Finish(read, 0);
    }

    private void ContinueRefresh()
    {
        // False while the scan is still running; this frame then does nothing more.
        if (!_reader.ContinueScan(out MachineRead? read, out long nowSeconds)) return;
        _isScanning = false;
        if (read is null)
        {
            // A finished scan with no read retries on the next frame instead of waiting for the
            // normal interval.
            _nextRefreshAt = 0f;
            return;
        }
        Finish(read, nowSeconds);
    }

    private void Finish(MachineRead read, long nowSeconds)
    {
        bool chinese = IsChinese;
        WatchForDone(read, chinese);
        SendLive(read is not MachineRead.NoGame, chinese);
        // Only a home read has rows to count; any other read, including no game, shows zero
        // working and zero needing attention.
        SendBadge(read is MachineRead.Home home
            ? (MachineList.Count(home.Rows, MachineGroup.Working), MachineList.Count(home.Rows, MachineGroup.Needs))
            : (0, 0));
        if (_isOpen) Show(read, nowSeconds, false, chinese);
    }

    private void SendLive(bool isLive, bool isChinese)
    {
        // Skips the push only when both values match what the page last accepted; while this is
        // still null, the push is tried again on every refresh.
        if (_sentLive is ({ } live, { } chinese) && live == isLive && chinese == isChinese) return;
        if (_page.Live(isLive, OverviewTexts.Title.Pick(isChinese), OverviewTexts.ButtonTip.Pick(isChinese)))
            _sentLive = (isLive, isChinese);
    }

    private void SendBadge((int Working, int Needs) counts)
    {
        if (_sentBadge == counts) return;
        // The counts are stored only when the push got through, so a page that could not be
        // reached receives them at the next refresh.
        if (_page.Badge(counts.Working, counts.Needs)) _sentBadge = counts;
    }

    private void Toggle()
    {
        if (_isOpen) Close(); else Open();
    }

    private void Open()
    {
        // A left-over refresh must not answer after this and put the page back as it was.
        _isScanning = false;
        (MachineRead read, long nowSeconds) = _reader.Read();
        bool chinese = IsChinese;
        if (read is MachineRead.NoGame)
        {
            // With no game the window stays shut and only a warning pop-up appears; the zeroed
            // timer refreshes the badge and live state on the next frame.
            Say(OverviewTexts.NoGame.Pick(chinese), ToastKind.Warning);
            _nextRefreshAt = 0f;
            return;
        }

        _isOpen = true;
        OverviewInputGate.WindowOpened();
        Show(read, nowSeconds, true, chinese);
        // The view was just drawn, so the next refresh comes a full open interval later.
        _nextRefreshAt = Time.unscaledTime + OpenRefreshSeconds;
        _log("Machines window opened");
    }

    private void Close()
    {
        // Returning early keeps the input gate calls paired and sends no close to a page that has
        // no window.
        if (!_isOpen) return;
        _isOpen = false;
        OverviewInputGate.WindowClosed();
        _page.Close();
    }

    /// First write of a window is the open: it goes with the open flag so the page
    /// draws it; once open only changed content is sent.
    private void Show(MachineRead read, long nowSeconds, bool isOpening, bool isChinese)
    {
        if (read is MachineRead.NoGame)
        {
            // A no-game read while the window is open closes the window instead of drawing it.
            Close();
            return;
        }

        // The text also depends on language, rate, finish-clock setting and current seconds, so a
        // change in any of them counts as changed content.
        string view = OverviewView.Write(read, new ViewSettings(isChinese, _pointsPerHour, _isFinishClock, nowSeconds));
        if (isOpening)
        {
            _shownView = view;
            _page.Open(view);
            return;
        }

        if (view == _shownView) return;
        _shownView = view;
        _page.Show(view);
    }
}
