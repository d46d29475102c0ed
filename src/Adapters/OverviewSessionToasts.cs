/*
 * The part of OverviewSession that turns machines finished since the last home read into toasts.
 * Any other read, or a new world, forgets what was seen.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

internal sealed partial class OverviewSession
{
    /// A home read's machines that finished since the last one become toasts. Any other
    /// read, or a new world, forgets what was seen, so nothing loaded from another screen
    /// is news.
    private void WatchForDone(MachineRead read, bool isChinese)
    {
        if (read is not MachineRead.Home home)
        {
            _watch.Forget();
            return;
        }
        nint world = GameSingleton.Existing<BattleLogicWorld>()?.Pointer ?? IntPtr.Zero;
        if (world != _world)
        {
            _watch.Forget();
            _world = world;
        }
        foreach (DoneNote note in _watch.See(home.Rows))
        {
            if (_isToasting)
                _toasts.Show(note, isChinese);
        }
    }
}
