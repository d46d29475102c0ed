/*
 * Reads the game's language setting without creating its SettingManager, giving "" or false when
 * none exists yet or the read throws.
 */
using System;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Language;

namespace MachineSpeed.Adapters;

internal static class GameLanguage
{
    /// <summary>
    /// The active language when the game has one, else "".
    /// </summary>
    public static string Key()
    {
        try
        {
            return GameSingleton.Existing<SettingManager>()?.GetLanguageKey() ?? "";
        }
        catch (Exception)
        {
            return "";
        }
    }

    public static bool IsChinese()
    {
        try
        {
            // The head bar finish clock passes this to OverviewTexts.HeadBarFinish.
            return GameSingleton.Existing<SettingManager>()?.IsChinese() ?? false;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
