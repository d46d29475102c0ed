/*
 * Carries both language forms of one sentence and picks or formats by a language flag.
 */
using System.Globalization;

namespace MachineSpeed.Core;

/// <summary>
/// A player-facing sentence in both languages. The two forms are carried
/// together instead of hiding behind a translation table.
/// </summary>
public readonly record struct Phrase(string En, string Zh)
{
    public string Pick(bool isChinese) => isChinese ? Zh : En;

    /// <summary>
    /// Both forms need matching placeholders, because one argument list serves either.
    /// </summary>
    public string Say(bool isChinese, params object[] args) => string.Format(CultureInfo.InvariantCulture, Pick(isChinese), args);
}
