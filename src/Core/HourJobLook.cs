/*
 * True only when parts shares at least one bit with needed and the machine is not already tracked.
 */
namespace MachineSpeed.Core;

// The bench's own flag says whether it holds such a run at all, and one it
// already holds can be left to move in the tracker; only a newly listed
// one gets the look.
public static class HourJobLook
{
    public static bool ShouldLook(MachineParts parts, MachineParts needed, bool isTracked)
        => (parts & needed) != 0 && !isTracked;
}
