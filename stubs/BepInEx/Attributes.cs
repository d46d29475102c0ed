/*
 * Stand-in for BepInEx's plug-in attributes and the record of a loaded plug-in.
 */
namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public sealed class BepInPlugin(string GUID, string Name, string Version) : Attribute
{
    public string GUID { get; } = GUID;
    public string Name { get; } = Name;
    public Version Version { get; } = new(Version);
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class BepInDependency : Attribute
{
    public enum DependencyFlags
    {
        HardDependency = 1,
        SoftDependency = 2,
    }

    public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
    {
        this.DependencyGUID = DependencyGUID;
        this.Flags = Flags;
    }

    /// <summary>A hard dependency on at least the version in a ">=x.y.z" range.</summary>
    public BepInDependency(string DependencyGUID, string VersionRange) : this(DependencyGUID)
    {
        MinimumVersion = new Version(VersionRange.TrimStart('>', '='));
    }

    public string DependencyGUID { get; }
    public DependencyFlags Flags { get; }
    public Version MinimumVersion { get; } = new(0, 0);
}

/// <summary>A plug-in the chainloader knows of.</summary>
public sealed class PluginInfo(string guid, string name, Version version)
{
    public string GUID { get; } = guid;
    public string Name { get; } = name;
    public Version Version { get; } = version;
}
