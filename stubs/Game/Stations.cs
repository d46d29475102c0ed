/*
 * Stand-in for the game's stove, drone and fuel generator. The stove cooks one dish, burning fuel
 * at its fuel rate each game second, and holds the dish until it is taken; it waits when the fuel
 * runs out. The drone goes on a trip and comes back with a haul that waits to be unloaded. The
 * generator burns fuel while it is switched on.
 */
using System.Runtime.CompilerServices;

namespace GameCore.HotUpdate.Battle.Logic;

public enum CookingState
{
    Idle,
    Running,
    Paused,
}

public sealed class CookingComponent : BaseAgentComponent
{
    public const int DishItemId = 2030;
    public const float DishSeconds = 3600f;
    public const float FuelPerHour = 1f;

    public CookingState State;
    public float CookStartTotalSeconds;
    public float CookDuration;
    public float PauseStartTotalSeconds;
    public bool HasPendingProduct;
    public string PendingProductName;
    public float Fuel;

    internal override void Tick(float gameSeconds)
    {
        var now = BattleLogicWorld.Now;
        if (State == CookingState.Paused && Fuel > 0)
        {
            CookStartTotalSeconds += now - PauseStartTotalSeconds;
            State = CookingState.Running;
        }
        if (State != CookingState.Running)
            return;
        Fuel = Math.Max(0, Fuel - Owner.GetCookFuelRate() * gameSeconds);
        if (now - CookStartTotalSeconds >= CookDuration)
        {
            State = CookingState.Idle;
            HasPendingProduct = true;
            PendingProductName = ConfigManager.Instance.NameOf(DishItemId);
            Console.WriteLine($"{Owner.Label} made {PendingProductName}, fuel left {Fuel:0.00}");
        }
        else if (Fuel <= 0)
        {
            State = CookingState.Paused;
            PauseStartTotalSeconds = now;
            Console.WriteLine($"{Owner.Label} ran out of fuel");
        }
    }

    public override string Describe() => State switch
    {
        CookingState.Running => $"cooking, {CookDuration - (BattleLogicWorld.Now - CookStartTotalSeconds):0} s left",
        CookingState.Paused => "waiting for fuel",
        _ => HasPendingProduct ? $"holds {PendingProductName}" : "idle",
    } + $", fuel {Fuel:0.00}";
}

public sealed class DroneTripComponent : BaseAgentComponent
{
    public const int TripHours = 3;

    public int DepartSec;
    public int ReturnSec;
    private bool _isBusy;

    public bool IsBusy() => _isBusy;

    /// <summary>Sets off: back after the trip's hours.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Depart()
    {
        DepartSec = BattleLogicWorld.Now;
        ReturnSec = DepartSec + TripHours * 3600;
        _isBusy = true;
    }

    /// <summary>The Send out button: unloads what it brought, then sends it out again.</summary>
    public bool SendOut()
    {
        if (_isBusy)
            return false;
        if (StrangerTradeActiveManager.Leftover.Remove(Owner.InstanceId, out var haul))
            Console.WriteLine($"you unload {haul} from the {Owner.Label}");
        Depart();
        Console.WriteLine($"{Owner.Label} sent out, back in {(ReturnSec - DepartSec) / 60} min");
        return true;
    }

    internal override void Tick(float gameSeconds)
    {
        if (!_isBusy || BattleLogicWorld.Now < ReturnSec)
            return;
        _isBusy = false;
        var haul = "3 x " + ConfigManager.Instance.NameOf(2005);
        StrangerTradeActiveManager.Leftover[Owner.InstanceId] = haul;
        Console.WriteLine($"{Owner.Label} back with {haul}");
    }

    public override string Describe() => _isBusy ? $"out, back in {ReturnSec - BattleLogicWorld.Now} s"
        : StrangerTradeActiveManager.HasCargoLeftover(Owner.InstanceId) ? "home with its haul" : "home";
}

public sealed class GeneratorFuelComponent : BaseAgentComponent
{
    public const float FuelPerHour = 1f;

    public bool IsFuelHeater;
    public float Fuel;

    public bool HasFuel() => Fuel > 0;

    public float GetRemainingGameSeconds() => Fuel / FuelPerHour * 3600f;

    private bool IsOn => BattleLogicWorld.Instance._PowerManager.GetGeneratorState(Owner.InstanceId);

    internal override void Tick(float gameSeconds)
    {
        if (!IsOn || Fuel <= 0)
            return;
        Fuel = Math.Max(0, Fuel - FuelPerHour * gameSeconds / 3600f);
        if (Fuel <= 0)
            Console.WriteLine($"{Owner.Label} ran out of fuel");
    }

    public override string Describe() => (IsOn ? "on" : "off") + $", fuel {Fuel:0.00}";
}

public sealed partial class Furniture
{
    /// <summary>The Cook button: the stove's dish, when there is fuel.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool OnCookStart()
    {
        var cooking = Get<CookingComponent>();
        if (cooking == null || cooking.State != CookingState.Idle)
            return false;
        if (cooking.Fuel <= 0)
        {
            Console.WriteLine($"{Label} has no fuel");
            return false;
        }
        if (cooking.HasPendingProduct)
            Console.WriteLine($"you take {cooking.PendingProductName} from the {Label}");
        cooking.HasPendingProduct = false;
        cooking.CookDuration = CookingComponent.DishSeconds;
        cooking.CookStartTotalSeconds = BattleLogicWorld.Now;
        cooking.State = CookingState.Running;
        Console.WriteLine($"{Label} cooking {ConfigManager.Instance.NameOf(CookingComponent.DishItemId)}");
        return true;
    }

    /// <summary>Fuel the stove burns each game second while it cooks.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetCookFuelRate() => CookingComponent.FuelPerHour / 3600f;
}
