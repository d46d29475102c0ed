/*
 * Maps a parts flags value to a single kind by testing bits in a fixed priority, with Drone first
 * and Plant last. It returns null when none of the tested bits is set.
 */
namespace MachineSpeed.Core;

// When one workbench carries several machines, this order decides which
// one it is listed as.
public static class MachinePartsOrder
{
    public static MachineKind? KindOf(MachineParts parts)
        => (parts & MachineParts.Drone) != 0 ? MachineKind.Drone
         : (parts & MachineParts.CompostBin) != 0 ? MachineKind.Compost
         : (parts & MachineParts.Shredder) != 0 ? MachineKind.Shredder
         : (parts & MachineParts.RationPress) != 0 ? MachineKind.RationPress
         : (parts & MachineParts.DyeVat) != 0 ? MachineKind.DyeVat
         : (parts & MachineParts.Brewing) != 0 ? MachineKind.Brewing
         : (parts & MachineParts.Cooking) != 0 ? MachineKind.Cooking
         : (parts & MachineParts.Generator) != 0 ? MachineKind.Generator
         : (parts & MachineParts.Plant) != 0 ? MachineKind.Plants
         : null;

    /// <summary>
    /// Clears the Heater bits before running the same priority test.
    /// </summary>
    public static MachineKind? KindOfHeater(MachineParts parts)
        => KindOf(parts & ~MachineParts.Heater);
}
