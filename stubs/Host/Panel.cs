/*
 * The player opens a machine's panel: prints the numbers the game's panel shows.
 */
using GameCore.HotUpdate.Battle.Logic;

namespace Host;

public static class Panel
{
    public static void Print(Furniture machine)
    {
        switch (machine.Label)
        {
            case "brew":
                var brew = machine.BuildBrewPanelData();
                Console.WriteLine($"panel brew: state {brew.State}, total {brew.TotalHours} h, remain {brew.RemainHours} h, {brew.ResultCount} bottles");
                break;
            case "dye":
                var dye = machine.BuildDyePanelData();
                Console.WriteLine($"panel dye: {dye.HoursPerBucket} h a bucket, {dye.PreviewTotalHours} h in all, "
                    + $"{dye.CurrentBucketRemainSeconds} s left on this bucket, {dye.TotalRemainSeconds} s left in all");
                break;
            case "shredder":
                var shredder = machine.BuildShredderPanelData();
                Console.WriteLine($"panel shredder: {shredder.QueueTotalCount} queued, {shredder.WaitSeconds} s an item");
                break;
            case "stove":
                var stove = machine.Get<CookingComponent>();
                var left = stove.State == CookingState.Idle ? 0
                    : stove.CookDuration - ((stove.State == CookingState.Paused ? stove.PauseStartTotalSeconds : BattleLogicWorld.Now) - stove.CookStartTotalSeconds);
                Console.WriteLine($"panel stove: {Math.Max(0, left) / 60:0} min left, fuel {stove.Fuel:0.00}");
                break;
            default:
                Console.WriteLine(machine.Describe());
                break;
        }
    }
}
