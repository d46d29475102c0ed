/*
 * Decides whether a machine row is a finished stove or hot pot whose dish can be collected. It
 * also defines a closed set of three outcomes for that collection.
 */
namespace MachineSpeed.Core;

/// <summary>Which machines hand over a finished dish when it is collected.</summary>
public static class Collecting
{
    /// <summary>Whether the machine has finished and is a stove or a hot pot.</summary>
    public static bool Can(MachineRow row) =>
        row.State == MachineState.Finished && row.Kind is MachineKind.Cooking;
}

/// <summary>What came of collecting a finished dish.</summary>
public abstract record CollectOutcome
{
    /// <summary>
    /// The private constructor means only the nested records can derive from this type, so every
    /// outcome is one of the three below.
    /// </summary>
    private CollectOutcome() { }

    /// <summary>Queued under the given name.</summary>
    public sealed record Queued(string Name) : CollectOutcome;

    /// <summary>There was nothing ready to hand over.</summary>
    public sealed record NotReady : CollectOutcome;

    /// <summary>The handover was attempted and refused.</summary>
    public sealed record Failed : CollectOutcome;
}
