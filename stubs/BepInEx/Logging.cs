/*
 * Stand-in for BepInEx's logging: a named source whose lines go to the console in BepInEx's
 * "[Level  :Source] text" form.
 */
namespace BepInEx.Logging;

public sealed class ManualLogSource(string sourceName)
{
    public string SourceName { get; } = sourceName;

    public void LogInfo(object data) => Write("Info", data);
    public void LogWarning(object data) => Write("Warning", data);
    public void LogError(object data) => Write("Error", data);

    private void Write(string level, object data) =>
        Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");
}

public static class Logger
{
    public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
}
