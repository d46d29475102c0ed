/*
 * Turns the game's machine rows and service verdicts into the bilingual strings the overview
 * window, its head bar and its finish toasts display, and holds every fixed English and Chinese
 * line as a read-only Phrase pair. Phrase pairs are chosen with Pick(isChinese), and Say fills
 * numbered slots, so every method takes the language flag and keeps no state of its own. State and
 * Hint share one pattern: a few kind-and-state pairs for drones, generators and plants are matched
 * first, and every other row falls through to a plain per-state switch. Clock builds TimeText
 * values into a RowClock for the card's two clock lines, and ToastBody reuses Name, so a toast
 * heading and a card heading show the same machine name. An enum value no switch knows throws
 * ArgumentOutOfRangeException, except that Product turns null contents into an empty string and
 * ToastTitle has a general fallback.
 */
using System;

namespace MachineSpeed.Core;

/// <summary>
/// Turns a <see cref="MachineRow"/> into the short bilingual words and clock
/// pairs one row shows, and holds the lines of the card list, the head bar
/// and every message the player sees.
///
/// A machine's own name comes from the game and is used verbatim.
/// </summary>
public static class OverviewTexts
{
    /// <summary>
    /// The window title.
    /// </summary>
    public static readonly Phrase Title = new("Machines", "机器总览");

    /// <summary>
    /// The title-bar button's tip.
    /// </summary>
    public static readonly Phrase ButtonTip = new(
        "Every machine at home: what it is making and when it is done.",
        "基地里的所有机器：正在制作什么、何时完成。");

    /// <summary>
    /// The line under the title while away from home.
    /// </summary>
    public static readonly Phrase Away = new(
        "Machines are listed at home only.",
        "只在基地时列出机器。");

    /// <summary>
    /// The body line when nothing is loaded to ask the game.
    /// </summary>
    public static readonly Phrase NoGame = new(
        "Load a game first.",
        "请先载入游戏。");

    /// <summary>
    /// The body line when the game is loaded and nothing is built yet.
    /// </summary>
    public static readonly Phrase Empty = new(
        "No machines at home yet.",
        "基地里还没有机器。");

    /// <summary>
    /// The caption above the balance on the plate.
    /// </summary>
    public static readonly Phrase PointsLabel = new("Survival Points", "生存点");

    /// <summary>
    /// The plate's count fallback while nothing needs the player.
    /// </summary>
    /// <param name="0">How many machines there are.</param>
    public static readonly Phrase AtHome = new(
        "{0} at home", "基地里 {0} 台");

    /// <summary>
    /// The plate's count once something waits on the player.
    /// </summary>
    /// <param name="0">How many machines wait on the player.</param>
    public static readonly Phrase NeedYou = new("{0} need you", "{0} 台待处理");

    /// <summary>
    /// The heading of the ready section.
    /// </summary>
    public static readonly Phrase NeedsSection = new("Needs you", "待处理");

    /// <summary>
    /// The heading of the running section.
    /// </summary>
    public static readonly Phrase WorkingSection = new("Working", "进行中");

    /// <summary>
    /// The heading of the quiet section.
    /// </summary>
    public static readonly Phrase IdleSection = new("Idle", "闲置");

    /// <summary>
    /// The word beside the shortcut chip.
    /// </summary>
    public static readonly Phrase ToClose = new("to close", "关闭");

    /// <summary>
    /// A machine that is busy.
    /// </summary>
    public static readonly Phrase Running = new("Running", "运行中");

    /// <summary>
    /// A machine caught mid step.
    /// </summary>
    public static readonly Phrase Paused = new("Paused", "已暂停");

    /// <summary>
    /// A machine with nothing loaded.
    /// </summary>
    public static readonly Phrase Idle = new("Idle", "闲置");

    /// <summary>
    /// A machine that has finished.
    /// </summary>
    public static readonly Phrase Done = new("Done", "完成");

    /// <summary>
    /// A generator that stopped for lack of fuel.
    /// </summary>
    public static readonly Phrase OutOfFuel = new("Out of fuel", "燃料耗尽");

    /// <summary>
    /// A drone back home with its haul.
    /// </summary>
    public static readonly Phrase DroneBack = new("Back", "成功返回");

    /// <summary>
    /// A generator that was switched off deliberately.
    /// </summary>
    public static readonly Phrase GeneratorOff = new("Off", "已关闭");

    /// <summary>
    /// A plant with something ready to pick.
    /// </summary>
    public static readonly Phrase PlantsReady = new("Ready", "可收获");

    /// <summary>
    /// The word after a work machine's remaining time.
    /// </summary>
    public static readonly Phrase LeftWord = new("left", "剩余");

    /// <summary>
    /// The word after a work machine's finish time.
    /// </summary>
    public static readonly Phrase DoneWord = new("done", "完成");

    /// <summary>
    /// The word after a running generator's fuel tank.
    /// </summary>
    public static readonly Phrase FuelLeftWord = new("fuel left", "燃料剩余");

    /// <summary>
    /// The word after a running generator's fuel running out.
    /// </summary>
    public static readonly Phrase FuelUntilWord = new("fuel until", "燃料可用到");

    /// <summary>
    /// The hint under a finished work machine.
    /// </summary>
    public static readonly Phrase HintTakeOut = new("Ready to take out", "可以取出");

    /// <summary>
    /// The hint under a drone back with its haul.
    /// </summary>
    public static readonly Phrase HintDroneBack = new("Back with its haul", "已带回物资");

    /// <summary>
    /// The hint under a plant with something ready.
    /// </summary>
    public static readonly Phrase HintHarvest = new("Ready to harvest", "可以收获");

    /// <summary>
    /// The hint under an out of fuel generator.
    /// </summary>
    public static readonly Phrase HintAddFuel = new("Add fuel to restart", "加燃料后继续");

    /// <summary>
    /// The hint under an empty work machine.
    /// </summary>
    public static readonly Phrase HintNothingLoaded = new("Nothing loaded", "没有放入材料");

    /// <summary>
    /// The hint under a drone ready to go out.
    /// </summary>
    public static readonly Phrase HintDroneHome = new("Ready to send out", "可以派出");

    /// <summary>
    /// The hint under a caught mid step machine.
    /// </summary>
    public static readonly Phrase HintPaused = new("Paused at the machine", "在机器上暂停");

    /// <summary>
    /// The hint under a generator switched off deliberately.
    /// </summary>
    public static readonly Phrase HintSwitchedOff = new("Switched off", "已关闭");

    /// <summary>
    /// The finish time beside the game clock at the head of bar.
    /// </summary>
    /// <param name="0">The finish time.</param>
    public static readonly Phrase HeadBarAt = new("at {0}", "{0}完成");

    /// <summary>
    /// A machine containing one loose item.
    /// </summary>
    public static readonly Phrase OneItem = new("1 item", "1 件物品");

    /// <summary>
    /// A machine containing several loose items.
    /// </summary>
    /// <param name="0">How many items.</param>
    public static readonly Phrase ManyItems = new("{0} items", "{0} 件物品");

    /// <summary>
    /// A plant with some growing and some ready.
    /// </summary>
    /// <param name="0">How many growing.</param>
    /// <param name="1">How many ready.</param>
    public static readonly Phrase PlantCounts = new(
        "{0} growing, {1} ready", "{0} 株生长中，{1} 株可收获");

    /// <summary>
    /// The rush button's label.
    /// </summary>
    public static readonly Phrase RushLabel = new("Rush", "加速完成");

    /// <summary>
    /// The rush button's tip while it will succeed.
    /// </summary>
    /// <param name="0">At-once cost in survival points.</param>
    public static readonly Phrase RushTip = new(
        "Finish now for {0} survival points", "花费 {0} 生存点立即完成");

    /// <summary>
    /// The dim button's tip while the balance is below the cost.
    /// </summary>
    /// <param name="0">The at-once cost.</param>
    /// <param name="1">The current balance.</param>
    public static readonly Phrase RushTooFewTip = new(
        "Needs {0} survival points, you have {1}", "需要生存点：{0}，拥有生存点：{1}");

    /// <summary>
    /// The pair of figures shown beside a dim button.
    /// </summary>
    /// <param name="0">The at-once cost.</param>
    /// <param name="1">The current balance.</param>
    public static readonly Phrase RushTooFewShort = new("Need {0}, have {1}", "需要 {0}，拥有 {1}");

    /// <summary>
    /// The message once rushing finished the job.
    /// </summary>
    /// <param name="0">The machine's game given name.</param>
    /// <param name="1">How much it cost.</param>
    public static readonly Phrase Rushed = new(
        "Finished {0} for {1} survival points", "已花费 {1} 生存点完成「{0}」");

    /// <summary>
    /// The outcome for an at-once cost above the balance.
    /// </summary>
    public static readonly Phrase TooFewPoints = new(
        "Not enough survival points", "生存点不足");

    /// <summary>
    /// The outcome for a machine that reports no fixed at-once cost.
    /// </summary>
    public static readonly Phrase NotRushable = new(
        "This machine cannot be rushed now", "此机器现在无法加速完成");

    /// <summary>
    /// The outcome that refused the spend after the gate opened.
    /// </summary>
    public static readonly Phrase RushFailed = new(
        "Rush failed, nothing was spent", "加速完成失败，未花费生存点");

    /// <summary>
    /// The collect button's label.
    /// </summary>
    public static readonly Phrase CollectLabel = new("Collect", "收取");

    /// <summary>
    /// The message once the survivor is on the way.
    /// </summary>
    /// <param name="0">The machine's game given name.</param>
    public static readonly Phrase CollectQueued = new(
        "Going to collect from {0}", "前往「{0}」收取");

    /// <summary>
    /// The outcome for a machine holding nothing now.
    /// </summary>
    public static readonly Phrase NothingToCollect = new(
        "Nothing to collect here now", "这台机器现在没有可收取的东西");

    /// <summary>
    /// The outcome that refused the dispatch after the gate opened.
    /// </summary>
    public static readonly Phrase CollectFailed = new(
        "Could not send your survivor to collect",
        "无法前往收取");

    /// <summary>
    /// The game-style source line on the finish toast.
    /// </summary>
    public static readonly Phrase ToastSource = new("Machine Speed", "机器加速");

    /// <summary>
    /// Which machine kind this is, in the chosen language.
    /// </summary>
    /// <param name="kind">The machine's kind.</param>
    /// <param name="isChinese">The chosen language.</param>
    public static string KindName(MachineKind kind, bool isChinese) => kind switch
    {
        MachineKind.Shredder => new Phrase("Shredder", "粉碎机").Pick(isChinese),
        MachineKind.RationPress => new Phrase("Ration Press", "口粮压制机").Pick(isChinese),
        MachineKind.DyeVat => new Phrase("Dye vat", "染料桶").Pick(isChinese),
        MachineKind.Brewing => new Phrase("Brewing barrel", "酿酒桶").Pick(isChinese),
        MachineKind.Cooking => new Phrase("Stove", "燃气灶/火锅").Pick(isChinese),
        MachineKind.Drone => new Phrase("Drone", "无人机").Pick(isChinese),
        MachineKind.Generator => new Phrase("Fuel generator", "燃油发电机").Pick(isChinese),
        MachineKind.Compost => new Phrase("Compost bin", "堆肥箱").Pick(isChinese),
        MachineKind.Plants => new Phrase("Plants", "植物").Pick(isChinese),
        _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, null),
    };

    /// <summary>
    /// A row's heading: its game given name, verbatim, falling back to the
    /// kind's name when the game reports none.
    /// </summary>
    /// <param name="row">The machine row.</param>
    /// <param name="isChinese">The chosen language, used by the fallback.</param>
    public static string Name(MachineRow row, bool isChinese) =>
        !string.IsNullOrWhiteSpace(row.Name) ? row.Name : KindName(row.Kind, isChinese);

    /// <summary>
    /// What a machine holds, written for the card: a named product by its
    /// name, a plant as growing and ready, loose items as a count, and nothing
    /// as an empty line.
    /// </summary>
    /// <param name="contents">The machine's contents.</param>
    /// <param name="isChinese">The chosen language.</param>
    public static string Product(Contents contents, bool isChinese) => contents switch
    {
        Contents.Named named => named.Name,
        Contents.Items items => items.Count == 1
            ? OneItem.Pick(isChinese)
            : ManyItems.Say(isChinese, items.Count),
        Contents.Plants plants => PlantCounts.Say(isChinese, plants.Growing, plants.Ready),
        null => "",
        _ => throw new ArgumentOutOfRangeException(nameof(contents), contents, null),
    };

    /// <summary>
    /// The short word for a row's state. Drone, generator and plant rows read
    /// differently from other machines in some states.
    /// </summary>
    /// <param name="row">The machine row.</param>
    /// <param name="isChinese">The chosen language.</param>
    public static string State(MachineRow row, bool isChinese) =>
        row.Kind switch
        {
            MachineKind.Drone when row.State is MachineState.Finished =>
                DroneBack.Pick(isChinese),
            MachineKind.Generator when row.State is MachineState.Paused =>
                GeneratorOff.Pick(isChinese),
            MachineKind.Plants when row.State is MachineState.Finished =>
                PlantsReady.Pick(isChinese),
            _ => row.State switch
            {
                MachineState.Running => Running.Pick(isChinese),
                MachineState.Paused => Paused.Pick(isChinese),
                MachineState.Idle => Idle.Pick(isChinese),
                MachineState.Finished => Done.Pick(isChinese),
                MachineState.OutOfFuel => OutOfFuel.Pick(isChinese),
                _ => throw new ArgumentOutOfRangeException(
                    nameof(row), row.State, null),
            },
        };

    /// <summary>
    /// The pair the two clock lines show, or nothing at all for a row carrying
    /// no clock: idle, finished and out of fuel rows show their state alone,
    /// and a paused row shows only its remaining time.
    ///
    /// For a running machine the two lines are the remaining time and the
    /// absolute finish time; which one leads the card is the player's
    /// preference. For a generator the same pairing reads with the fuel words,
    /// since its finish time is when the fuel runs out.
    /// </summary>
    /// <param name="row">The machine row.</param>
    /// <param name="nowSeconds">Total elapsed game time now.</param>
    /// <param name="isFinishClock">Whether the finish time is the main line.</param>
    /// <param name="isChinese">The chosen language.</param>
    public static RowClock? Clock(
        MachineRow row, long nowSeconds, bool isFinishClock, bool isChinese)
    {
        // The guard returns null in two cases: the row reports no remaining seconds, or its state
        // is neither Running nor Paused. The `is not { } remain` pattern binds remain only when a
        // value is present, so the rest of the method never sees a missing value. An Idle,
        // Finished or OutOfFuel row gets no clock even if it still carries a remaining figure, and
        // a Running row with no figure also gets none. For example, a finished dye vat reporting 0
        // seconds left still returns null and shows only its state word.
        if (row.RemainSeconds is not { } remain
            || row.State is not (MachineState.Running or MachineState.Paused))
            return null;

        // Only the Generator kind switches to the fuel words, because its countdown is the fuel
        // tank rather than a job. Drones, plants, compost bins and every other kind read with the
        // plain "left" and "done" words. A generator the player switched off arrives here as
        // Paused, so its State reads "Off" while this clock still shows a "fuel left" line.
        var isGenerator = row.Kind == MachineKind.Generator;
        // The remaining-time reading is built before the state check because both Paused and
        // Running rows show it. Its number comes from GameClock.Left applied to the bound remain,
        // and its word is the left or fuel-left phrase in the chosen language. The value and the
        // word stay in separate TimeText fields so the card can paint them differently.
        var left = new TimeText(
            GameClock.Left(remain, isChinese),
            (isGenerator ? FuelLeftWord : LeftWord).Pick(isChinese));
        // A Paused row returns here with the remaining time as Main and Other left null. The
        // player's isFinishClock preference therefore has no effect on paused rows, and nowSeconds
        // is never read for them. Only a Running row goes on to get a finish reading, so a
        // non-null Other always means the machine is running.
        if (row.State is not MachineState.Running) return new RowClock(left, null);

        // The finish reading passes nowSeconds and the remaining seconds to GameClock.Finish.
        // HeadBarFinish makes the same call with the same arguments, so the card and the head bar
        // agree whenever they are given the same moment and the same remaining time. For a
        // generator the word reads "fuel until", because its finish moment is when the tank
        // empties.
        var finish = new TimeText(
            GameClock.Finish(nowSeconds, remain, isChinese),
            (isGenerator ? FuelUntilWord : DoneWord).Pick(isChinese));
        // Both readings are present for a running row, and only their order follows the
        // preference. For example, a running shredder with isFinishClock true returns finish as
        // Main and left as Other, so the finish time with "done" leads and the remaining time with
        // "left" comes second. With false, the remaining time leads. A running generator swaps its
        // "fuel until" and "fuel left" lines the same way.
        return isFinishClock ? new RowClock(finish, left) : new RowClock(left, finish);
    }

    /// <summary>
    /// What a row asks for, in words. Empty for a running machine.
    /// </summary>
    /// <param name="row">The machine row.</param>
    /// <param name="isChinese">The chosen language.</param>
    public static string Hint(MachineRow row, bool isChinese) =>
        row.Kind switch
        {
            MachineKind.Drone when row.State is MachineState.Finished =>
                HintDroneBack.Pick(isChinese),
            MachineKind.Plants when row.State is MachineState.Finished =>
                HintHarvest.Pick(isChinese),
            MachineKind.Generator when row.State is MachineState.Paused =>
                HintSwitchedOff.Pick(isChinese),
            MachineKind.Drone when row.State is MachineState.Idle =>
                HintDroneHome.Pick(isChinese),
            _ => row.State switch
            {
                MachineState.Finished => HintTakeOut.Pick(isChinese),
                MachineState.OutOfFuel => HintAddFuel.Pick(isChinese),
                MachineState.Paused => HintPaused.Pick(isChinese),
                MachineState.Idle => HintNothingLoaded.Pick(isChinese),
                MachineState.Running => "",
                _ => throw new ArgumentOutOfRangeException(
                    nameof(row), row.State, null),
            },
        };

    /// <summary>
    /// The finish word at the head of bar while a pinned machine is working,
    /// e.g. "at 13:54".
    /// </summary>
    /// <param name="nowSeconds">Total elapsed game time now.</param>
    /// <param name="remainSeconds">The machine's remaining game seconds.</param>
    /// <param name="isChinese">The chosen language.</param>
    public static string HeadBarFinish(
        long nowSeconds, double remainSeconds, bool isChinese) =>
        HeadBarAt.Say(isChinese, GameClock.Finish(nowSeconds, remainSeconds, isChinese));

    /// <summary>
    /// The message a rush outcome shows in the tip.
    /// </summary>
    /// <param name="outcome">The service's verdict.</param>
    /// <param name="isChinese">The chosen language.</param>
    public static string Describe(RushOutcome outcome, bool isChinese) => outcome switch
    {
        RushOutcome.Rushed rushed => Rushed.Say(isChinese, rushed.Name, rushed.Cost),
        RushOutcome.TooFew => TooFewPoints.Pick(isChinese),
        RushOutcome.NotRushable => NotRushable.Pick(isChinese),
        RushOutcome.Failed => RushFailed.Pick(isChinese),
        _ => throw new ArgumentOutOfRangeException(nameof(outcome), outcome, null),
    };

    /// <summary>
    /// The message a collect outcome shows in the tip.
    /// </summary>
    /// <param name="outcome">The service's verdict.</param>
    /// <param name="isChinese">The chosen language.</param>
    public static string Describe(CollectOutcome outcome, bool isChinese) => outcome switch
    {
        CollectOutcome.Queued queued => CollectQueued.Say(isChinese, queued.Name),
        CollectOutcome.NotReady => NothingToCollect.Pick(isChinese),
        CollectOutcome.Failed => CollectFailed.Pick(isChinese),
        _ => throw new ArgumentOutOfRangeException(nameof(outcome), outcome, null),
    };

    /// <summary>
    /// The title of a finish notification: what happened; the machine rides
    /// on the body instead.
    /// </summary>
    /// <param name="note">The announcement.</param>
    /// <param name="isChinese">The chosen language.</param>
    public static string ToastTitle(DoneNote note, bool isChinese) =>
        note.What == DoneWhat.OutOfFuel
            ? new Phrase("Generator out of fuel", "发电机燃料耗尽").Pick(isChinese)
            : note.Row.Kind switch
            {
                MachineKind.Brewing =>
                    new Phrase("Brew ready", "酒已酿好").Pick(isChinese),
                MachineKind.Shredder =>
                    new Phrase("Shredder finished", "粉碎机已完成").Pick(isChinese),
                MachineKind.RationPress =>
                    new Phrase("Ration Press finished", "口粮压制机已完成").Pick(isChinese),
                MachineKind.DyeVat =>
                    new Phrase("Dye ready", "染料已完成").Pick(isChinese),
                MachineKind.Cooking =>
                    new Phrase("Dish ready", "菜已做好").Pick(isChinese),
                MachineKind.Drone =>
                    new Phrase("Drone back", "无人机已返回").Pick(isChinese),
                _ => new Phrase("Machine finished", "机器已完成").Pick(isChinese),
            };

    /// <summary>
    /// The body of a finish notification: the machine and, where the game gave
    /// one, what it holds.
    /// </summary>
    /// <param name="note">The announcement.</param>
    /// <param name="isChinese">The chosen language, used by the fallback.</param>
    public static string ToastBody(DoneNote note, bool isChinese)
    {
        // The heading is the game's own name, kept verbatim, or the kind's name when the game's
        // name is null or whitespace. The language flag therefore changes only that fallback,
        // never a name the game supplied. Reusing Name here keeps the toast body and the card
        // heading identical for the same row.
        var name = Name(note.Row, isChinese);
        // The property pattern matches only Named contents whose Name is non-null, and the
        // whitespace check then drops blank product names. In every other case the body is the
        // machine name alone: item counts, plant counts, null contents, or a missing or blank
        // product. For example, a plant row with some plants ready produces just its name, because
        // the plant tallies shown on the card are never copied into the toast.
        if (note.Row.Contents is not Contents.Named { Name: { } product }
            || string.IsNullOrWhiteSpace(product))
            return name;

        // The separator depends on the language: a full-width colon with no space for Chinese, an
        // ASCII colon and a space for English. For example, an unnamed brewing row holding a Named
        // product "Ale", read in English, gives "Brewing barrel: Ale". The same row in Chinese
        // joins the fallback "酿酒桶" and the product with "：".
        return name + (isChinese ? "：" : ": ") + product;
    }
}
