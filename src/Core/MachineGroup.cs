/*
 * The three sections of the Machines window.
 */
namespace MachineSpeed.Core;

/// <summary>The section a row is listed under.</summary>
public enum MachineGroup
{
    Needs,
    Working,
    Idle,
}
