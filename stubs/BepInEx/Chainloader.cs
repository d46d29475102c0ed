/*
 * Stand-in for BepInEx's chainloaders: the plug-ins loaded so far, by GUID.
 */
namespace BepInEx.Bootstrap
{
    public abstract class BaseChainloader
    {
        public Dictionary<string, PluginInfo> Plugins { get; } = new();
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public sealed class IL2CPPChainloader : Bootstrap.BaseChainloader
    {
        public static IL2CPPChainloader Instance { get; } = new();
    }
}
