/*
 * Maps each machine kind to a short key and back through one shared table, so both directions stay
 * in agreement.
 */
using System;

namespace MachineSpeed.Core;

/// <summary>The key a kind is shown under, and back again.</summary>
public static class MachineKinds
{
    /// <summary>
    /// Each kind needs exactly one entry: a kind left out makes Key throw, and with a repeated key
    /// TryParse returns the first kind listed.
    /// </summary>
    private static readonly (MachineKind Kind, string Key)[] Keys =
    {
        (MachineKind.Shredder, "shredder"),
        (MachineKind.RationPress, "press"),
        (MachineKind.DyeVat, "dye"),
        (MachineKind.Brewing, "brew"),
        (MachineKind.Cooking, "cook"),
        (MachineKind.Drone, "drone"),
        (MachineKind.Generator, "generator"),
        (MachineKind.Compost, "compost"),
        (MachineKind.Plants, "plants")
    };

    public static string Key(MachineKind kind)
    {
        foreach (var (machine, key) in Keys)
        {
            if (machine == kind) return key;
        }
        // Reached only for a kind missing from the table.
        throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
    }

    public static bool TryParse(string key, out MachineKind kind)
    {
        foreach (var (machine, name) in Keys)
        {
            // The match is exact and case-sensitive, so "Press" does not parse.
            if (name != key) continue;
            kind = machine;
            return true;
        }
        // An out parameter must be assigned even on failure.
        kind = default;
        return false;
    }
}
