/*
 * The timers on the open machine panel in the web UI. The brew and dye panel hooks say which
 * panel is showing and with what game hours; on each tick, at most once a real second, PageState
 * turns the shredder's speed and those timers at the machines' speeds into JSON, which goes to the
 * timer page's own script when it changed. A page without the script answers timernoscript, and
 * AskInstall sends the embedded script. A new world forgets the panels.
 */
using System;
using System.IO;
using GameCore.HotUpdate.Battle.Logic;
using GameCore.HotUpdate.ReduxUI;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Shows the open panel's times as they will really run, at the machine's speed.
/// </summary>
internal static class TimerPage
{
    private const float PushSeconds = 1f;
    private const string ScriptResource = "MachineSpeed.timers.js";
    private const string Handle = "window.__slmachinetimers";
    private const string NoScriptReply = "window.vuplex&&window.vuplex.postMessage('slmod|machinespeed|timernoscript')";

    private static Action<string> _log = _ => { };
    private static (Furniture Furniture, int TotalHours)? _brew;
    private static (Furniture Furniture, int HoursPerBucket, int PreviewTotalHours)? _dye;

    /// <summary>The JSON the page last took, so an unchanged one is not sent again.</summary>
    private static string _sent = "";
    private static float _nextPushAt;
    private static string? _script;

    public static void UseLog(SpeedLog log) => _log = log.Write;

    /// <summary>The brew panel is showing, with the game's own total hours.</summary>
    public static void ShowingBrew(Furniture? furniture, int totalHours)
    {
        if (furniture != null)
            _brew = (furniture, totalHours);
    }

    /// <summary>The dye panel is showing, with the game's own hours.</summary>
    public static void ShowingDye(Furniture? furniture, int hoursPerBucket, int previewTotalHours)
    {
        if (furniture != null)
            _dye = (furniture, hoursPerBucket, previewTotalHours);
    }

    public static void Forget()
    {
        _brew = null;
        _dye = null;
        _sent = "";
    }

    /// <summary>Sends the script; the page is new, so the next tick pushes the timers again.</summary>
    public static void AskInstall()
    {
        if (Run(Script()))
            _log("timer page script sent to the web UI");
        _sent = "";
        _nextPushAt = 0f;
    }

    public static void Tick(float realSeconds, int nowSeconds)
    {
        if (realSeconds < _nextPushAt)
            return;
        _nextPushAt = realSeconds + PushSeconds;
        var json = PageState.Json(ShredderPatch.Speed, Brew(nowSeconds), Dye(nowSeconds));
        if (json != _sent && Run($"{Handle}?{Handle}.set({json}):{NoScriptReply}"))
            _sent = json;
    }

    private static BrewTimes? Brew(int nowSeconds)
    {
        if (_brew is not { } shown || AgentTools.GetAgentComponent<BrewComponent>(shown.Furniture) is not { } brew)
            return null;
        var speed = BrewingPatch.Speed;
        double? remain = null;
        if (brew.IsBrewing())
        {
            var hour = nowSeconds / 3600;
            var done = Countdown.Done(hour - brew.StartHour, nowSeconds, hour,
                HourJobs.Carry("brew", shown.Furniture._InstanceId_k__BackingField));
            remain = Countdown.Remaining(brew.TotalHours, done, speed);
        }
        return new BrewTimes(Countdown.Estimate(shown.TotalHours, speed), remain);
    }

    private static DyeTimes? Dye(int nowSeconds)
    {
        if (_dye is not { } shown || AgentTools.GetAgentComponent<DyeComponent>(shown.Furniture) is not { } dye)
            return null;
        var speed = DyeVatPatch.Speed;
        double? bucket = null, all = null;
        if (dye.IsRunning())
        {
            var hour = nowSeconds / 3600;
            var done = Countdown.Done(hour - dye.StartHour, nowSeconds, hour,
                HourJobs.Carry("dye", shown.Furniture._InstanceId_k__BackingField));
            bucket = Countdown.BucketRemaining(dye.HoursPerBucket, dye.ResultCount, done, speed);
            all = Countdown.Remaining(dye.ResultCount * dye.HoursPerBucket, done, speed);
        }
        return new DyeTimes(Countdown.Estimate(shown.HoursPerBucket, speed),
            Countdown.Estimate(shown.PreviewTotalHours, speed), bucket, all);
    }

    /// <summary>The web view call OverviewPage makes; false when there is no web view yet.</summary>
    private static bool Run(string javaScript)
    {
        var webView = GameSingleton.Existing<ReduxUISystem>()?.GetWebUILayer()?.canvasWebViewPrefab?.WebView;
        if (webView == null)
            return false;
        webView.ExecuteJavaScript(javaScript, null);
        return true;
    }

    private static string Script()
    {
        if (_script is not null)
            return _script;
        using Stream stream = typeof(TimerPage).Assembly.GetManifestResourceStream(ScriptResource)
            ?? throw new InvalidOperationException(ScriptResource + " is not embedded");
        using StreamReader reader = new(stream);
        return _script = reader.ReadToEnd();
    }
}
