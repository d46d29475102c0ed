/*
 * The Machines/Preset choices: each machine's own speed, or one speed for all.
 */
namespace MachineSpeed.Core;

/// <summary>Sets every machine speed at once; Custom reads each machine's own.</summary>
public enum Preset
{
    Custom,
    Vanilla,
    Relaxed,
    Fast,
    Instant,
}
