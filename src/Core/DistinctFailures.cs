/*
 * Remembers each failure text so only its first occurrence counts as new.
 */
using System.Collections.Generic;

namespace MachineSpeed.Core;

public sealed class DistinctFailures
{
    private readonly HashSet<string> _seen = new();

    public bool IsNew(string failure)
    {
        return _seen.Add(failure);
    }
}
