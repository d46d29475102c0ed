/*
 * Names the four results of a rush attempt as cases nested in one abstract record. Because only
 * those nested cases can derive from it, a switch over them covers every outcome.
 */
using System.Diagnostics.CodeAnalysis;

namespace MachineSpeed.Core;

/// <summary>
/// The outcome of trying to rush a machine's wait. A closed set that the Machines window switches on to decide
/// what to label the button — and whether the purchase is enabled at all.
///
/// A closed set rather than a bool, because three of the outcomes say something a caller must not
/// conflate: "done" is not "can't afford it" is not "can't rush that".
/// </summary>
public abstract record RushOutcome {
    /// <summary>
    /// This is private, so no type outside this record can derive from it and add a fifth outcome.
    /// </summary>
    private RushOutcome() { }

    /// <summary>It was immediate: the wait is gone and the machine finishes this frame.</summary>
    public sealed record Rushed(string Name, int Cost) : RushOutcome;

    /// <summary>Countable, but the wallet does not have <see cref="Cost"/> points.</summary>
    public sealed record TooFew(int Cost, int Points) : RushOutcome;

    /// <summary>Idle, so there is nothing to rush.</summary>
    public sealed record NotRushable : RushOutcome;

    /// <summary>The rush could not be carried out.</summary>
    public sealed record Failed : RushOutcome;
}
