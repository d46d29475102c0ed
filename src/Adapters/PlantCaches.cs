/*
 * Walks the world's furnitures and picks out each live plant that is still growing. For each one
 * it recomputes the growth time with the game's own calculation, and when the cached value is
 * stale it moves the plant's start so the growth already made carries over, then refreshes the
 * plant's head bar and HUD entry. A map from instance id to the speed each plant was last checked
 * at stops repeat work on later calls, and Forget clears it between battles.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// Puts growing plants on the current growth time, which the game caches per plant.
internal static class PlantCaches
{
    /// <summary>
    /// The first resync note goes only to the log file, through FirstUse.
    /// </summary>
    public static void UseLog(SpeedLog log) => _first = new FirstUse(log.WriteFileOnly);

    /// Per-instance plant checks from the last battle, which the next one's ids can
    /// collide with.
    public static void Forget() => CheckedAtSpeed.Clear();

    /// Each plant is checked once per speed: the speed it was last checked at, by
    /// instance id.
    private static readonly Dictionary<long, float> CheckedAtSpeed = [];
    private static FirstUse _first = FirstUse.Silent;

    public static void Resync(BattleLogicWorld world, Speed speed)
    {
        ConfigManager? configs = GameSingleton.Existing<ConfigManager>();
        var furnitures = world._AgentManager?.GetAllFurnitures();
        if (configs is null || furnitures is null) return;
        for (int i = 0; i < furnitures.Count; i++)
        {
            Furniture? furniture = furnitures[i];
            if (furniture is null || furniture._IsDead_k__BackingField) continue;
            if ((FurnitureParts.Of(furniture) & MachineParts.Plant) == 0) continue;
            long id = furniture._InstanceId_k__BackingField;
            // Tested before the component lookup, so a plant already checked at this speed costs
            // only a dictionary read.
            if (IsChecked(id, speed)) continue;
            PlantComponent? plant = AgentTools.GetAgentComponent<PlantComponent>(furniture);
            // Plants that are not growing are not recorded, so they are looked at again on every
            // call.
            if (plant is null || plant.State != PlantState.Growing) continue;
            // Recorded before the resync, so a plant found not stale, or whose config lookup
            // fails, is not tried again at this speed.
            CheckedAtSpeed[id] = speed.Value;
            Resync(plant, configs);
        }
    }

    private static bool IsChecked(long id, Speed speed) =>
        CheckedAtSpeed.TryGetValue(id, out float at) && at == speed.Value;

    private static void Resync(PlantComponent plant, ConfigManager configs)
    {
        Config_Plant? config = configs.Get_Config_Plant(plant.PlantConfigId);
        var tables = configs._Config_FurniturePlant_Dict;
        if (config is null || tables is null ||
            !tables.TryGetValue(plant.FurniturePlantConfigId, out Config_FurniturePlant? table) || table is null)
            return;

        // The game's own measure of the growth time, compared with the cached one.
        float was = plant._cachedActualGrowthTime;
        float now = plant.CalcActualGrowthTime(config, table, -1f);
        if (!PlantResync.IsStale(was, now)) return;

        int totalSeconds = plant.GetCurrentTotalSeconds();
        int start = plant.PlantStartTotalSeconds;
        // The cached time is replaced right after the start moves, so the next comparison is made
        // against the new value.
        plant.PlantStartTotalSeconds = PlantResync.NewStart(totalSeconds, start, was, now);
        plant._cachedActualGrowthTime = now;
        plant.NotifyHeadBarRestore();
        plant.NotifyHudPlantAddOrUpdate();
        if (_first.IsPending)
            _first.Note($"first plant put on the current growth time: {was:0} -> {now:0}");
    }
}
