/*
 * Stand-in for the game's shredder and Ration Press. The shredder takes items from its hopper one
 * at a time, waits a fixed number of game minutes on each, then settles it: the item's yields go
 * into its output (while there is room) and the next item begins. The press makes one batch of
 * ration blocks and crumbs in a fixed time.
 */
using System.Runtime.CompilerServices;

namespace GameCore.HotUpdate.Battle.Logic;

public sealed class ShredderPanelData
{
    public int QueueTotalCount;
    public int WaitSeconds;
}

public sealed class ShredderComponent : BaseAgentComponent
{
    /// <summary>The most items its output holds.</summary>
    public const int OutputRoom = 6;

    /// <summary>0 idle, 1 shredding, 3 done with its products waiting.</summary>
    public int State;
    public int WaitMinutes = 5;
    public int StartTotalSeconds;
    public int TotalSeconds;
    public long HeadItemId;
    public int HeadConfigId;
    public readonly Dictionary<int, int> Output = new();
    private bool _isFull;

    public bool IsIdle() => State != 1;

    public int GetRemainSeconds(int now) => Math.Max(0, StartTotalSeconds + TotalSeconds - now);

    /// <summary>Begins the wait on the head item.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BeginItem(int totalSeconds)
    {
        TotalSeconds = totalSeconds;
        StartTotalSeconds = BattleLogicWorld.Now;
    }

    internal List<ItemData> Hopper => BattleLogicWorld.Instance._ItemManager.Bag(Owner.InstanceId);

    /// <summary>Takes the next item from the hopper, or stops when there is none.</summary>
    internal void TakeNext()
    {
        if (Hopper.Count == 0)
        {
            State = Output.Values.Sum() > 0 ? 3 : 0;
            return;
        }
        HeadItemId = Hopper[0]._InstanceId_k__BackingField;
        HeadConfigId = Hopper[0].ConfigId;
        State = 1;
        BeginItem(WaitMinutes * 60);
    }

    /// <summary>Pays the head item's yields into the output; false when they do not fit.</summary>
    internal bool Pay(Il2CppSystem.Collections.Generic.List<ShredderYieldInfo> yields)
    {
        var isFull = Output.Values.Sum() + yields.Sum(y => y.Count) > OutputRoom;
        if (isFull && !_isFull)
            Console.WriteLine($"{Owner.Label} output is full");
        _isFull = isFull;
        if (isFull)
            return false;
        foreach (var y in yields)
            Output[y.ConfigId] = Output.GetValueOrDefault(y.ConfigId) + y.Count;
        return true;
    }

    internal override void Tick(float gameSeconds)
    {
        if (State == 1 && GetRemainSeconds(BattleLogicWorld.Now) == 0)
            Owner.SettleShred();
    }

    public override string Describe() =>
        (State == 1 ? $"shredding {ConfigManager.Instance.NameOf(HeadConfigId)}, {GetRemainSeconds(BattleLogicWorld.Now)} s left"
            : State == 3 ? "done" : "idle")
        + $", hopper {Hopper.Count}, output " + string.Join(", ", Output.Select(o => $"{o.Value} x {ConfigManager.Instance.NameOf(o.Key)}"));
}

public sealed class CompressBatch
{
    public int Seconds;
    public int Blocks;
    public int[] FlavorBlocks;
    public int Crumbs;
}

public sealed class CompressorComponent : BaseAgentComponent
{
    private static readonly string[] Flavors = { "berry", "meat" };

    /// <summary>0 idle, 1 pressing, 3 done.</summary>
    public int State;
    public int StartTotalSeconds;
    public int TotalSeconds;
    private CompressBatch _batch;

    public int GetRemainSeconds(int now) => Math.Max(0, StartTotalSeconds + TotalSeconds - now);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BeginCompress(CompressBatch batch)
    {
        _batch = batch;
        TotalSeconds = batch.Seconds;
        StartTotalSeconds = BattleLogicWorld.Now;
        State = 1;
    }

    /// <summary>The player presses Start: a batch of 4 blocks in two flavours and 3 crumbs, in 30 minutes.</summary>
    public bool Start()
    {
        if (State == 1)
            return false;
        BeginCompress(new CompressBatch { Seconds = 1800, Blocks = 4, FlavorBlocks = new[] { 2, 2 }, Crumbs = 3 });
        Console.WriteLine($"{Owner.Label} started: a batch in {TotalSeconds / 60} min");
        return true;
    }

    internal override void Tick(float gameSeconds)
    {
        if (State != 1 || GetRemainSeconds(BattleLogicWorld.Now) > 0)
            return;
        State = 3;
        var flavors = string.Join(", ", _batch.FlavorBlocks.Select((n, i) => $"{n} {Flavors[i]}"));
        Console.WriteLine($"{Owner.Label} made {_batch.Blocks} blocks ({flavors}) and {_batch.Crumbs} crumbs");
    }

    public override string Describe() => State switch
    {
        1 => $"pressing, {GetRemainSeconds(BattleLogicWorld.Now)} s left",
        3 => "done",
        _ => "idle",
    };
}

public sealed partial class Furniture
{
    public ShredderComponent _shredderComp => Get<ShredderComponent>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ShredderPanelData BuildShredderPanelData()
    {
        var shredder = _shredderComp;
        return new ShredderPanelData
        {
            QueueTotalCount = shredder.Hopper.Count,
            WaitSeconds = shredder.State == 1 ? shredder.TotalSeconds : shredder.WaitMinutes * 60,
        };
    }

    /// <summary>Items went into or out of the hopper: the open panel is built again.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnShredderHopperChanged() => BuildShredderPanelData();

    /// <summary>The Start button: starts on the head item, or stops a running shredder.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool OnShredderStart()
    {
        var shredder = _shredderComp;
        if (shredder.State == 1)
        {
            shredder.State = 0;
            Console.WriteLine($"{Label} stopped");
            return false;
        }
        if (shredder.Hopper.Count == 0)
        {
            Console.WriteLine($"{Label} has nothing to shred");
            return false;
        }
        shredder.TakeNext();
        Console.WriteLine($"{Label} started: {shredder.Hopper.Count} queued, {shredder.TotalSeconds} s for this item");
        return true;
    }

    /// <summary>The head item's wait is over: its yields are paid and the next item begins.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SettleShred()
    {
        var shredder = _shredderComp;
        var items = BattleLogicWorld.Instance._ItemManager;
        var head = items.GetItemData(shredder.HeadItemId);
        var yields = ConfigManager.Instance.GetShredYields(shredder.HeadConfigId);
        if (head == null || !shredder.Pay(yields))
            return;
        items.Remove(head);
        Console.WriteLine($"{Label} made " + string.Join(", ", yields.Select(y => $"{y.Count} x {ConfigManager.Instance.NameOf(y.ConfigId)}")));
        shredder.TakeNext();
    }
}
