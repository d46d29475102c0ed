using System;

namespace MachineSpeed.Core;

/// <summary>One machine, named and sorted before it reaches the screen.</summary>
public sealed record MachineRow(MachineKind Kind, long Id, string Name, Contents Contents,
                                MachineState State, double? RemainSeconds, bool CanRush,
                                double? TotalSeconds = null, string Icon = "")
{
    /// <summary>How far through the cook it is, null when the game gave no total.</summary>
    public double? Progress => State is MachineState.Running or MachineState.Paused
                               && RemainSeconds is { } remain && TotalSeconds is { } total && total > 0
                               && double.IsFinite(remain) && double.IsFinite(total)
        ? Math.Clamp(1 - remain / total, 0, 1)
        : null;
}
