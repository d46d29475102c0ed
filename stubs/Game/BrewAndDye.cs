/*
 * Stand-in for the game's brewing barrel and dye vat. Both count whole game hours from their
 * StartHour; the game checks them as its clock moves, finishes them once their hours are done and
 * sends their head bars through the plant tip notification. Their panels give the numbers the
 * game's panels show.
 */
using System.Runtime.CompilerServices;

namespace GameCore.HotUpdate.Battle.Logic;

public sealed class BrewPanelData
{
    public int State;
    public int TotalHours;
    public int RemainHours;
    public int ResultItemId;
    public int ResultCount;
}

public sealed class DyePanelData
{
    public int HoursPerBucket;
    public int PreviewTotalHours;
    public int CurrentBucketRemainSeconds;
    public int TotalRemainSeconds;
}

public sealed class BrewComponent : BaseAgentComponent
{
    public const int RecipeHours = 4;
    public const int RecipeItemId = 2001;

    public int StartHour;
    public int TotalHours;
    public int ResultItemId;
    public int ResultCount;

    /// <summary>Enough ingredients for this many bottles.</summary>
    public int Ingredients = 10;

    private int _state;

    public bool IsBrewing() => _state == 1;

    public bool IsDone() => _state == 2;

    /// <summary>The most bottles one brew can make.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetMaxBottles() => 2f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BeginBrew(int resultItemId, int resultCount)
    {
        ResultItemId = resultItemId;
        ResultCount = resultCount;
        TotalHours = RecipeHours;
        StartHour = Furniture.GetBrewNowHour();
        _state = 1;
    }

    /// <summary>The bottles the next brew makes: as many as the barrel allows and the ingredients give.</summary>
    internal int NextCount() => Math.Min(Ingredients, (int)GetMaxBottles());

    internal void Finish() => _state = 2;

    internal override void Tick(float gameSeconds)
    {
        Owner.TryFinishBrew();
        Owner.SyncBrewHeadBar();
    }

    public override string Describe() => (_state switch
    {
        1 => $"brewing {ResultCount} x {Furniture.GetBrewProductName(ResultItemId)}, hour {Furniture.GetBrewNowHour() - StartHour} of {TotalHours}",
        2 => $"done, {ResultCount} x {Furniture.GetBrewProductName(ResultItemId)}",
        _ => "idle",
    }) + $", ingredients for {Ingredients} bottles";
}

public sealed class DyeComponent : BaseAgentComponent
{
    public const int RecipeBuckets = 3;
    public const int RecipeHoursPerBucket = 2;
    public const int RecipeItemId = 2002;

    public int StartHour;
    public int ResultCount;
    public int HoursPerBucket;
    public int ResultItemId;

    private int _state;

    public bool IsRunning() => _state == 1;

    public bool IsDone() => _state == 2;

    internal void Begin()
    {
        ResultItemId = RecipeItemId;
        ResultCount = RecipeBuckets;
        HoursPerBucket = RecipeHoursPerBucket;
        StartHour = Furniture.GetDyeNowHour();
        _state = 1;
    }

    internal void Finish() => _state = 2;

    internal override void Tick(float gameSeconds)
    {
        Owner.TryFinishDye();
        Owner.SyncDyeHeadBar();
    }

    public override string Describe() => _state switch
    {
        1 => $"dyeing {ResultCount} buckets of {Furniture.GetDyeProductName(ResultItemId)}, hour {Furniture.GetDyeNowHour() - StartHour} of {ResultCount * HoursPerBucket}",
        2 => $"done, {ResultCount} x {Furniture.GetDyeProductName(ResultItemId)}",
        _ => "idle",
    };
}

public sealed partial class Furniture
{
    public int _brewHeadBarState;
    public int _dyeHeadBarState;

    public static int GetBrewNowHour() => BattleLogicWorld.Now / 3600;

    public static int GetDyeNowHour() => BattleLogicWorld.Now / 3600;

    public static int GetDyeNowSeconds() => BattleLogicWorld.Now;

    public static string GetBrewProductName(int itemId) => ConfigManager.Instance.NameOf(itemId);

    public static string GetDyeProductName(int itemId) => ConfigManager.Instance.NameOf(itemId);

    /// <summary>The player presses Start on the barrel.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool OnBrewStart()
    {
        var brew = Get<BrewComponent>();
        if (brew == null || brew.IsBrewing())
            return false;
        var count = brew.NextCount();
        if (count <= 0)
        {
            Console.WriteLine($"{Label} has nothing to brew with");
            return false;
        }
        brew.Ingredients -= count;
        brew.BeginBrew(BrewComponent.RecipeItemId, count);
        _brewHeadBarState = 1;
        Console.WriteLine($"{Label} started: {brew.ResultCount} x {GetBrewProductName(brew.ResultItemId)} in {brew.TotalHours} h");
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TryFinishBrew()
    {
        var brew = Get<BrewComponent>();
        if (brew == null || !brew.IsBrewing() || GetBrewNowHour() - brew.StartHour < brew.TotalHours)
            return;
        brew.Finish();
        _brewHeadBarState = 0;
        Console.WriteLine($"{Label} made {brew.ResultCount} x {GetBrewProductName(brew.ResultItemId)}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public BrewPanelData BuildBrewPanelData()
    {
        var brew = Get<BrewComponent>();
        if (brew.IsBrewing() || brew.IsDone())
            return new BrewPanelData
            {
                State = brew.IsBrewing() ? 1 : 2,
                TotalHours = brew.TotalHours,
                RemainHours = brew.IsBrewing() ? Math.Max(0, brew.TotalHours - (GetBrewNowHour() - brew.StartHour)) : 0,
                ResultItemId = brew.ResultItemId,
                ResultCount = brew.ResultCount,
            };
        return new BrewPanelData
        {
            TotalHours = BrewComponent.RecipeHours,
            RemainHours = BrewComponent.RecipeHours,
            ResultItemId = BrewComponent.RecipeItemId,
            ResultCount = brew.NextCount(),
        };
    }

    /// <summary>Sends the head bar over the barrel: the whole brew and the game seconds it has done.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SyncBrewHeadBar()
    {
        var brew = Get<BrewComponent>();
        if (_brewHeadBarState != 1 || !brew.IsBrewing())
            return;
        float total = brew.TotalHours * 3600f;
        EventDispatcherTools.NotifyInstance(ShowInstanceId, EnumNotify_Plant.UpdateTipPlant, total,
            Math.Min(total, BattleLogicWorld.Now - brew.StartHour * 3600f), 0, GetBrewProductName(brew.ResultItemId));
    }

    /// <summary>The player presses Start on the dye vat.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool OnDyeStart()
    {
        var dye = Get<DyeComponent>();
        if (dye == null || dye.IsRunning())
            return false;
        dye.Begin();
        _dyeHeadBarState = 1;
        Console.WriteLine($"{Label} started: {dye.ResultCount} buckets of {GetDyeProductName(dye.ResultItemId)}, {dye.HoursPerBucket} h each");
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TryFinishDye()
    {
        var dye = Get<DyeComponent>();
        if (dye == null || !dye.IsRunning() || GetDyeNowHour() - dye.StartHour < dye.ResultCount * dye.HoursPerBucket)
            return;
        dye.Finish();
        _dyeHeadBarState = 0;
        Console.WriteLine($"{Label} made {dye.ResultCount} x {GetDyeProductName(dye.ResultItemId)}");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DyePanelData BuildDyePanelData()
    {
        var dye = Get<DyeComponent>();
        if (!dye.IsRunning())
            return new DyePanelData
            {
                HoursPerBucket = DyeComponent.RecipeHoursPerBucket,
                PreviewTotalHours = DyeComponent.RecipeBuckets * DyeComponent.RecipeHoursPerBucket,
            };
        int bucket = dye.HoursPerBucket * 3600, total = dye.ResultCount * bucket;
        int elapsed = Math.Clamp(BattleLogicWorld.Now - dye.StartHour * 3600, 0, total);
        return new DyePanelData
        {
            HoursPerBucket = dye.HoursPerBucket,
            PreviewTotalHours = dye.ResultCount * dye.HoursPerBucket,
            CurrentBucketRemainSeconds = elapsed >= total ? 0 : bucket - elapsed % bucket,
            TotalRemainSeconds = total - elapsed,
        };
    }

    /// <summary>Sends the head bar over the vat: the current bucket and the game seconds into it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SyncDyeHeadBar()
    {
        var dye = Get<DyeComponent>();
        if (_dyeHeadBarState != 1 || !dye.IsRunning())
            return;
        float bucket = dye.HoursPerBucket * 3600f;
        EventDispatcherTools.NotifyInstance(ShowInstanceId, EnumNotify_Plant.UpdateTipPlant, bucket,
            Math.Min(bucket, (BattleLogicWorld.Now - dye.StartHour * 3600f) % bucket), 0, GetDyeProductName(dye.ResultItemId));
    }
}
