namespace MachineSpeed.Core;

/// <summary>
/// A clock value with its word, carried as separate fields so the number and
/// the word can be painted differently.
/// </summary>
/// <param name="Value">The number, e.g. "14m".</param>
/// <param name="Word">The word, e.g. "left" or "done".</param>
public readonly record struct TimeText(string Value, string Word);
