/*
 * True only when parts shares at least one bit with needed and the machine is not already tracked.
 */
namespace MachineSpeed.Core;

// The furniture's own parts say whether it can hold such a job at all, and
// one already tracked can be left to move in HourJobs; only a newly listed
// one gets the look.
public static class HourJobLook
{
    public static bool ShouldLook(MachineParts parts, MachineParts needed, bool isTracked)
        => (parts & needed) != 0 && !isTracked;
}
