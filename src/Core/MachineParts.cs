/*
 * The machine parts a furniture carries, as flags, so one bench with several parts can be told
 * apart by MachinePartsOrder.
 */
namespace MachineSpeed.Core;

/// <summary>What a furniture can do.</summary>
[Flags]
public enum MachineParts
{
    None = 0,
    Drone = 1 << 0,
    CompostBin = 1 << 1,
    Shredder = 1 << 2,
    RationPress = 1 << 3,
    DyeVat = 1 << 4,
    Brewing = 1 << 5,
    Cooking = 1 << 6,
    Generator = 1 << 7,
    Plant = 1 << 8,

    /// <summary>The bits a fuel heater carries: its fuel part is the generator's.</summary>
    Heater = Generator,
}
