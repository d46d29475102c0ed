/*
 * What a finish note tells: a run that finished, or a generator that ran dry mid-run.
 */
namespace MachineSpeed.Core;

/// <summary>The news a DoneWatch note carries.</summary>
public enum DoneWhat
{
    Finished,
    OutOfFuel,
}
