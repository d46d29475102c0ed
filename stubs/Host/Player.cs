/*
 * The player's commands, as the README lists them: each one is what the player does in the game,
 * carried out through the game stand-in's own methods, followed by a frame.
 */
using System.Globalization;
using BepInEx.Unity.IL2CPP;
using ExiledToolkit;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using GameCore.HotUpdate.Language;
using GameCore.HotUpdate.ReduxUI;
using UnityEngine;

namespace Host;

public sealed class Player(BasePlugin plugin)
{
    private static BattleLogicWorld World => BaseSingleton<BattleLogicWorld>.IsInstanceCreated ? BattleLogicWorld.Instance : null;

    public void Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var key = KeyCode.None;
        try
        {
            switch (words[0])
            {
                case "load": GameSaveManager.LoadSave(); break;
                case "away" or "home": InWorld(() => ExploreSearchStateManager.GoTo(words[0] == "home")); break;
                case "wait": Wait(double.Parse(words[1], CultureInfo.InvariantCulture)); return;
                case "set": Set(words[1], words[2], string.Join(' ', words.Skip(3))); break;
                case "lang": SettingManager.Instance.Language = words[1]; Console.WriteLine("language: " + words[1]); break;
                case "web": ReduxUISystem.Instance.GetWebUILayer().canvasWebViewPrefab.WebView.HandleMessageEmitted(line[4..].Trim()); break;
                case "key": key = Enum.Parse<KeyCode>(words[1], true); break;
                case "toast": if (!Toasts.ClickNewest()) Console.WriteLine("there is no toast"); break;
                case "show": InWorld(Show); break;
                case "start": InWorld(() => Start(Machine(words[1]))); break;
                case "add": InWorld(() => Add(Machine(words[1]), words[2], int.Parse(words[3], CultureInfo.InvariantCulture))); break;
                case "harvest": InWorld(() => Said(new AE_HarvestPlant().Execute(Machine(words[1]).Get<PlantComponent>()), "nothing to harvest")); break;
                case "hit": InWorld(() => Machine(words[1]).Get<DefenseComponent>().LoseDurability(DefenseComponent.HitWear)); break;
                case "panel": InWorld(() => Panel.Print(Machine(words[1]))); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException or FormatException or ArgumentException or NullReferenceException)
        {
            Console.WriteLine($"cannot do '{line}': {e.Message}");
        }
        Program.Frame(key);
    }

    private static void InWorld(Action action)
    {
        if (World == null)
            Console.WriteLine("no save is loaded");
        else
            action();
    }

    private static Furniture Machine(string label) =>
        World._AgentManager.Find(label) ?? throw new ArgumentException("there is no " + label);

    private static void Said(bool isDone, string otherwise)
    {
        if (!isDone)
            Console.WriteLine(otherwise);
    }

    /// <summary>Lets game hours pass, frame by frame.</summary>
    private static void Wait(double hours)
    {
        var frames = (int)Math.Round(hours * 3600 / (Toolset.TimeScale * FrameLoop.FrameSeconds));
        for (var i = 0; i < frames; i++)
            Program.Frame();
    }

    /// <summary>A change in the Toolkit's settings menu, live.</summary>
    private void Set(string section, string key, string value)
    {
        var entry = plugin?.Config.Find(section, key);
        if (entry == null)
        {
            Console.WriteLine($"there is no setting {section}/{key}");
            return;
        }
        Console.WriteLine($"settings menu: {entry.Definition.Section}/{entry.Definition.Key} = {value}");
        entry.SetSerializedValue(value);
    }

    /// <summary>The machine's own button.</summary>
    private static void Start(Furniture machine)
    {
        switch (machine.Label)
        {
            case "shredder": machine.OnShredderStart(); break;
            case "press": Said(machine.Get<CompressorComponent>().Start(), "press is busy"); break;
            case "dye": Said(machine.OnDyeStart(), "dye is busy"); break;
            case "brew": Said(machine.OnBrewStart(), "brew is busy"); break;
            case "stove": Said(machine.OnCookStart(), "stove is busy"); break;
            case "drone": Said(machine.Get<DroneTripComponent>().SendOut(), "drone is out"); break;
            case "plant": Said(machine.Get<PlantComponent>().Sow(), "plant is not empty"); break;
            case "generator":
                Console.WriteLine("generator switched " + (World._PowerManager.Switch(machine.InstanceId) ? "on" : "off"));
                break;
            default: Console.WriteLine(machine.Label + " has no button"); break;
        }
    }

    /// <summary>Puts N of an item into a machine; fewer than 0 takes them out.</summary>
    private static void Add(Furniture machine, string word, int count)
    {
        var itemId = ConfigManager.ItemIdOf(word);
        var items = World._ItemManager;
        var hour = World._GameTimeManager.GetTotalSeconds() / 3600;
        switch (machine.Label, word)
        {
            case ("shredder", _):
                var shredder = machine._shredderComp;
                machine.BuildShredderPanelData();
                for (var i = 0; i < count; i++)
                    items.TryAddItemToBag(machine.InstanceId, itemId, 1, hour, -1, 1, 1f);
                if (count < 0 && shredder.Output.GetValueOrDefault(itemId) > 0)
                    shredder.Output[itemId] = Math.Max(0, shredder.Output[itemId] + count);
                else if (count < 0)
                    foreach (var item in shredder.Hopper.Where(i => i.ConfigId == itemId && i._InstanceId_k__BackingField != shredder.HeadItemId).Take(-count).ToList())
                        items.Remove(item);
                if (shredder.State == 3 && shredder.Hopper.Count == 0 && shredder.Output.Values.Sum() == 0)
                    shredder.State = 0;
                machine.OnShredderHopperChanged();
                break;
            case ("compost", _):
                var config = ConfigManager.Instance.Get_Config_Item(itemId);
                Said(items.TryAddItemToBag(machine.InstanceId, itemId, count, hour, config.Life <= 0 ? -1 : 24 * config.Life, config.UseTimes, 1f),
                    "compost has no room for it");
                break;
            case ("stove", "fuel"): machine.Get<CookingComponent>().Fuel += count; break;
            case ("generator", "fuel"): machine.Get<GeneratorFuelComponent>().Fuel += count; break;
            case ("robot", "module"):
                machine.Get<RobotComponent>().Modules += count;
                machine.Get<RobotComponent>().RecalcModules();
                break;
            case ("fridge", _):
                for (var i = 0; i < count; i++)
                    machine.Get<FridgeComponent>().Foods.Add((ConfigManager.Instance.NameOf(itemId), 100f));
                break;
            default: Console.WriteLine($"{machine.Label} takes no {word}"); return;
        }
        Console.WriteLine(machine.Describe());
    }

    private static void Show()
    {
        var now = World._GameTimeManager.GetTotalSeconds();
        Console.WriteLine($"day {now / 86400}, {now % 86400 / 3600}:{now % 3600 / 60:D2}, "
            + (World._AgentManager.IsHomeMap(ExploreSearchStateManager.GetCurrentMapId()) ? "at home" : "away")
            + $", {World._SurvivalResultsManager.GetSurvivalPoint()} survival points");
        foreach (var furniture in World._AgentManager.GetAllFurnitures())
            Console.WriteLine(furniture.Describe());
    }
}
