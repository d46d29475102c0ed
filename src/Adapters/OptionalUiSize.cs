/*
 * Binds the Interface/UiScale percentage and passes each value, through OptionalLive, to the
 * Toolkit's ModUiSize under this mod's name. Set calls the Toolkit only when it is installed. A
 * value of 0 or less is held back until a positive value has been sent once, so that a later
 * return to 0 still reaches the Toolkit. The first missing-symbol or InvalidOperationException
 * failure turns the setting off for the rest of the session.
 */
using System;
using System.Runtime.CompilerServices;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace MachineSpeed.Adapters;

// ModUiSize needs Exiled's Toolkit 0.11.0 or newer, and the symbol may be missing on an older install.
internal static class OptionalUiSize
{
    // The name this mod's size is set under in the Toolkit.
    public const string Mod = "MachineSpeed";

    private static readonly Lazy<ManualLogSource> Log = new(
        () => Logger.CreateLogSource(typeof(OptionalUiSize).Assembly.GetName().Name ?? "UiSize"));

    /// <summary>
    /// Set after the first failure and never cleared, so every later change returns at once.
    /// </summary>
    private static bool _isUnavailable;
    /// <summary>
    /// True after the first successful send; from then on 0 is passed on as well.
    /// </summary>
    private static bool _hasSent;

    public static void Bind(ConfigFile config)
        => OptionalLive.Watch(config.Bind("Interface", "UiScale", 0,
            new ConfigDescription(
                "How big Machine Speed's own windows, panels and messages are drawn, in percent, from 75 to 200. At 0 they follow the UI size set in Exiled's Toolkit (its UiScale). Needs Exiled's Toolkit 0.11.0 or newer.\n" +
                "Machine Speed 自己的窗口、面板和提示的显示大小（百分比），范围 75 到 200。设为 0 时跟随 Exiled's Toolkit 的界面大小设置（它的 UiScale）。需要 Exiled's Toolkit 0.11.0 或更新版本。",
                new AcceptableValueRange<int>(0, 200))), Set);

    private static void Set(int percent)
    {
        // && binds tighter than ||, so the last test is (percent <= 0 && !_hasSent). Example: 0 at
        // start returns here; 150 and then 0 both reach the Toolkit.
        if (_isUnavailable || !OptionalLive.IsToolkitInstalled || percent <= 0 && !_hasSent)
            return;

        try
        {
            SetWithToolkit(percent);
            _hasSent = true;
        }
        catch (Exception ex) when (ex is TypeLoadException or MissingMethodException
            or System.IO.FileNotFoundException or System.IO.FileLoadException
            or InvalidOperationException)
        {
            _isUnavailable = true;
            Log.Value.LogWarning(
                "UiScale under Interface needs Exiled's Toolkit 0.11.0 or newer, so it does nothing: " +
                ex.Message);
        }
    }

    /// <summary>
    /// Kept out of line so that a missing ModUiSize fails inside Set's try, not when Set is
    /// compiled.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void SetWithToolkit(int percent)
        => ExiledToolkit.ModUiSize.Set(Mod, percent);
}
