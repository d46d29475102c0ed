/*
 * Models a read as one of three closed cases; the private constructor stops any subclass outside
 * the nested records.
 */
using System.Collections.Generic;

namespace MachineSpeed.Core;

/// <summary>Every shape the read can come back in.</summary>
public abstract record MachineRead
{
    private MachineRead()
    {
    }

    public sealed record NoGame : MachineRead;
    public sealed record Away : MachineRead;
    public sealed record Home(IReadOnlyList<MachineRow> Rows, int? Points) : MachineRead;
}
