/*
 * Stand-in for BepInEx's Paths: the root folder the host is started with and its config folder.
 */
namespace BepInEx;

public static class Paths
{
    public static string BepInExRootPath { get; private set; } = "";

    public static string ConfigPath { get; private set; } = "";

    /// <summary>Points both paths at the host's folder, as BepInEx does at start.</summary>
    public static void SetRoot(string root)
    {
        BepInExRootPath = Path.GetFullPath(root);
        ConfigPath = Path.Combine(BepInExRootPath, "config");
        Directory.CreateDirectory(ConfigPath);
    }
}
