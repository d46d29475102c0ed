/*
 * What became of a number read from the settings: used as written, clamped into range, or
 * rejected for the game's own value.
 */
namespace MachineSpeed.Core;

/// <summary>How a configured value was taken, so the log can say why it differs.</summary>
public enum SpeedVerdict
{
    AsWritten,
    Clamped,
    Rejected,
}
