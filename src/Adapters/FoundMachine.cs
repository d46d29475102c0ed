/*
 * One machine MachineReader.Find located: the world and furniture it lives in, its row, and the
 * game's total seconds when it was read.
 */
using GameCore.HotUpdate.Battle.Logic;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>A machine found for a Rush or a Collect.</summary>
internal sealed record FoundMachine(BattleLogicWorld World, Furniture Furniture, MachineRow Row, int NowSeconds);
