/*
 * Stand-in for the game's world: the home it builds when a save loads (one machine of each kind,
 * a robot, a fridge and a turret), its clock, its managers, and the agents with their components.
 * Each frame the world moves its clock on and each component does its own plain work.
 */
using System.Runtime.CompilerServices;
using GameCore.HotUpdate.Battle.Show;
using Il2CppInterop.Runtime;
using UnityEngine;
using Il2CppGeneric = Il2CppSystem.Collections.Generic;

namespace GameCore.HotUpdate.Battle.Logic;

public sealed class BattleLogicWorld : BaseSingleton<BattleLogicWorld>
{
    public AgentManager _AgentManager;
    public GameTimeManager _GameTimeManager;
    public SurvivalResultsManager _SurvivalResultsManager;
    public TagManager _TagManager;
    public StrangerTradeActiveManager _StrangerTradeActiveManager;
    public PowerManager _PowerManager;
    public ItemManager _ItemManager;

    /// <summary>Starts the world of a save: day 0 at 8:00, at home.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Initialize(GameSaveData gameSave)
    {
        _GameTimeManager = new GameTimeManager();
        _AgentManager = new AgentManager();
        _SurvivalResultsManager = new SurvivalResultsManager();
        _TagManager = new TagManager();
        _StrangerTradeActiveManager = new StrangerTradeActiveManager();
        _PowerManager = new PowerManager();
        _ItemManager = new ItemManager();
        ExploreSearchStateManager.CurrentMapId = AgentManager.HomeMapId;
        var home = _AgentManager;
        home.Build("shredder", 1101, new ShredderComponent());
        home.Build("press", 1102, new CompressorComponent());
        home.Build("dye", 1103, new DyeComponent());
        home.Build("brew", 1104, new BrewComponent());
        home.Build("stove", 1105, new CookingComponent());
        home.Build("drone", 1106, new DroneTripComponent());
        home.Build("generator", 1107, new GeneratorFuelComponent());
        home.Build("compost", 1108);
        home.Build("plant", 1109, new PlantComponent());
        home.Build("robot", 1110, new RobotComponent()).Get<RobotComponent>().RecalcModules();
        home.Build("fridge", 1111, new FridgeComponent());
        home.Build("turret", 1112, new DefenseComponent());
        BattleShowWorld.Instance.Build(home);
        Console.WriteLine($"save loaded: day 0, 8:00, at home with {home.GetAllFurnitures().Count} machines");
    }

    /// <summary>One frame of the game's own work.</summary>
    public void Tick(float realSeconds)
    {
        var hour = _GameTimeManager.GetTotalSeconds() / 3600;
        var gameSeconds = Toolset.TimeScale * realSeconds;
        _GameTimeManager.Advance(gameSeconds);
        foreach (var furniture in _AgentManager.GetAllFurnitures())
            foreach (var pair in furniture.agentComponentDictionary)
                pair.Value.Tick(gameSeconds);
        if (_GameTimeManager.GetTotalSeconds() / 3600 != hour)
            _ItemManager.CheckRotInAllBags(_GameTimeManager.GetTotalSeconds() / 3600);
    }

    /// <summary>The survivor walks to a machine and takes its finished dish.</summary>
    public void PickupCookingProduct(long furnitureId, Vector3 spot)
    {
        var cooking = _AgentManager.FindById(furnitureId)?.Get<CookingComponent>();
        if (cooking is not { HasPendingProduct: true })
        {
            Console.WriteLine($"survivor walks to {spot} and finds nothing to take");
            return;
        }
        cooking.HasPendingProduct = false;
        Console.WriteLine($"survivor walks to {spot} and takes {cooking.PendingProductName} from the stove");
    }

    /// <summary>Game seconds since the save's first day began.</summary>
    internal static int Now => Instance._GameTimeManager.GetTotalSeconds();
}

public sealed class GameTimeManager
{
    private double _seconds = 8 * 3600;

    public WorldStateType WorldStateType = WorldStateType.Home;

    public int GetTotalSeconds() => (int)_seconds;

    internal void Advance(double seconds) => _seconds += seconds;
}

public sealed class LeadingRole
{
    /// <summary>The survivor's talent that slows spoiling in fridges.</summary>
    public float FridgeTalentRatio = 0.2f;
}

public sealed class AgentManager
{
    public const int HomeMapId = 1;

    private readonly Il2CppGeneric.List<Furniture> _furnitures = new();
    private readonly LeadingRole _role = new();
    private long _nextId = 100;

    public LeadingRole GetLeadingRole() => _role;

    public bool IsHomeMap(int mapId) => mapId == HomeMapId;

    public Il2CppGeneric.List<Furniture> GetAllFurnitures() => _furnitures;

    public Furniture FindById(long id) => _furnitures.FirstOrDefault(f => f._InstanceId_k__BackingField == id);

    /// <summary>The furniture the player calls by a name ("brew", "stove").</summary>
    public Furniture Find(string label) => _furnitures.FirstOrDefault(f => f.Label == label);

    internal Furniture Build(string label, int configId, params BaseAgentComponent[] components)
    {
        var furniture = new Furniture(++_nextId, configId, label);
        foreach (var component in components)
        {
            component.Owner = furniture;
            furniture.agentComponentDictionary[component.GetType().Name] = component;
        }
        _furnitures.Add(furniture);
        return furniture;
    }
}

public static class ExploreSearchStateManager
{
    internal static int CurrentMapId = AgentManager.HomeMapId;

    public static int GetCurrentMapId() => CurrentMapId;

    /// <summary>The survivor goes out to another map, or back home.</summary>
    public static void GoTo(bool isHome)
    {
        CurrentMapId = isHome ? AgentManager.HomeMapId : 2;
        Console.WriteLine(isHome ? "back home" : "out on another map");
    }
}

public sealed class TagManager;

public static class FloorTagConstants
{
    public static bool IsMapPointUnlocked(TagManager tags, int mapId) => tags != null;
}

public static class AreaUnlockConstants
{
    public static bool IsFurnitureAreaUnlocked(Furniture furniture) => true;
}

public sealed class SurvivalResultsManager
{
    private int _points = 10;

    public int GetSurvivalPoint() => _points;

    public bool TrySpendSurvivalPoint(int cost)
    {
        if (cost < 0 || cost > _points)
            return false;
        _points -= cost;
        Console.WriteLine($"survival points: {_points} (spent {cost})");
        return true;
    }
}

public sealed class StrangerTradeActiveManager
{
    /// <summary>Hauls the drones brought back and no one unloaded yet, by drone.</summary>
    internal static readonly Dictionary<long, string> Leftover = new();

    public bool _IsLocked_k__BackingField;

    public StrangerTradeActiveManager() => Leftover.Clear();

    public static bool HasCargoLeftover(long droneId) => Leftover.ContainsKey(droneId);
}

public sealed class PowerManager
{
    private readonly HashSet<long> _on = new();

    public bool GetGeneratorState(long generatorId) => _on.Contains(generatorId);

    /// <summary>Switches a generator on or off; true when it is on now.</summary>
    public bool Switch(long generatorId) => _on.Add(generatorId) || !_on.Remove(generatorId);
}

public class BaseAgent(long instanceId, int configId) : BaseEntity
{
    public int _AgentConfigId_k__BackingField = configId;
    public long _InstanceId_k__BackingField = instanceId;
    public bool _IsDead_k__BackingField;
    public bool _IsShow_k__BackingField = true;
    public int _MapConfigId_k__BackingField = AgentManager.HomeMapId;
    public Il2CppGeneric.Dictionary<string, BaseAgentComponent> agentComponentDictionary = new();

    public T Get<T>() where T : class => AgentTools.GetAgentComponent<T>(this);
}

/// <summary>A part of an agent that does its own work each frame.</summary>
public abstract class BaseAgentComponent : Il2CppObjectBase
{
    public Furniture Owner;

    /// <summary>The component's own work for a frame of that many game seconds.</summary>
    internal virtual void Tick(float gameSeconds)
    {
    }

    /// <summary>What the show command prints of it.</summary>
    public abstract string Describe();
}

public static class AgentTools
{
    public static T GetAgentComponent<T>(BaseAgent agent) where T : class
    {
        foreach (var pair in agent.agentComponentDictionary)
            if (pair.Value is T component)
                return component;
        return null;
    }
}

public sealed partial class Furniture(long instanceId, int configId, string label) : BaseAgent(instanceId, configId)
{
    /// <summary>The name the player calls it by, as the host prints it.</summary>
    public readonly string Label = label;

    public long InstanceId => _InstanceId_k__BackingField;

    public long ShowInstanceId => _InstanceId_k__BackingField;

    /// <summary>What show prints of the furniture.</summary>
    public string Describe() => $"{Label} {InstanceId}: "
        + (agentComponentDictionary.Count > 0
            ? string.Join("; ", agentComponentDictionary.Select(p => p.Value.Describe()))
            : BattleLogicWorld.Instance._ItemManager.DescribeBag(InstanceId));
}
