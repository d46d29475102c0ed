/*
 * Sets the compost speed in HourJobs and logs it, while Apply gives CompostJob its log.
 */
using GameCore.HotUpdate.Battle.Logic;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Sets the speed compost bins are moved along at.
/// </summary>
internal static class CompostPatch
{
    private static SpeedLog? _log;

    public static void Apply(SpeedLog log)
    {
        _log = log;
        CompostJob.UseLog(log);
    }

    public static void Use(Speed speed)
    {
        HourJobs.UseCompost(speed);
        // Uses the 0.## format, so 2.5 logs as x2.5 and 3 as x3.
        _log?.Write(speed.IsGamePace
            ? "compost bins left at the game's pace"
            : $"compost bins x{speed.Value:0.##}");
    }
}
