/*
 * Runs the built host as its own process, the way the start command does, with a fresh folder,
 * the settings of its case and its commands, and gives back what it printed and wrote. Harmony's
 * patches and the plug-in's static state live per process, so each case starts clean.
 */
using System.Diagnostics;

namespace MachineSpeed.Tests;

public sealed class HostRun
{
    private HostRun(string dir, string output)
    {
        Dir = dir;
        Output = output;
    }

    public string Dir { get; }

    /// <summary>Everything the host printed, one line each.</summary>
    public string Output { get; }

    public string Log => File.ReadAllText(Path.Combine(Dir, "machine-speed.log"));

    public string Settings => File.ReadAllText(Path.Combine(Dir, "config", "com.dev.survivallog.machinespeed.cfg"));

    public string[] Lines => Output.Split('\n', StringSplitOptions.TrimEntries);

    /// <summary>What was printed from the first command that starts with the given text on.</summary>
    public string After(string command) => Output[Where(command)..];

    /// <summary>What was printed before the first command that starts with the given text.</summary>
    public string Before(string command) => Output[..Where(command)];

    private int Where(string command)
    {
        var at = Output.IndexOf("> " + command, StringComparison.Ordinal);
        Assert.True(at >= 0, "the host never ran " + command);
        return at;
    }

    /// <summary>A new folder with the plug-in's settings file holding these lines.</summary>
    public static string NewDir(string settings = "")
    {
        var dir = Path.Combine(Path.GetTempPath(), "ms-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "config"));
        if (settings.Length > 0)
            File.WriteAllText(Path.Combine(dir, "config", "com.dev.survivallog.machinespeed.cfg"), settings);
        return dir;
    }

    public static HostRun Of(string commands, string settings = "", string args = "") =>
        In(NewDir(settings), commands, args);

    public static HostRun In(string dir, string commands, string args = "")
    {
        var host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
        var start = new ProcessStartInfo("dotnet", $"\"{host}\" \"{dir}\" {args}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        using var process = Process.Start(start)!;
        var output = process.StandardOutput.ReadToEndAsync();
        process.StandardInput.Write(commands.Replace("; ", "\n") + "\n");
        process.StandardInput.Close();
        Assert.True(process.WaitForExit(120_000), "the host did not end");
        return new HostRun(dir, output.Result.Replace("\r", ""));
    }
}
