namespace MachineSpeed.Core;

/// <summary>
/// A row's two clock readings: <see cref="Main"/> is the reading the player
/// put first, and <see cref="Other"/> is the second one, or null where only
/// the remaining time applies.
/// </summary>
/// <param name="Main">The reading the player put first.</param>
/// <param name="Other">The other reading, or null.</param>
public readonly record struct RowClock(TimeText Main, TimeText? Other);
