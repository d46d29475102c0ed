/*
 * One machine that HourJobs moves along at the chosen speed: a brew, a dye order or a compost bin.
 */
namespace MachineSpeed.Adapters;

/// <summary>A job stepped on every tick of HourJobs.</summary>
internal interface IHourJob
{
    /// <summary>Moves the job on to now; false once it is over and can be dropped.</summary>
    bool Step(int nowSeconds);

    /// <summary>Sped-up seconds not yet making a whole game hour.</summary>
    double CarrySeconds { get; }
}
