/*
 * Keeps the fixed start of hook-failure messages and matches it with an ordinal, case-sensitive
 * prefix test.
 */
namespace MachineSpeed.Core;

// One place owns the words a failed hook has, so what the airlock alert
// checks can never be reworded away from what Harmony says.
public static class HookFailure
{
    public const string Prefix = "could not hook";

    // Does this failure belong to the airlock, which the alert is for?
    public static bool Is(string message) => message.StartsWith(Prefix, System.StringComparison.Ordinal);
}
