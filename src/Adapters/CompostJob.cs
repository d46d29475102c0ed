/*
 * Moves one compost bin's food along at the chosen speed. FindBins, run by HourJobs while compost
 * is faster than the game's pace, tracks each bin under "compost". Each step SpedUpClock gives the
 * extra game hours the speed has put on; the food in the bin is moved that many hours into its
 * life, and the game's own ItemManager.CheckAndProcessRot then rots what is due into compost, so
 * CompostOutput scales what it makes too.
 */
using System;
using System.Collections.Generic;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// A compost bin at the chosen speed.
/// </summary>
internal sealed class CompostJob(Furniture bin, Func<Speed> speed) : IHourJob
{
    private static FirstUse _first = FirstUse.Silent;

    private readonly SpedUpClock _clock = new();

    public double CarrySeconds => _clock.CarrySeconds;

    public static void UseLog(SpeedLog log) => _first = new FirstUse(log.WriteFileOnly);

    /// <summary>
    /// Tracks every live compost bin of the world not tracked yet.
    /// </summary>
    public static void FindBins(BattleLogicWorld world, Func<Speed> speed)
    {
        var furnitures = world._AgentManager?.GetAllFurnitures();
        for (var i = 0; furnitures != null && i < furnitures.Count; i++)
        {
            var furniture = furnitures[i];
            if (furniture is null || furniture._IsDead_k__BackingField
                || !HourJobLook.ShouldLook(FurnitureParts.Of(furniture), MachineParts.CompostBin,
                    HourJobs.IsTracked("compost", furniture._InstanceId_k__BackingField)))
                continue;
            HourJobs.Add("compost", furniture._InstanceId_k__BackingField, new CompostJob(furniture, speed));
        }
    }

    public bool Step(int nowSeconds)
    {
        if (bin._IsDead_k__BackingField)
            return false;
        var extra = _clock.ExtraHours(nowSeconds, speed.Invoke());
        var items = GameSingleton.Existing<BattleLogicWorld>()?._ItemManager;
        var configs = GameSingleton.Existing<ConfigManager>();
        if (extra == 0 || items == null || configs == null)
            return true;

        // Copied first, because rotting takes food out of the bin and puts compost in.
        var food = new List<ItemData>();
        var held = items.GetItemDataList(bin._InstanceId_k__BackingField);
        for (var i = 0; held != null && i < held.Count; i++)
            food.Add(held[i]);
        var hour = nowSeconds / 3600;
        foreach (var item in food)
        {
            if (configs.Get_Config_Item(item.ConfigId) is not { Life: > 0 } config)
                continue;
            // E.g. food put in at hour 10 with 3 extra hours counts as put in at hour 7.
            item._CreateHour_k__BackingField -= extra;
            var isRotted = items.CheckAndProcessRot(item, config, hour);
            if (isRotted && _first.IsPending)
                _first.Note($"first compost moved along: {extra}h ahead at hour {hour}");
        }
        return true;
    }
}
