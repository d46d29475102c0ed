/*
 * Walks count indexed places in slices: Start resets, each Advance visits the next indices, and
 * the visitor reports back through Add, AddGrowing and AddReady. Rows then returns the machine
 * rows plus at most one summary row for all plants. Start must come before Advance, and it
 * discards the previous scan's rows. Plants are counted rather than listed, so the summary holds
 * totals and the soonest time.
 */
using System;
using System.Collections.Generic;

namespace MachineSpeed.Core;

// A whole home counted clears spread over many frames, so nobody waits on
// it. It stops the moment there is something to show.
public sealed class HomeScan
{
    readonly List<MachineRow> _rows = new();
    /// <summary>
    /// _next is the next index to visit, and it never passes _count.
    /// </summary>
    int _count, _next, _growing, _ready;
    int? _soonest;

    public bool IsDone => _next >= _count;

    public void Start(int count)
    {
        _rows.Clear();
        _count = Math.Max(0, count); _next = 0;
        _growing = 0; _ready = 0; _soonest = null;
    }

    // Visit up to the limit. Stops early once the visitor's work is done
    // (so it reports whether it should say so). Returns whether the whole
    // home is now counted.
    public bool Advance(int most, Action<int> visit, Func<bool> isSpent)
    {
        for (int stepped = 0; stepped < most && _next < _count; stepped++)
        {
            visit(_next++);
            // isSpent is checked after a visit, so the index just visited counts as done and the
            // next Advance resumes after it.
            if (isSpent()) break;
        }
        return IsDone;
    }

    public void Add(MachineRow row) => _rows.Add(row);

    // Plants are counted, not listed: one summary row says how many grow,
    // how many are ready and the soonest one's time.
    public void AddGrowing(int remainSeconds)
    {
        _growing++;
        // Keeps the smallest time, with negatives read as 0; for example, 30, then 10, then -5
        // leaves 0.
        _soonest = _soonest is int kept ? Math.Min(kept, Math.Max(0, remainSeconds)) : Math.Max(0, remainSeconds);
    }

    public void AddReady() => _ready++;

    public IReadOnlyList<MachineRow> Rows()
    {
        var rows = new List<MachineRow>(_rows.Count + 1);
        rows.AddRange(_rows);
        if (_growing + _ready > 0)
        {
            // Any ready plant makes the summary Finished with no time; otherwise it is Running and
            // carries the soonest time, under id 0 and an empty name.
            var state = _ready > 0 ? MachineState.Finished : MachineState.Running;
            rows.Add(new(MachineKind.Plants, 0, "", new Contents.Plants(_growing, _ready),
                state, state == MachineState.Running ? _soonest : null,
                CanRush: false,
                Icon: MachineIcons.KindIcon(MachineKind.Plants)));
        }
        return rows;
    }
}
