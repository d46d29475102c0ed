/*
 * Reads the machines at the home base into rows for the overview window. A scan can run all at
 * once through Read, or in time slices: BeginScan captures the world, config and furniture list,
 * and each ContinueScan visits up to 64 furniture entries within about a millisecond. RowOf turns
 * each live furniture into a row or into a plant tally in HomeScan. The shared Pass holds the
 * world, config and clock for one scan, and IsStillThere compares its saved pointers so a slice
 * stops if the game instance changes. Names, icons and product names are cached across scans.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Il2CppInterop.Runtime;
using MachineSpeed.Core;
using BaseEntity = GameCore.HotUpdate.BaseEntity;
using ConfigManager = GameCore.HotUpdate.ConfigManager;
using CookingState = GameCore.HotUpdate.Battle.Logic.CookingState;
using AgentManager = GameCore.HotUpdate.Battle.Logic.AgentManager;
using AgentTools = GameCore.HotUpdate.Battle.Logic.AgentTools;
using AreaUnlockConstants = GameCore.HotUpdate.Battle.Logic.AreaUnlockConstants;
using BaseAgent = GameCore.HotUpdate.Battle.Logic.BaseAgent;
using BattleLogicWorld = GameCore.HotUpdate.Battle.Logic.BattleLogicWorld;
using BrewComponent = GameCore.HotUpdate.Battle.Logic.BrewComponent;
using CompressorComponent = GameCore.HotUpdate.Battle.Logic.CompressorComponent;
using CookingComponent = GameCore.HotUpdate.Battle.Logic.CookingComponent;
using DroneTripComponent = GameCore.HotUpdate.Battle.Logic.DroneTripComponent;
using DyeComponent = GameCore.HotUpdate.Battle.Logic.DyeComponent;
using ExploreSearchStateManager = GameCore.HotUpdate.Battle.Logic.ExploreSearchStateManager;
using FloorTagConstants = GameCore.HotUpdate.Battle.Logic.FloorTagConstants;
using Furniture = GameCore.HotUpdate.Battle.Logic.Furniture;
using GeneratorFuelComponent = GameCore.HotUpdate.Battle.Logic.GeneratorFuelComponent;
using ItemData = GameCore.HotUpdate.Battle.Logic.ItemData;
using LeadingRole = GameCore.HotUpdate.Battle.Logic.LeadingRole;
using PlantComponent = GameCore.HotUpdate.Battle.Logic.PlantComponent;
using PlantState = GameCore.HotUpdate.PlantState;
using ShredderComponent = GameCore.HotUpdate.Battle.Logic.ShredderComponent;
using StrangerTradeActiveManager = GameCore.HotUpdate.Battle.Logic.StrangerTradeActiveManager;

namespace MachineSpeed.Adapters;

internal sealed partial class MachineReader
{
    private const int SecondsPerHour = 3600;
    /// <summary>
    /// Ticks per millisecond sets each slice's budget; for example, a frequency of 10,000,000 gives
    /// 10,000 ticks. Math.Max keeps the budget at least 1 tick when the frequency is below 1000.
    /// </summary>
    private static readonly long SliceTicks = Math.Max(1, Stopwatch.Frequency / 1000);
    /// <summary>
    /// Shared state codes read by TimedRow; shredders and ration presses both pass their raw State
    /// through it.
    /// </summary>
    private const int ShredderRunning = 1;
    private const int ShredderPaused = 2;
    private const int ShredderDone = 3;
    /// <summary>
    /// Largest number of furniture indices one ContinueScan hands to the visitor before it yields,
    /// even if time remains.
    /// </summary>
    private const int MostPerSlice = 64;

    private readonly Action<string> _log;
    private readonly Action<int> _visit;
    private readonly DistinctFailures _failures = new();

    /// <summary>
    /// Display name and icon per furniture model and kind, filled by Looks.
    /// </summary>
    private readonly StampedCache<(nint Config, string Language, bool IsLastWorld), (int Model, MachineKind Kind), (string Name, string Icon)>
        _looks = new();
    private readonly StampedCache<(nint Config, string Language, bool IsLastWorld), int, string?> _itemNames = new();
    private readonly StampedCache<(nint Config, string Language, bool IsLastWorld), (MachineKind, int), string?> _products = new();

    private readonly Pass _scan = new();
    private readonly HomeScan _home = new();

    /// <summary>
    /// Used by Read so the whole home scan finishes in one Advance call.
    /// </summary>
    private readonly Func<bool> _isNeverSpent = () => false;

    /// <summary>
    /// Set outside this part and not read here.
    /// </summary>
    private nint _lastWorld;

    public MachineReader(Action<string> log)
    {
        _log = log;
        // Both delegates are built once here so every slice reuses them.
        _visit = VisitScanned;
        _isSpent = () => Stopwatch.GetTimestamp() >= _sliceEnd;
    }

    /// <summary>
    /// Finds one live furniture by instance id and returns it only if its row has the expected
    /// kind. It uses its own Pass, so a sliced scan in progress keeps its state. Passing null for
    /// plants means plant and heater furniture yields no row and is not tallied.
    /// </summary>
    public FoundMachine? Find(MachineKind kind, long id)
    {
        if (!LoadedGame(out var world, out var config, out var agents) || !IsHome(agents)) return null;

        UseWorld(world, config);
        var scan = new Pass();
        scan.Begin(world, config, agents);
        var all = agents.GetAllFurnitures();
        for (var i = 0; all != null && i < all.Count; i++)
            if (all[i] is { _IsDead_k__BackingField: false } found &&
                found._InstanceId_k__BackingField == id)
            {
                // RowOf returns null for furniture that is not a machine or not at home, and then
                // the lookup fails.
                var located = RowOf(scan, found, null);
                return located is null || located.Kind != kind
                    ? null
                    : new FoundMachine(world, found, located, scan.Now);
            }
        return null;
    }

    /// <summary>The whole scan in one go.</summary>
    public (MachineRead, long Now) Read()
    {
        // On failure, read always holds NoGame or Away.
        if (!BeginScan(out var read)) return (read!, 0);
        _home.Advance(int.MaxValue, _visit, _isNeverSpent);
        return (FinishScan(), _scan.Now);
    }

    /// <summary>
    /// Resets any unfinished scan first, so calling this again abandons the old one. Returns false
    /// with a NoGame or Away result when there is nothing to scan. Otherwise it leaves the scan
    /// open for ContinueScan.
    /// </summary>
    public bool BeginScan(out MachineRead? read)
    {
        // Clearing these before the checks means no stale furniture list survives a failed start.
        _isScanning = false; _furnitures = null; _scan.End(); read = null;
        if (!LoadedGame(out var world, out var config, out var agents))
        { read = new MachineRead.NoGame(); return false; }
        if (!IsHome(agents))
        { read = new MachineRead.Away(); return false; }

        UseWorld(world, config);
        // UseWorld runs first, and Begin then captures the pointers that IsStillThere checks on
        // each later slice.
        _scan.Begin(world, config, agents);
        _furnitures = agents.GetAllFurnitures();
        // HomeScan is sized from the furniture count taken now; entries added to the game later
        // fall outside this scan.
        _home.Start(_furnitures?.Count ?? 0);
        _isScanning = true;
        return true;
    }

    private Il2CppSystem.Collections.Generic.List<Furniture>? _furnitures;
    private bool _isScanning;
    private long _sliceEnd;

    private readonly Func<bool> _isSpent;

    /// <summary>
    /// Returns false while work remains. It returns true with a Home result when the scan
    /// completes, and true with a null read when the scan was dropped because it was not running or
    /// the game changed.
    /// </summary>
    public bool ContinueScan(out MachineRead? read, out long nowSeconds)
    {
        read = null; nowSeconds = 0;
        if (!_isScanning || !IsStillThere()) return Drop();
        // The deadline is set per call, so the time budget covers only this slice's Advance.
        _sliceEnd = Stopwatch.GetTimestamp() + SliceTicks;
        if (!_home.Advance(MostPerSlice, _visit, _isSpent)) return false;
        nowSeconds = _scan.Now;
        read = FinishScan();
        return true;
    }

    /// <summary>
    /// Called by HomeScan for each index. The catch reports the failure and skips this one
    /// furniture, so the rest of the pass still runs.
    /// </summary>
    private void VisitScanned(int index)
    {
        try
        {
            var candidate = _furnitures![index];
            if (candidate is not { _IsDead_k__BackingField: false }) return;
            if (RowOf(_scan, candidate, _home) is { } found) _home.Add(found);
        }
        catch (Exception ex)
        {
            ReportOnce("machine read", ex);
        }
    }

    /// <summary>
    /// Succeeds only when the world, config, agent manager and leading role exist and the world
    /// state type is Home. The out values may be null or partly set on failure.
    /// </summary>
    private bool LoadedGame(out BattleLogicWorld world, out ConfigManager config, out AgentManager agents)
    {
        world = GameSingleton.Existing<BattleLogicWorld>()!;
        config = GameSingleton.Existing<ConfigManager>()!;
        agents = world?._AgentManager!;
        LeadingRole? role = agents?.GetLeadingRole();
        if (world == null || config == null || agents == null || role == null)
            return false;

        var time = world._GameTimeManager;
        if (time == null || time.WorldStateType != GameCore.HotUpdate.WorldStateType.Home)
            return false;

        return true;
    }

    private bool IsHome(AgentManager agents)
    {
        try
        {
            // Checks the current map id, which separates being away on another map from being at
            // home.
            return agents.IsHomeMap(ExploreSearchStateManager.GetCurrentMapId());
        }
        catch (Exception ex)
        {
            ReportOnce("home check", ex);
            return false;
        }
    }

    private bool IsStillThere()
    {
        // The game instance may have changed and still be at home: the pointers are all that tell
        // it apart.
        return LoadedGame(out var world, out var config, out var agents) &&
               world.Pointer == _scan.WorldPointer &&
               config.Pointer == _scan.ConfigPointer &&
               IsHome(agents);
    }

    private bool Drop()
    {
        // Returns true so ContinueScan can end the scan with a null read in one step.
        _isScanning = false; _furnitures = null; _scan.End();
        return true;
    }

    private MachineRead? FinishScan()
    {
        // Points reads _scan.World, so it must run before Drop clears the pass.
        var read = new MachineRead.Home(_home.Rows(), Points(_scan.World));
        Drop();
        return read;
    }

    /// <summary>
    /// Null when the survival results manager is missing or the read throws.
    /// </summary>
    public int? Points(BattleLogicWorld world)
    {
        try
        {
            return world._SurvivalResultsManager?.GetSurvivalPoint();
        }
        catch (Exception ex)
        {
            ReportOnce("survival points read", ex);
            return null;
        }
    }

    private static string? Translate(ConfigManager config, string? key)
    {
        if (string.IsNullOrEmpty(key)) return null;
        var text = config.GetLocalTxt(key);
        // A result equal to the key is treated as untranslated, so callers fall back to other name
        // fields.
        return string.IsNullOrWhiteSpace(text) || text == key ? null : text;
    }

    private static string? NonEmpty(string? text) => string.IsNullOrWhiteSpace(text) ? null : text;

    private void ReportOnce(string what, Exception ex)
    {
        // Failures are grouped by label, exception type and message, so the same repeated error
        // logs once.
        if (!_failures.IsNew(what + ": " + ex.GetType().FullName + ": " + ex.Message)) return;
        _log($"Machines window: {what} failed (each distinct failure reported once): {ex}");
    }

    private string? ItemName(Pass pass, int itemId)
    {
        // Names are cached by item id, including null results, so unknown items are not looked up
        // again.
        if (_itemNames.TryGet(itemId, out var known)) return known;
        var item = pass.Config.Get_Config_Item(itemId);
        var name = item == null ? null
            : Translate(pass.Config, item.ItemName) ?? NonEmpty(item.ItemName_Local)
                ?? NonEmpty(item.ItemName);
        _itemNames.Set(itemId, name);
        return name;
    }

    private string? Product(MachineKind kind, int resultItemId)
    {
        if (_products.TryGet((kind, resultItemId), out var known)) return known;
        // Every kind other than Brewing takes the dye name lookup; only brewing and dye vats call
        // this.
        var product = NonEmpty(kind == MachineKind.Brewing
            ? Furniture.GetBrewProductName(resultItemId)
            : Furniture.GetDyeProductName(resultItemId));
        _products.Set((kind, resultItemId), product);
        return product;
    }

    /// <summary>
    /// Hidden furniture is rejected, but drones skip the visibility check. The map must be a home
    /// map with its map point unlocked, and the furniture's own area must be unlocked.
    /// </summary>
    private bool IsAtHome(Pass pass, Furniture furniture, bool isDrone)
    {
        if (!isDrone && !furniture._IsShow_k__BackingField) return false;

        var mapId = furniture._MapConfigId_k__BackingField;
        // Map results are cached per pass because many furniture share a map.
        if (!pass.MapAtHome.TryGetValue(mapId, out var isAtHome))
        {
            isAtHome = pass.Agents.IsHomeMap(mapId) &&
                FloorTagConstants.IsMapPointUnlocked(pass.World._TagManager, mapId);
            pass.MapAtHome[mapId] = isAtHome;
        }
        return isAtHome && AreaUnlockConstants.IsFurnitureAreaUnlocked(furniture);
    }

    /// <summary>
    /// Holds the state for one scan. Begin must run before any row is built, and End clears the
    /// references so a finished scan keeps no game objects.
    /// </summary>
    private sealed class Pass
    {
        public BattleLogicWorld World = null!;
        public ConfigManager Config = null!;
        public AgentManager Agents = null!;
        public nint WorldPointer;
        public nint ConfigPointer;
        /// <summary>
        /// Game total seconds at Begin, used as "now" by every row in the pass.
        /// </summary>
        public int Now;
        public readonly Dictionary<int, bool> MapAtHome = new();

        public void Begin(BattleLogicWorld world, ConfigManager config, AgentManager agents)
        {
            World = world;
            Config = config;
            Agents = agents;
            WorldPointer = world.Pointer;
            ConfigPointer = config.Pointer;
            Now = world._GameTimeManager.GetTotalSeconds();
            MapAtHome.Clear();
        }

        public void End()
        {
            World = null!;
            Config = null!;
            Agents = null!;
            WorldPointer = nint.Zero;
            ConfigPointer = nint.Zero;
            MapAtHome.Clear();
        }
    }

    /// <summary>
    /// Chooses a kind from the furniture's parts, checks it is at home, then builds a kind-specific
    /// row. It returns null when the required component is missing. Plants and plant heaters only
    /// add to the plants tally.
    /// </summary>
    private MachineRow? RowOf(Pass pass, Furniture furniture, HomeScan? plants)
    {
        var parts = FurnitureParts.Of(furniture);
        if (MachinePartsOrder.KindOf(parts) is not { } kind) return null;
        if (!IsAtHome(pass, furniture, kind == MachineKind.Drone)) return null;

        switch (kind)
        {
            case MachineKind.Drone:
                if (AgentTools.GetAgentComponent<DroneTripComponent>(furniture) is not { } drone)
                    return null;
                return DroneRow(pass, furniture, drone);

            case MachineKind.Compost:
                return CompostRow(pass, furniture);

            case MachineKind.Shredder:
                if (AgentTools.GetAgentComponent<ShredderComponent>(furniture) is not { } shredder)
                    return null;

                var state = shredder.State;
                // State 0 has no head item, so no name lookup is done.
                var head = state == 0 ? null : ItemName(pass, shredder.HeadConfigId);
                return TimedRow(MachineKind.Shredder, pass, furniture,
                            state,
                            shredder.GetRemainSeconds(pass.Now),
                            shredder.TotalSeconds, head);

            case MachineKind.RationPress:
                if (AgentTools.GetAgentComponent<CompressorComponent>(furniture) is not { } compressor)
                    return null;
                return TimedRow(MachineKind.RationPress, pass, furniture,
                            compressor.State,
                            compressor.GetRemainSeconds(pass.Now),
                            compressor.TotalSeconds);

            case MachineKind.DyeVat:
                if (AgentTools.GetAgentComponent<DyeComponent>(furniture) is not { } dyeVat)
                    return null;
                return DyeRow(pass, furniture, dyeVat);

            case MachineKind.Brewing:
                if (AgentTools.GetAgentComponent<BrewComponent>(furniture) is not { } brew)
                    return null;
                return BrewRow(pass, furniture, brew);

            case MachineKind.Cooking:
                if (AgentTools.GetAgentComponent<CookingComponent>(furniture) is not { } cooking)
                    return null;
                return CookingRow(pass, furniture, cooking);

            case MachineKind.Generator:
                // A generator flagged as a fuel heater gives no generator row; it counts as a
                // plant only when its heater kind is Plants.
                if (AgentTools.GetAgentComponent<GeneratorFuelComponent>(furniture) is { IsFuelHeater: false } generator)
                    return GeneratorRow(pass, furniture, generator);
                if (MachinePartsOrder.KindOfHeater(parts) == MachineKind.Plants)
                    AddPlant(furniture, plants);
                return null;

            case MachineKind.Plants:
                AddPlant(furniture, plants);
                return null;

            default: return null;
        }
    }

    private static void AddPlant(Furniture furniture, HomeScan? plants)
    {
        // Only the Growing and Maturing states add to the tally; any other plant state is ignored.
        if (plants is null || AgentTools.GetAgentComponent<PlantComponent>(furniture) is not { } plant)
            return;
        switch (plant.State)
        {
            case PlantState.Growing: plants.AddGrowing(plant.GetRemainSeconds()); return;
            case PlantState.Maturing: plants.AddReady(); return;
        }
    }

    private MachineRow TimedRow(MachineKind kind, Pass pass, Furniture f, int state, int remain, int total, string? product = null)
    {
        // Running and Paused keep the countdown and total. Finished and any unknown state drop
        // both values, and only Running allows rushing.
        var (machineState, working) = state switch
        {
            ShredderRunning => (MachineState.Running, true),
            ShredderPaused => (MachineState.Paused, true),
            ShredderDone => (MachineState.Finished, false),
            _ => (MachineState.Idle, false)
        };
        return Row(kind, pass, f, product,
            machineState,
            working ? remain : null, machineState == MachineState.Running, working ? total : null);
    }

    private MachineRow BrewRow(Pass pass, Furniture f, BrewComponent brew)
    {
        // Whole hours elapsed are the current game hour minus the start hour. For example, now =
        // 7250 gives hour 2, and a start at hour 1 gives 1 hour. HourJobs.Carry adds a
        // per-instance value keyed by "brew".
        var now = pass.Now;
        if (brew.IsBrewing())
        {
            var currentHour = now / SecondsPerHour;
            var doneSeconds = Countdown.Done(currentHour - brew.StartHour, now, currentHour, HourJobs.Carry("brew", f._InstanceId_k__BackingField));
            var total = brew.TotalHours;
            var remaining = Countdown.Remaining(total, doneSeconds, BrewingPatch.Speed);
            // The full duration is computed with zero done, so the window can show progress
            // against a sped-up total.
            var full = Countdown.Remaining(total, 0, BrewingPatch.Speed);
            return Row(MachineKind.Brewing, pass, f, Product(MachineKind.Brewing, brew.ResultItemId), MachineState.Running, remaining, true, full);
        }

        if (!brew.IsDone())
            return Row(MachineKind.Brewing, pass, f, null, MachineState.Idle, null, false);
        return Row(MachineKind.Brewing, pass, f, Product(MachineKind.Brewing, brew.ResultItemId), MachineState.Finished, null, false);
    }

    private MachineRow DyeRow(Pass pass, Furniture f, DyeComponent dye)
    {
        var now = pass.Now;
        if (dye.IsRunning())
        {
            var currentHour = now / SecondsPerHour;
            var doneSeconds = Countdown.Done(currentHour - dye.StartHour, now, currentHour, HourJobs.Carry("dye", f._InstanceId_k__BackingField));
            // The total in hours is the bucket count times hours per bucket; for example, 3
            // buckets of 2 hours gives 6.
            var total = dye.ResultCount * dye.HoursPerBucket;
            var remaining = Countdown.Remaining(total, doneSeconds, DyeVatPatch.Speed);
            var full = Countdown.Remaining(total, 0, DyeVatPatch.Speed);
            return Row(MachineKind.DyeVat, pass, f, Product(MachineKind.DyeVat, dye.ResultItemId), MachineState.Running, remaining, true, full);
        }

        if (!dye.IsDone())
            return Row(MachineKind.DyeVat, pass, f, null, MachineState.Idle, null, false);
        return Row(MachineKind.DyeVat, pass, f, Product(MachineKind.DyeVat, dye.ResultItemId), MachineState.Finished, null, false);
    }

    private MachineRow CookingRow(Pass pass, Furniture f, CookingComponent cooking)
    {
        // Running counts from now. For example, a duration of 60 started at 100 with now = 130
        // leaves 30. Paused counts from the pause start instead, so a pause at 120 leaves 40. Both
        // are clamped at 0 and cannot be rushed.
        var startedAt = cooking.CookStartTotalSeconds;
        switch (cooking.State)
        {
            case CookingState.Running:
                return Row(MachineKind.Cooking, pass, f, null, MachineState.Running,
                           Math.Max(0f, cooking.CookDuration - (pass.Now - startedAt)), true,
                           cooking.CookDuration);
            case CookingState.Paused:
                return Row(MachineKind.Cooking, pass, f, null, MachineState.Paused,
                           Math.Max(0f, cooking.CookDuration - (cooking.PauseStartTotalSeconds - startedAt)),
                           false, cooking.CookDuration);
            default:
                // With no pending product, a finished or unknown cook shows as idle.
                return cooking.HasPendingProduct
                    ? Row(MachineKind.Cooking, pass, f, NonEmpty(cooking.PendingProductName), MachineState.Finished, null, false)
                    : Row(MachineKind.Cooking, pass, f, null, MachineState.Idle, null, false);
        }
    }

    private MachineRow DroneRow(Pass pass, Furniture f, DroneTripComponent drone)
    {
        var now = pass.Now;
        var busy = drone.IsBusy();
        var returns = drone.ReturnSec;
        // For example, if the drone returns at 500 and now is 420, 80 seconds remain, and the
        // total is return minus departure. Rushing is blocked while the trade manager is locked,
        // or when that manager is missing.
        if (busy && returns > now)
        {
            var trading = pass.World._StrangerTradeActiveManager?._IsLocked_k__BackingField ?? true;
            return Row(MachineKind.Drone, pass, f, null, MachineState.Running,
                returns - now, !trading, returns - drone.DepartSec);
        }
        // A busy drone whose return time has passed, or any leftover cargo, counts as finished.
        var leftover = busy ||
            StrangerTradeActiveManager.HasCargoLeftover(f._InstanceId_k__BackingField);
        return Row(MachineKind.Drone, pass, f, null,
            leftover ? MachineState.Finished : MachineState.Idle, null, false);
    }

    private MachineRow GeneratorRow(Pass pass, Furniture f, GeneratorFuelComponent gen)
    {
        // Without fuel the state is out of fuel. With fuel, the power manager's state chooses
        // Running or Paused, and the remaining fuel seconds become the countdown with no total.
        if (!gen.HasFuel())
            return Row(MachineKind.Generator, pass, f, null, MachineState.OutOfFuel, null, false);
        var powered = pass.World._PowerManager?.GetGeneratorState(f._InstanceId_k__BackingField) ?? false;
        return Row(MachineKind.Generator, pass, f, null,
            powered ? MachineState.Running : MachineState.Paused, gen.GetRemainingGameSeconds(), false);
    }

    private MachineRow CompostRow(Pass pass, Furniture f)
    {
        var id = f._InstanceId_k__BackingField;
        var items = pass.World._ItemManager?.GetItemDataList(id);
        var count = 0;
        // Null entries are skipped, and an entry with count 0 or less counts as one; for example,
        // stacks of 5 and 0 give 6. A total of zero means idle; any contents mean running with no
        // countdown.
        for (var i = 0; items != null && i < items.Count; i++)
            if (items[i] is { } item)
                count += item.ItemCount <= 0 ? 1 : item.ItemCount;
        var (name, icon) = Looks(pass, MachineKind.Compost, f);
        if (count <= 0)
            return new MachineRow(MachineKind.Compost, id, name, null, MachineState.Idle, null, false, Icon: icon);

        return new MachineRow(MachineKind.Compost, id, name,
            new Contents.Items(count), MachineState.Running, null, false, Icon: icon);
    }

    private MachineRow Row(MachineKind kind, Pass pass, Furniture f,
                           string? product, MachineState state, double? remain, bool canRush, double? total = null)
    {
        var (name, icon) = Looks(pass, kind, f);
        return new MachineRow(kind, f._InstanceId_k__BackingField, name,
            product is null ? null : new Contents.Named(product), state,
            remain, canRush, total, icon);
    }

    private (string Name, string Icon) Looks(Pass pass, MachineKind kind, Furniture furniture)
    {
        // Rows are cached by model config id and kind, so all furniture of one model share one
        // name and icon. A missing definition gives an empty name.
        var model = furniture._AgentConfigId_k__BackingField;
        if (_looks.TryGet((model, kind), out var known)) return known;

        var def = pass.Config.Get_Config_Furniture(model);
        var name = def is not null
            ? Translate(pass.Config, def.Name) ?? NonEmpty(def.Name_Local) ?? NonEmpty(def.Name) ?? ""
            : "";
        var look = (name, MachineIcons.Of(kind, def?.ICON));
        _looks.Set((model, kind), look);
        return look;
    }
}
