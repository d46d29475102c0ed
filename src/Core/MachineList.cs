/*
 * Sorts machine rows into groups by state and orders them for display: finished and out-of-fuel
 * first, then running, paused and idle. Group and Count share one state-to-group mapping, while
 * Ordered uses Rank, so a new state must be added to both. Within running rows, the shortest
 * remaining time comes first and a missing time sorts after every known one. Rows in other states
 * tie at 0 there and fall through to kind, name and id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MachineSpeed.Core;

/// <summary>Where a row sits, and what order the rows come out in.</summary>
public static class MachineList
{
    /// <summary>
    /// A state not listed here lands in Idle, while Rank throws for it.
    /// </summary>
    public static MachineGroup Group(MachineRow row) => row.State switch
    {
        MachineState.Running or MachineState.Paused => MachineGroup.Working,
        MachineState.OutOfFuel or MachineState.Finished => MachineGroup.Needs,
        MachineState.Idle => MachineGroup.Idle,
        _ => MachineGroup.Idle
    };

    /// <summary>
    /// Calls Group on each row, so an empty list gives 0.
    /// </summary>
    public static int Count(IReadOnlyList<MachineRow> rows, MachineGroup group)
    {
        var n = 0;
        for (var i = 0; i < rows.Count; i++)
        {
            if (Group(rows[i]) == group) n++;
        }
        return n;
    }

    /// <summary>Needs you first, longest work next, the ones to start last.</summary>
    public static IReadOnlyList<MachineRow> Ordered(IEnumerable<MachineRow> rows) =>
        rows.OrderBy(row => Rank(row.State))
            .ThenBy(row => row.State == MachineState.Running ? row.RemainSeconds ?? double.MaxValue : 0)
            .ThenBy(row => row.Kind)
            .ThenBy(row => row.Name, StringComparer.Ordinal)
            .ThenBy(row => row.Id)
            .ToList();

    /// <summary>
    /// Lower ranks sort first; an unknown state throws inside Ordered, because ToList runs the sort
    /// at once.
    /// </summary>
    private static int Rank(MachineState state)
    {
        return state switch
        {
            MachineState.Finished => 0,
            MachineState.OutOfFuel => 1,
            MachineState.Running => 2,
            MachineState.Paused => 3,
            MachineState.Idle => 4,
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
        };
    }
}
