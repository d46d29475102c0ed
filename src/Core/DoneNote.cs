namespace MachineSpeed.Core;

/// <summary>A machine row together with what it has done.</summary>
public sealed record DoneNote(MachineRow Row, DoneWhat What);
