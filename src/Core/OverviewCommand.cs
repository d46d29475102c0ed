/*
 * Decodes text messages from the web page into a closed set of command records. IsOurs screens for
 * the shared prefix. Parse strips the prefix and treats a "diag|" body as free text. Any other
 * body is split on '|' and matched on both its head and its part count. Anything unrecognised or
 * malformed yields null, so callers must handle null.
 */
using System;
using System.Globalization;

namespace MachineSpeed.Core;

/// <summary>
/// Messages arriving from the HTML chrome. Every interaction is encoded
/// as a line of this protocol and decoded here before it touches the game.
/// </summary>
public abstract record OverviewCommand
{
    public const string Prefix = "slmod|machinespeed|";

    /// <summary>
    /// The private constructor means only the nested records below can derive, so these eight cases
    /// are the whole set.
    /// </summary>
    private OverviewCommand() { }

    public sealed record Toggle : OverviewCommand;
    public sealed record Close : OverviewCommand;
    public sealed record Ready : OverviewCommand;
    public sealed record NoScript : OverviewCommand;
    public sealed record TimerNoScript : OverviewCommand;
    public sealed record Note(string Text) : OverviewCommand;
    public sealed record Rush(MachineKind Kind, long Id) : OverviewCommand;
    public sealed record Collect(MachineKind Kind, long Id) : OverviewCommand;

    public static bool IsOurs(string message) => message is not null && message.StartsWith(Prefix, StringComparison.Ordinal);

    /// <summary>
    /// Returns null for a message that is not ours or that looks like ours but is malformed.
    /// </summary>
    public static OverviewCommand? Parse(string? message)
    {
        if (message is null || !IsOurs(message)) return null;
        // A message that is exactly the prefix leaves an empty body, which splits to one empty
        // part and returns null.
        var body = message.Substring(Prefix.Length);

        // Diagnostics are free-form after "diag|", unlike every other command head.
        if (body.StartsWith("diag|", StringComparison.Ordinal))
            return new Note(body.Substring("diag|".Length));

        // Split keeps empty fields, so "toggle|" gives two parts and falls through to null.
        var parts = body.Split('|');
        // For "rush|k|-12", both the kind and the signed id must parse. Whitespace or separators
        // in the id, or a fourth part, return null.
        return (parts[0], parts.Length) switch
        {
            ("toggle", 1) => new Toggle(),
            ("close", 1) => new Close(),
            ("ready", 1) => new Ready(),
            ("noscript", 1) => new NoScript(),
            ("timernoscript", 1) => new TimerNoScript(),
            ("rush", 3) when MachineKinds.TryParse(parts[1], out var k) && long.TryParse(parts[2], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var id) => new Rush(k, id),
            ("collect", 3) when MachineKinds.TryParse(parts[1], out var k) && long.TryParse(parts[2], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var id) => new Collect(k, id),
            _ => null,
        };
    }
}
