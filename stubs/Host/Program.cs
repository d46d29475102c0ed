/*
 * The stand-in host. It does BepInEx's part (paths, the Toolkit and Day Length registered, the
 * plug-in made and its dependencies checked, Load called), Unity's frame loop (a frame is 0.1 real
 * seconds, each component's Update runs on it) and the player's part: commands read one a line
 * from standard input, each followed by a frame, as a click is followed by the next frame.
 */
using System.Globalization;
using System.Reflection;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using GameCore.HotUpdate.Battle.Show;
using GameCore.HotUpdate.Language;
using GameCore.HotUpdate.ReduxUI;
using UnityEngine;

namespace Host;

public static class Program
{
    private const string ToolkitGuid = "com.dev.survivallog.exiledtoolkit";
    private const string DayLengthGuid = "com.dev.survivallog.daylength";

    public static int Main(string[] args)
    {
        if (args.Length is not (1 or 3) || args.Length == 3 && (args[1] != "--daylength" || !int.TryParse(args[2], out _)))
        {
            Console.Error.WriteLine("usage: Host DIR [--daylength SCALE] < commands");
            return 2;
        }
        Paths.SetRoot(args[0]);
        var plugins = IL2CPPChainloader.Instance.Plugins;
        plugins[ToolkitGuid] = new PluginInfo(ToolkitGuid, "Exiled's Toolkit", new Version(0, 11, 0));
        if (args.Length == 3)
        {
            plugins[DayLengthGuid] = new PluginInfo(DayLengthGuid, "Day Length", new Version(1, 0, 0));
            Toolset.TimeScale = int.Parse(args[2], CultureInfo.InvariantCulture);
        }
        var plugin = LoadPlugin(Assembly.Load("MachineSpeed"));
        // The game starts after BepInEx: its settings, config and web UI are there from the title
        // screen on; a world comes with a loaded save.
        _ = SettingManager.Instance;
        _ = ConfigManager.Instance;
        _ = ReduxUISystem.Instance;
        var player = new Player(plugin);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith('#'))
                continue;
            Console.WriteLine("> " + line.Trim());
            player.Do(line.Trim());
        }
        return 0;
    }

    /// <summary>BepInEx's chainloader for the one plug-in: null when a hard dependency is missing.</summary>
    private static BasePlugin LoadPlugin(Assembly assembly)
    {
        var type = assembly.GetTypes().Single(t => t.GetCustomAttribute<BepInPlugin>() != null);
        var info = type.GetCustomAttribute<BepInPlugin>();
        var missing = type.GetCustomAttributes<BepInDependency>()
            .Where(d => d.Flags == BepInDependency.DependencyFlags.HardDependency
                && !(IL2CPPChainloader.Instance.Plugins.TryGetValue(d.DependencyGUID, out var have) && have.Version >= d.MinimumVersion))
            .Select(d => d.DependencyGUID).ToList();
        if (missing.Count > 0)
        {
            Console.WriteLine($"[Error  :   BepInEx] Could not load [{info.Name} {info.Version}] because it has missing dependencies: {string.Join(", ", missing)}");
            return null;
        }
        Console.WriteLine($"[Info   :   BepInEx] Loading [{info.Name} {info.Version}]");
        var plugin = (BasePlugin)Activator.CreateInstance(type);
        IL2CPPChainloader.Instance.Plugins[info.GUID] = new PluginInfo(info.GUID, info.Name, info.Version);
        plugin.Load();
        return plugin;
    }

    /// <summary>One frame: the game's own work, every component's Update, then the shown side.</summary>
    public static void Frame(KeyCode key = KeyCode.None)
    {
        FrameLoop.Begin(key);
        if (BaseSingleton<BattleLogicWorld>.IsInstanceCreated)
            BattleLogicWorld.Instance.Tick(FrameLoop.FrameSeconds);
        FrameLoop.UpdateComponents();
        BattleShowWorld.Instance.Frame();
    }
}
