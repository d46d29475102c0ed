/*
 * Names the three outcomes for a row's rush button; OverviewView switches on them to write a live
 * priced button, a priced button that cannot be pressed, or null.
 */
namespace MachineSpeed.Core;

/// <summary>The rush button as the page draws it: either a price, or no button at all.</summary>
/// <remarks>A closed set, spelled out as classes the compiler checks: adding a state means handling it.</remarks>
public abstract record RushPlan
{
    /// <summary>
    /// The private constructor means only the records nested here can derive, so a switch on these
    /// three covers every case.
    /// </summary>
    private RushPlan()
    {
    }

    /// <summary>Nothing a rush can improve, or no balance read yet: the button takes no place.</summary>
    public sealed record NotRushable : RushPlan;

    /// <summary>A rush the points can pay for: <paramref name="Cost"/> to do it, the button live.</summary>
    public sealed record Affordable(int Cost) : RushPlan;

    /// <summary>A rush with a price the player cannot pay: the price shows, with why.</summary>
    public sealed record TooFew(int Cost, int Points) : RushPlan;
}
