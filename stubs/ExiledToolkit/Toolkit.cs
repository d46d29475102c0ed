/*
 * Stand-in for Exiled's Toolkit, the maker's other plug-in: live settings that apply now and on
 * every change, toasts that are printed and keep their click for the host's toast command, and
 * the size each mod's UI is drawn at.
 */
using BepInEx.Configuration;

namespace ExiledToolkit;

public static class LiveSettings
{
    /// <summary>Applies now, and again each time one of the entries changes.</summary>
    public static void Watch(Action apply, params ConfigEntryBase[] entries)
    {
        foreach (var entry in entries)
            entry.SettingChanged += (_, _) => apply();
        apply();
    }
}

public enum ToastKind
{
    Info,
    Success,
    Warning,
    Error,
}

public sealed class ToastRequest(string source, string title)
{
    public string Source { get; } = source;
    public string Title { get; } = title;
    public string Body { get; init; }
    public ToastKind Kind { get; init; }
    public string Key { get; init; }
    public Action OnClick { get; init; }
}

/// <summary>A toast shown, or none when it was not.</summary>
public readonly record struct ToastHandle(int Id)
{
    public bool IsNone => Id == 0;
}

public static class Toasts
{
    private static readonly List<ToastRequest> Shown = new();

    public static ToastHandle Show(ToastRequest request)
    {
        Shown.Add(request);
        Console.WriteLine($"toast [{request.Kind}] {request.Source} | {request.Title}"
            + (request.Body is null ? "" : " | " + request.Body));
        return new ToastHandle(Shown.Count);
    }

    /// <summary>The player clicks the newest toast; false when there is none.</summary>
    public static bool ClickNewest()
    {
        if (Shown.Count == 0)
            return false;
        var toast = Shown[^1];
        Shown.RemoveAt(Shown.Count - 1);
        Console.WriteLine("toast clicked: " + toast.Title);
        toast.OnClick?.Invoke();
        return true;
    }
}

public static class ModUiSize
{
    private static readonly Dictionary<string, int> Sizes = new();

    /// <summary>Keeps the size a mod is drawn at, in percent; 0 follows the Toolkit's own.</summary>
    public static void Set(string mod, int percent)
    {
        Sizes[mod] = percent;
        Console.WriteLine($"ui size of {mod}: " + (percent > 0 ? percent + "%" : "the Toolkit's"));
    }
}
