/*
 * Sets up the add-on when the plugin loads. It opens a log and binds one speed entry per machine
 * in the Machines section, along with fuel, preset, day-length and auto-start entries. If the
 * config lacked that section, it also copies brewing and cooking speeds from the ActionSpeedConfig
 * file. It then installs the Harmony patches and hands each speed entry to a PlannedSpeeds, which
 * combines it with the preset and passes the result to that patch's Use method; cooking and fuel
 * share one handler. Day-length changes reach the speeds through PlannedSpeeds.Reapply, and a
 * MachineTicker component is added last.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using MachineSpeed.Adapters;
using MachineSpeed.Core;

namespace MachineSpeed;

[BepInPlugin(Guid, "Machine Speed", Version)]
[BepInDependency(OptionalLive.ToolkitGuid, OptionalLive.ToolkitVersion)]
[BepInDependency(DayLengthWorld.DayLengthGuid, BepInDependency.DependencyFlags.SoftDependency)]
public sealed class Plugin : BasePlugin
{
    private const string Guid = "com.dev.survivallog.machinespeed";
    private const string Version = "0.8.1";
    private const string Section = "Machines";
    private const string ActionSpeedConfig = "com.dev.survivallog.actionspeed.cfg";
    private const string Range = "From 0.25 to 100000: 1 is the game's pace, 2 is twice as fast, a very high number makes it almost instant. 0 or less counts as 1.";
    private const string RangeChinese = "范围 0.25 到 100000：1 为游戏原速，2 为两倍速，数值很大时几乎立即完成。0 或更小按 1 计算。";

    public override void Load()
    {
        var log = new SpeedLog(Log, Path.Combine(Paths.BepInExRootPath, "machine-speed.log"));
        log.TrimIfLarge();
        // The check runs before any Bind call below, because binding writes the Machines section
        // into the file. It also runs on the raw file text, so a missing or unreadable file is
        // judged on the result of parsing empty text.
        bool merging = !ReadsAs(Config.ConfigFilePath, text => ConfigText.HasSection(text, Section), log.Write);
        // Each machine gets a float entry defaulting to 1, with the English and Chinese
        // descriptions joined by a newline.
        var shredder = Bind("Shredder", "the shredder.", "粉碎机的速度。");
        var rationPress = Bind("RationPress", "the Ration Press.", "口粮压制机的速度。");
        var dyeVat = Bind("DyeVat", "the dye vat.", "染料桶的速度。");
        var plantGrowth = Bind("PlantGrowth", "plant growth.", "植物生长的速度。");
        var drone = Bind("DroneTrips", "drone trips: a faster trip brings the drone back sooner.",
            "无人机出行的速度：越快，无人机越早返回。");
        var brewing = Bind("Brewing", "brewing alcohol.", "酿酒的速度。");
        var cooking = Bind("Cooking", "cooking at a stove or hot pot.", "在燃气灶或火锅上烹饪的速度。");
        var compost = Bind("Compost", "compost bins turning food into compost.", "堆肥箱把食物变成堆肥的速度。");
        OptionalUiSize.Bind(Config);
        // Fuel is bound apart from the cooking speed, so a faster cook does not by itself change
        // how much fuel a dish uses. FuelUse.From later limits the value to its range.
        var cookingFuel = Config.Bind(Section, "CookingFuel", 1f,
            "How much fuel a stove or hot pot uses for each dish, whatever the cooking speed: "
            + "1 is the game's amount, 0.5 is half, 0 uses none, 2 is twice as much. From 0 to 20; less than 0 counts as 1.\n"
            + "燃气灶或火锅每道菜消耗的燃料，与烹饪速度无关：1 为游戏原量，0.5 为一半，0 不消耗，2 为两倍。范围 0 到 20，小于 0 按 1 计算。");
        // The default is Custom, so each machine's own entry applies until another preset is
        // picked.
        var preset = Config.Bind(Section, "Preset", Preset.Custom,
            "Sets every machine speed at once. Custom uses each machine's own speed setting; Vanilla is the game's pace; "
            + "Relaxed is 2x; Fast is 5x; Instant is 100000x, almost instant. CookingFuel keeps its own setting.\n"
            + "一次设置所有机器的速度。Custom 使用各台机器自己的速度设置；Vanilla 为游戏原速；"
            + "Relaxed 为两倍速；Fast 为五倍速；Instant 为 100000 倍速，几乎立即完成。CookingFuel 仍按自己的设置。");
        var followDayLength = Config.Bind(Section, "FollowDayLength", false,
            "When the Day Length mod makes days longer or shorter, machines keep their pace in real time: "
            + "with days twice as long, every machine speed is doubled, on top of the preset. Day Length applies its setting "
            + "when a save loads, and this follows it from then. Does nothing without Day Length. CookingFuel is not changed.\n"
            + "当「昼夜时长」模组让一天变长或变短时，机器在现实时间里保持原来的工作节奏："
            + "一天变为两倍长时，所有机器速度也翻倍，并叠加在预设之上。「昼夜时长」在读取存档时应用其设置，本项从那时起跟随。"
            + "未安装「昼夜时长」时不起作用。CookingFuel 不受影响。");
        var shredderAutoStart = Config.Bind(Section, "ShredderAutoStart", false,
            "Start an idle shredder by itself when you put items into it, as if you pressed Start. "
            + "Taking items out does not start it, so a shredder you stopped stays stopped until you add more. "
            + "It still needs power and room for what it makes.\n"
            + "向闲置的粉碎机放入物品时自动开始粉碎，如同按下开始按钮。"
            + "取出物品不会让它开始，所以你停下的粉碎机在再次放入物品前保持停止。粉碎机仍需要电力和放产物的空间。");
        // The import runs only on a config without the Machines section, so later starts never
        // overwrite speeds the player has set. It must come after brewing and cooking are bound,
        // because it assigns their Value.
        if (merging)
            ImportFromActionSpeed(brewing, cooking, log.Write);
        // The Harmony instance is identified by the plugin's Guid and shared by every patch below.
        var harmony = new Harmony(Guid);
        log.Write("===== Machine Speed " + Version + " started");
        // Every patch is installed before any speed is handed to it through Watch further down.
        ShredderPatch.Apply(harmony, log);
        RationPressPatch.Apply(harmony, log);
        PlantGrowthPatch.Apply(harmony, log);
        DroneTripPatch.Apply(harmony, log);
        CookingPatch.Apply(harmony, log);
        CookingFuelPatch.Apply(harmony, log);
        BrewingPatch.Apply(harmony, log);
        DyeVatPatch.Apply(harmony, log);
        CompostPatch.Apply(log);
        ShredderAutoStart.Apply(harmony, log);
        AmountPatches.Apply(this, harmony, log);
        HourJobs.UseLog(log);
        TimerPage.UseLog(log);
        // PlannedSpeeds is built before DayLengthWorld.Apply, because its Reapply is passed there
        // as the callback for day-length changes.
        var speeds = new PlannedSpeeds(preset, log.Write);
        DayLengthWorld.Apply(harmony, log, speeds.Reapply);
        speeds.Watch(shredder, ShredderPatch.Use);
        speeds.Watch(rationPress, RationPressPatch.Use);
        speeds.Watch(plantGrowth, PlantGrowthPatch.Use);
        speeds.Watch(drone, DroneTripPatch.Use);
        speeds.Watch(brewing, BrewingPatch.Use);
        speeds.Watch(dyeVat, DyeVatPatch.Use);
        speeds.Watch(compost, CompostPatch.Use);
        // This handler is tied to both the cooking and cookingFuel entries, so changing either one
        // recomputes both the cooking speed and the fuel use together.
        speeds.Watch(() =>
        {
            var speed = speeds.For(cooking);
            var fuel = FuelUse.From(cookingFuel.Value);
            // The key reads "Machines/CookingFuel". A note comes back only when the written fuel
            // value was clamped or rejected, and only then is it logged.
            var note = fuel.Complaint(Section + "/" + cookingFuel.Definition.Key);
            if (note != null)
                log.Write(note);
            CookingPatch.Use(speed);
            CookingFuelPatch.Use(speed, fuel);
        }, cooking, cookingFuel);
        // The two switches go through OptionalLive rather than PlannedSpeeds, because the preset
        // does not apply to them.
        OptionalLive.Watch(followDayLength, DayLengthWorld.Use);
        OptionalLive.Watch(shredderAutoStart, ShredderAutoStart.Use);
        Overview.Install(this, Config, harmony, log);
        StartClock(log);
    }

    /// <summary>Brewing, dyeing and compost are advanced by a component of their own;
    /// without it they stay at the game's pace.</summary>
    private void StartClock(SpeedLog log)
    {
        // A failure to add the component is caught, so Load still finishes with every patch and
        // watcher already in place.
        try { AddComponent<MachineTicker>(); }
        catch (Exception e)
        {
            log.Write("could not start the clock for brewing, dyeing and compost, they stay at the game's pace: " + e.Message);
        }
    }

    /// <summary>
    /// Each entry is stored under the Machines section with a default of 1. Its description is the
    /// English speed text and range, then a newline, then the Chinese text.
    /// </summary>
    private ConfigEntry<float> Bind(string key, string work, string workChinese) =>
        Config.Bind(Section, key, 1f, $"Speed of {work} {Range}\n{workChinese}{RangeChinese}");

    private void ImportFromActionSpeed(ConfigEntry<float> brewing, ConfigEntry<float> cooking, Action<string> log)
    {
        string old = Path.Combine(Paths.ConfigPath, ActionSpeedConfig);
        // Without the old file there is nothing to import, and the new config is neither saved nor
        // logged.
        if (!File.Exists(old)) return;
        // Reading through ReadsAs means a read or parse failure is logged and yields the result of
        // parsing empty text rather than throwing.
        var taken = ReadsAs(old, ConfigText.ReadOldActionSpeed, log);
        // Only values found in the old file are copied; a null leaves that entry as bound.
        if (taken.Brewing is { } x) brewing.Value = x;
        if (taken.Cooking is { } y) cooking.Value = y;
        // When neither value was found, nothing is saved or logged.
        if (taken.Brewing == null && taken.Cooking == null) return;
        // If saving fails, the imported values still hold in memory for this session.
        try { Config.Save(); }
        catch (Exception e) { log("could not save the brewing and cooking speeds taken from Action Speed: " + e.Message); }
        // The 0.## format trims trailing zeros, so 2 and 1.5 print as "took brewing x2 and cooking
        // x1.5 …".
        log($"took brewing x{brewing.Value:0.##} and cooking x{cooking.Value:0.##} from Action Speed's config");
    }

    /// <summary>The file's text, or "" when it is missing or cannot be read, so a parse of
    /// "" gives the defaults it would give a normal read.</summary>
    private static T ReadsAs<T>(string path, Func<string, T> parse, Action<string> log)
    {
        // An exception from reading the file or from parse on its text is caught, and parse is
        // then run again on empty text.
        try { return parse(File.Exists(path) ? File.ReadAllText(path) : ""); }
        catch (Exception e) { log("could not read " + Path.GetFileName(path) + ": " + e.Message); return parse(""); }
    }
}
