/*
 * The add-on's log. Write puts a line on BepInEx's console and in the add-on's own file beside
 * BepInEx; WriteFileOnly puts the quieter notes in the file alone. TrimIfLarge, run at start, cuts
 * a file grown past its cap back to its newest part, so it never grows without end.
 */
using BepInEx.Logging;

namespace MachineSpeed.Adapters;

/// <summary>Where the add-on says what it did and what failed.</summary>
internal sealed class SpeedLog(ManualLogSource log, string path)
{
    /// <summary>A file past this many bytes is cut back to its newest half.</summary>
    private const int MostBytes = 1_000_000;

    public void Write(string text)
    {
        log.LogInfo(text);
        WriteFileOnly(text);
    }

    public void WriteFileOnly(string text) => File.AppendAllText(path, text + Environment.NewLine);

    public void TrimIfLarge()
    {
        if (!File.Exists(path) || new FileInfo(path).Length <= MostBytes)
            return;
        var text = File.ReadAllText(path);
        // Cut at a line start past the middle, so the file keeps only whole lines.
        var from = text.IndexOf('\n', text.Length / 2) + 1;
        File.WriteAllText(path, text[from..]);
    }
}
