/*
 * Sends a machine head bar's total and elapsed values to its view through the game's plant tip
 * notification, the same one plants use.
 */
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// Pushes the two numbers of a machine's head bar through the game's own plant tip
/// notification.
/// </summary>
internal static class GameHeadBar
{
    /// <summary>
    /// The head bar state the brew and dye hooks treat as running; in any other state they leave
    /// the bar to the game.
    /// </summary>
    public const int Running = 1;

    public static void Show(Furniture machine, HeadBar bar, string name)
    {
        EventDispatcherTools.NotifyInstance(machine.ShowInstanceId,
            EnumNotify_Plant.UpdateTipPlant, bar.Total, bar.Elapsed, 0, name);
    }
}
