/*
 * The states a machine row can be in, as MachineList ranks them and OverviewTexts words them.
 */
namespace MachineSpeed.Core;

/// <summary>Where a machine stands: plants that grow are Running, ripe ones Finished.</summary>
public enum MachineState
{
    Running,
    Paused,
    Idle,
    Finished,
    OutOfFuel,
}
