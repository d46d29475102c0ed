/*
 * Keeps the fixed start of hook-failure messages and matches it with an ordinal, case-sensitive
 * prefix test.
 */
namespace MachineSpeed.Core;

// One place owns the words a failed hook's log line starts with, so a check
// for them can never be reworded away from what the hooks write.
public static class HookFailure
{
    public const string Prefix = "could not hook";

    // Does this line tell of a hook that could not go in?
    public static bool Is(string message) => message.StartsWith(Prefix, System.StringComparison.Ordinal);
}
