/*
 * Sends JavaScript to the web view behind the game's web UI to install and drive the Machines
 * window. Every call ends in Run, which finds the web view and returns false when it is absent or
 * execution throws. Call wraps each command so that, when the page handle is missing, the page
 * posts a noscript message back instead, and the session answers that by calling Install.
 * KeepInstalled sends the same check on its own every two seconds, and the script text is read
 * from the embedded resource once and then kept.
 */
using System;
using System.IO;
using System.Reflection;
using GameCore.HotUpdate.ReduxUI;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// The whole Machines window lives in the browser that supplies every other window.
/// One script is pushed in once the page reports that it has none, and each call
/// goes to the handle that script leaves behind.
internal sealed class OverviewPage
{
    /// <summary>
    /// Gap between presence checks, so a window cleared by a scene change is back within about two
    /// seconds.
    /// </summary>
    private const float CheckSeconds = 2f;
    private const string ScriptResource = "MachineSpeed.overview.js";
    private const string Handle = "window.__slmachineoverview";
    private const string NoScriptReply = "window.vuplex&&window.vuplex.postMessage('slmod|machinespeed|noscript')";

    private readonly Action<string> _log;
    private string? _script;
    private float _nextCheckAt;
    private bool _hasReportedRunFailure;

    public OverviewPage(Action<string> log)
    {
        _log = log;
    }

    /// Puts the window back after a scene change cleared it, on a slow beat rather
    /// than every frame; a script that is still there answers with nothing.
    public void KeepInstalled(float now)
    {
        if (now < _nextCheckAt) return;
        _nextCheckAt = now + CheckSeconds;
        // When the handle exists the OR short-circuits and nothing is posted; only a page without
        // the script replies.
        Run(Handle + "||" + NoScriptReply);
    }

    /// Runs unconditionally so this copy retakes whatever an older copy of the mod
    /// left in the browser.
    public void Install()
    {
        if (Run(Script())) _log("Machines window script sent to the web UI");
    }

    public void Open(string viewJson) => Call($"open({viewJson})");
    public void Show(string viewJson) => Call($"setData({viewJson})");
    public void Close() => Call("close()");
    public void Status(string text) => Call($"status({JsText.Literal(text)})");

    /// False when it could not be reached just now, to be asked again later.
    public bool Live(bool isLive, string title, string tip) =>
        Call($"live({(isLive ? "true" : "false")},{JsText.Literal(title)},{JsText.Literal(tip)})");

    /// Working machines, then the ones asking for attention; the word is the script's.
    public bool Badge(int working, int needs) => Call($"badge({working},{needs})");

    /// Checks the page exists before running, so a call made too early asks for the
    /// script instead of failing in the page.
    private bool Call(string expression) =>
        Run($"{Handle}?{Handle}.{expression}:{NoScriptReply}");

    /// <summary>
    /// True means only that the expression reached the web view, not that the script inside it did
    /// what was asked.
    /// </summary>
    private bool Run(string javaScript)
    {
        // Any link in this chain can be missing, for example before the UI system exists; then
        // nothing runs and the caller gets false.
        var webView = GameSingleton.Existing<ReduxUISystem>()?.GetWebUILayer()?.canvasWebViewPrefab?.WebView;
        if (webView == null) return false;
        try
        {
            webView.ExecuteJavaScript(javaScript, null);
            return true;
        }
        catch (Exception exception)
        {
            // The flag is never reset, so only the first failure in the mod's lifetime reaches the
            // log.
            if (!_hasReportedRunFailure)
                _log("could not run the Machines window script in the web UI (reported once): " + exception.Message);
            _hasReportedRunFailure = true;
            return false;
        }
    }

    private string Script()
    {
        // A missing resource throws here, and Install does not catch it, so the exception reaches
        // the command handler that called it.
        if (_script is not null) return _script;
        using Stream stream = typeof(OverviewPage).Assembly.GetManifestResourceStream(ScriptResource)
            ?? throw new InvalidOperationException(ScriptResource + " is not embedded");
        using StreamReader reader = new(stream);
        return _script = reader.ReadToEnd();
    }
}
