/*
 * Stand-in for BepInEx's IL2CPP plug-in base: its constructor gives the plug-in a settings file
 * named by its GUID and a log named by its name; AddComponent makes a Unity component through its
 * pointer constructor and hands it to the frame loop.
 */
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx.Unity.IL2CPP;

public abstract class BasePlugin
{
    protected BasePlugin()
    {
        var info = GetType().GetCustomAttribute<BepInPlugin>()!;
        Log = Logger.CreateLogSource(info.Name);
        Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), false);
    }

    public ManualLogSource Log { get; }

    public ConfigFile Config { get; }

    public abstract void Load();

    public T AddComponent<T>() where T : MonoBehaviour
    {
        var component = (T)Activator.CreateInstance(typeof(T), FrameLoop.NewPointer())!;
        FrameLoop.Add(component);
        return component;
    }
}
