/*
 * Compares each scan's machine rows with the state each machine had on the previous call, and
 * returns notes only for a finished run or for fuel running out mid-run. See must be given the
 * whole list every time, because any machine absent from a call is forgotten and its kind and id
 * start fresh later. A machine's first appearance only records its state and never produces a
 * note. Forget clears every remembered state, so the next See only records.
 */
using System.Collections.Generic;

namespace MachineSpeed.Core;

// Rust pings when a run finishes or a fuel tank runs dry.
public sealed class DoneWatch
{
    readonly Dictionary<(MachineKind, long), MachineState> _lastStates = new();
    /// <summary>
    /// Keys met during the current See call, emptied at its end; it also means a repeated key in
    /// one list is handled only once.
    /// </summary>
    readonly HashSet<(MachineKind, long)> _seen = new();
    readonly List<(MachineKind, long)> _gone = new();

    // These new rows are the ones there was just word of. Loaded
    // from another screen is not new, so it shares no word.
    public IReadOnlyList<DoneNote> See(IReadOnlyList<MachineRow> rows)
    {
        List<DoneNote> made = null;
        foreach (var row in rows)
        {
            var key = (row.Kind, row.Id);
            // A second row with the same kind and id in one list is skipped, so only the first is
            // compared and stored.
            if (!_seen.Add(key)) continue;
            // "Running on first sight" does not mean "newly started": a
            // machine listed for the first time may be an old run moving
            // on, not new work.
            if (_lastStates.TryGetValue(key, out var last) && Note(row, last) is { } why)
                (made ??= new()).Add(new(row, why));
            _lastStates[key] = row.State;
        }

        // Drop the machines that were unplugged, so an id built later
        // does not inherit their standing.
        foreach (var key in _lastStates.Keys)
            if (!_seen.Contains(key)) _gone.Add(key);
        // Removal goes through _gone because removing from the dictionary while enumerating its
        // Keys would throw.
        foreach (var key in _gone) _lastStates.Remove(key);
        _gone.Clear();
        _seen.Clear();
        return made ?? (IReadOnlyList<DoneNote>)System.Array.Empty<DoneNote>();
    }

    public void Forget() => _lastStates.Clear();

    // Only a finished run, or fuel running out mid-run, is news. Compost
    // and plants never give word here.
    static DoneWhat? Note(MachineRow row, MachineState last)
    {
        // Example: Running then OutOfFuel gives OutOfFuel, while Finished then OutOfFuel gives
        // nothing, since only Running counts as mid-run.
        if (row.Kind is MachineKind.Compost or MachineKind.Plants ||
            row.State == last) return null;
        return row.State switch
        {
            MachineState.Finished => DoneWhat.Finished,
            MachineState.OutOfFuel when
                last is MachineState.Running => DoneWhat.OutOfFuel,
            _ => null,
        };
    }
}
