namespace MachineSpeed.Core;

/// <summary>
/// One tick's UI settings and reference time, gathered so the card list's
/// shaping takes them as a single argument.
/// </summary>
/// <param name="IsChinese">The chosen language.</param>
/// <param name="RushPointsPerHour">
/// The player's chosen survival points per game hour.
/// </param>
/// <param name="IsFinishClock">
/// Whether a work machine's clock pair reads with the finish time first.
/// </param>
/// <param name="NowSeconds">Total elapsed game time now.</param>
public readonly record struct ViewSettings(
    bool IsChinese, double RushPointsPerHour, bool IsFinishClock, long NowSeconds);
