/*
 * The part of MachineReader that keeps its name caches to one world: UseWorld stamps them with the
 * config, the language and whether the world is the last one, and remembers the world.
 */
using BattleLogicWorld = GameCore.HotUpdate.Battle.Logic.BattleLogicWorld;
using ConfigManager = GameCore.HotUpdate.ConfigManager;

namespace MachineSpeed.Adapters;

internal sealed partial class MachineReader
{
    /// <summary>
    /// Keeps the three name caches to one world, config and language: their stamp changes with the
    /// config, the language and a world other than the last one, and a new stamp empties them.
    /// </summary>
    private void UseWorld(BattleLogicWorld world, ConfigManager config)
    {
        var stamp = (config.Pointer, GameLanguage.Key(), world.Pointer == _lastWorld);
        _looks.Use(stamp);
        _itemNames.Use(stamp);
        _products.Use(stamp);
        _lastWorld = world.Pointer;
    }
}
