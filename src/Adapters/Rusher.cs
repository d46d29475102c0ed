/*
 * Finishes a chosen machine early in exchange for survival points. Rush looks up the machine and
 * the points the player holds, then asks RushCost for a plan. Only an affordable plan completes
 * the machine and then spends the cost; any missing piece gives NotRushable. Complete moves each
 * kind's start back by its run length so the run reads as over at the current time. The spend step
 * logs a refused or failing deduction but never undoes the completion.
 */
using System;
using GameCore.HotUpdate.Battle.Logic;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

internal sealed class Rusher
{
    /// <summary>
    /// Turns total seconds into the hour count used by brewing and dyeing: 7200 gives 2, and 7199
    /// gives 1, because integer division truncates.
    /// </summary>
    private const int SecondsPerHour = 3600;
    private readonly MachineReader _reader;
    private readonly Action<string> _log;

    public Rusher(MachineReader reader, Action<string> log)
    {
        _reader = reader;
        _log = log;
    }

    public RushOutcome Rush(MachineKind kind, long id, double pointsPerHour, bool isChinese)
    {
        // The machine and the points are looked up fresh, so a machine gone since the window was
        // drawn is reported as not rushable.
        if (_reader.Find(kind, id) is not { } found) return new RushOutcome.NotRushable();
        if (_reader.Points(found.World) is not { } heldPoints) return new RushOutcome.NotRushable();
        // Any plan other than TooFew or Affordable becomes NotRushable.
        return RushCost.Plan(found.Row, heldPoints, pointsPerHour) switch
        {
            RushPlan.TooFew tooFew => new RushOutcome.TooFew(tooFew.Cost, tooFew.Points),
            RushPlan.Affordable affordable => Finish(found, affordable.Cost, isChinese),
            _ => new RushOutcome.NotRushable(),
        };
    }

    private RushOutcome Finish(FoundMachine found, int cost, bool isChinese)
    {
        string name = OverviewTexts.Name(found.Row, isChinese);
        try
        {
            // False when the furniture lacks the component for its kind; the player is then
            // charged nothing.
            if (!Complete(found)) return new RushOutcome.NotRushable();
        }
        catch (Exception exception)
        {
            // Spent last and only once the machine really finished, so a failure here
            // never takes points the player was not given for rushing.
            _log($"rushing {MachineKinds.Key(found.Row.Kind)} {found.Row.Id} failed, no survival points were spent: {exception}");
            return new RushOutcome.Failed();
        }
        Spend(found, cost);
        // Reports the cost as paid even when Spend was refused or threw, because the machine has
        // already finished.
        return new RushOutcome.Rushed(name, cost);
    }

    /// A refused deduction keeps the machine complete but is said plainly in the log.
    private void Spend(FoundMachine found, int cost)
    {
        string machine = $"{MachineKinds.Key(found.Row.Kind)} {found.Row.Id}";
        try
        {
            if (found.World._SurvivalResultsManager.TrySpendSurvivalPoint(cost))
                _log($"rushed {machine} for {cost} survival points");
            else
                _log($"rushed {machine}, but the game refused to take {cost} survival points");
        }
        catch (Exception exception)
        {
            _log($"rushed {machine}, but taking {cost} survival points failed: {exception}");
        }
    }

    /// Moves the machine's start back so its run reads as finished now.
    private static bool Complete(FoundMachine found)
    {
        Furniture furniture = found.Furniture;
        int total = found.NowSeconds;
        int hour = total / SecondsPerHour;
        switch (found.Row.Kind)
        {
            case MachineKind.Shredder:
                if (AgentTools.GetAgentComponent<ShredderComponent>(furniture) is { } shredder)
                {
                    // For example, with the current total at 5000 and a 600-second run, the start
                    // becomes 4400, so the elapsed time equals the run.
                    shredder.StartTotalSeconds = total - shredder.TotalSeconds;
                    return true;
                }
                break;
            case MachineKind.RationPress:
                if (AgentTools.GetAgentComponent<CompressorComponent>(furniture) is { } press)
                {
                    press.StartTotalSeconds = total - press.TotalSeconds;
                    return true;
                }
                break;
            case MachineKind.Brewing:
                if (AgentTools.GetAgentComponent<BrewComponent>(furniture) is { } brew)
                {
                    // Brewing counts in hours; after the start moves back, TryFinishBrew is left
                    // to the game to complete the brew.
                    brew.StartHour = hour - brew.TotalHours;
                    furniture.TryFinishBrew();
                    return true;
                }
                break;
            case MachineKind.DyeVat:
                if (AgentTools.GetAgentComponent<DyeComponent>(furniture) is { } dye)
                {
                    // A dye run lasts buckets times hours per bucket: 3 buckets at 2 hours each
                    // move the start 6 hours back.
                    dye.StartHour = hour - dye.ResultCount * dye.HoursPerBucket;
                    furniture.TryFinishDye();
                    return true;
                }
                break;
            case MachineKind.Cooking:
                if (AgentTools.GetAgentComponent<CookingComponent>(furniture) is { } cooking)
                {
                    cooking.CookStartTotalSeconds = total - cooking.CookDuration;
                    return true;
                }
                break;
            case MachineKind.Drone:
                if (AgentTools.GetAgentComponent<DroneTripComponent>(furniture) is { } drone)
                {
                    // A drone has no start to move; its return time is set to the current seconds
                    // instead.
                    drone.ReturnSec = total;
                    return true;
                }
                break;
        }
        return false;
    }
}
