/*
 * Two value records of optional times, where null marks a missing value.
 */
namespace MachineSpeed.Core;

public readonly record struct BrewTimes(double? Preview, double? Remain);

public readonly record struct DyeTimes(
    double? PerBucket,
    double? Preview,
    double? BucketRemain,
    double? TotalRemain);
