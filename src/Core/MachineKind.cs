/*
 * The kinds of machine the add-on speeds up and lists, in the order of the MachineKinds table.
 */
namespace MachineSpeed.Core;

/// <summary>What a machine is; also the order rows of equal state sort in.</summary>
public enum MachineKind
{
    Shredder,
    RationPress,
    DyeVat,
    Brewing,
    Cooking,
    Drone,
    Generator,
    Compost,
    Plants,
}
