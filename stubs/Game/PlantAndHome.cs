/*
 * Stand-in for the game's plant, robot, powered fridge and defense device. A plant keeps the
 * growth time the game works out when it is sown and is ripe once that time has passed; a harvest
 * rolls its yield and delivers the crops, then the seeds. A robot charges at a rate its modules
 * give; food in the fridge spoils at the fridge's cold rate with the survivor's talent; an attack
 * wears the defense device by a fixed amount.
 */
using System.Runtime.CompilerServices;
using GameCore.HotUpdate.Battle.Show;
using Il2CppGeneric = Il2CppSystem.Collections.Generic;

namespace GameCore.HotUpdate.Battle.Logic;

public sealed class PlantComponent : BaseAgentComponent
{
    public PlantState State;
    public int PlantConfigId;
    public int FurniturePlantConfigId;
    public int PlantStartTotalSeconds;
    public float _cachedActualGrowthTime;

    /// <summary>The growth time in game seconds the config and the planter give.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public float CalcActualGrowthTime(Config_Plant config, Config_FurniturePlant table, float extraRatio) =>
        config.GrowthHours * 3600f * table.GrowthRatio * (extraRatio > 0 ? extraRatio : 1f);

    public int GetCurrentTotalSeconds() => BattleLogicWorld.Now;

    public int GetRemainSeconds() =>
        (int)Math.Max(0, _cachedActualGrowthTime - (GetCurrentTotalSeconds() - PlantStartTotalSeconds));

    /// <summary>The Sow button.</summary>
    public bool Sow()
    {
        if (State != PlantState.None)
            return false;
        PlantConfigId = 3001;
        FurniturePlantConfigId = 4001;
        var configs = ConfigManager.Instance;
        _cachedActualGrowthTime = CalcActualGrowthTime(configs.Get_Config_Plant(PlantConfigId),
            configs._Config_FurniturePlant_Dict[FurniturePlantConfigId], -1f);
        PlantStartTotalSeconds = GetCurrentTotalSeconds();
        State = PlantState.Growing;
        NotifyHeadBarRestore();
        Console.WriteLine($"{Owner.Label} sown, grows for {_cachedActualGrowthTime / 3600:0.##} h");
        return true;
    }

    /// <summary>Tells the head bar over the plant its growth again.</summary>
    public void NotifyHeadBarRestore() =>
        BattleShowWorld.Instance.HeadBarOf(Owner.ShowInstanceId)?.Restore(PlantStartTotalSeconds, _cachedActualGrowthTime);

    public void NotifyHudPlantAddOrUpdate() =>
        Console.WriteLine($"hud: {Owner.Label} ripe in {GetRemainSeconds() / 60} min");

    internal override void Tick(float gameSeconds)
    {
        if (State != PlantState.Growing || GetCurrentTotalSeconds() - PlantStartTotalSeconds < _cachedActualGrowthTime)
            return;
        State = PlantState.Maturing;
        Console.WriteLine($"{Owner.Label} is ripe");
    }

    public override string Describe() => State switch
    {
        PlantState.Growing => $"growing, {GetRemainSeconds()} s left",
        PlantState.Maturing => "ripe",
        _ => "empty",
    };
}

public sealed class PlantHarvestYield
{
    public Il2CppGeneric.Dictionary<int, int> Results = new();
    public Il2CppGeneric.Dictionary<int, int> SeedResults = new();
    public Config_Plant Plant;
}

public sealed class AE_HarvestPlant
{
    /// <summary>Harvests a ripe plant, which is then empty again.</summary>
    public bool Execute(PlantComponent plant)
    {
        if (plant.State != PlantState.Maturing)
            return false;
        RollYield(new PlantHarvestYield { Plant = ConfigManager.Instance.Get_Config_Plant(plant.PlantConfigId) });
        plant.State = PlantState.None;
        return true;
    }

    /// <summary>Rolls what the harvest gives and delivers it: the crops, then the seeds.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RollYield(PlantHarvestYield harvest)
    {
        var config = harvest.Plant;
        harvest.Results[config.CropItemId] = config.CropCount;
        harvest.SeedResults[config.SeedItemId] = config.SeedCount;
        DeliverAll(harvest.Results);
        DeliverAll(harvest.SeedResults);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DeliverAll(Il2CppGeneric.Dictionary<int, int> items)
    {
        foreach (var pair in items)
            Console.WriteLine($"harvest gave {pair.Value} x {ConfigManager.Instance.NameOf(pair.Key)}");
    }
}

public sealed class RobotComponent : BaseAgentComponent
{
    public int Modules = 1;
    public float ChargeRate;
    public float Charge = 20;

    /// <summary>Works out the charge rate, in percent per game hour, from the modules.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RecalcModules() => ChargeRate = 10 + 5 * Modules;

    internal override void Tick(float gameSeconds) => Charge = Math.Min(100, Charge + ChargeRate * gameSeconds / 3600);

    public override string Describe() => $"{Modules} modules, charge {Charge:0.0}%, {ChargeRate:0.##}% an hour";
}

public sealed class FridgeComponent : BaseAgentComponent
{
    /// <summary>Freshness food loses an hour outside a fridge, in percent.</summary>
    public const float SpoilPerHour = 2f;

    public float ColdRate = 0.5f;
    public readonly List<(string Food, double Freshness)> Foods = new() { ("Milk", 100d) };

    /// <summary>How fast food spoils in it against outside, with the survivor's talent.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetFoodRotRate(float talentRatio) =>
        talentRatio > 0 && ColdRate < 1 ? Math.Max(0.1f, (1 - talentRatio) * ColdRate) : ColdRate;

    internal override void Tick(float gameSeconds)
    {
        var talent = BattleLogicWorld.Instance._AgentManager.GetLeadingRole().FridgeTalentRatio;
        var loss = SpoilPerHour * GetFoodRotRate(talent) * gameSeconds / 3600;
        for (var i = 0; i < Foods.Count; i++)
            Foods[i] = (Foods[i].Food, Math.Max(0, Foods[i].Freshness - loss));
    }

    public override string Describe() =>
        string.Join(", ", Foods.Select(f => $"{f.Food} {f.Freshness:0.000}% fresh"));
}

public sealed class DefenseComponent : BaseAgentComponent
{
    public const int HitWear = 5;

    public int Durability = 100;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoseDurability(int amount)
    {
        Durability = Math.Max(0, Durability - amount);
        Console.WriteLine($"{Owner.Label} durability {Durability} (lost {amount})");
    }

    public override string Describe() => $"durability {Durability}";
}
