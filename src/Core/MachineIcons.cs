/*
 * Picks the icon path for a machine. Of tries the table's path through FromTable and falls back to
 * the kind's fixed file under Res/Furniture/ when that is rejected. KindIcon throws for any kind
 * it does not list, so adding a kind needs an entry here.
 */
using System;

namespace MachineSpeed.Core;

// Which picture stands for a machine: its own from Rust's table, or the
// kind's own when it brings none.
public static class MachineIcons
{
    // The game's own browsable folder, which the page can fetch from.
    const string Folder = "Res/Furniture/";

    public static string Of(MachineKind kind, string tableIcon)
        => FromTable(tableIcon) ?? KindIcon(kind);

    public static string KindIcon(MachineKind kind)
        => Folder + kind switch
        {
            MachineKind.Shredder => "UI_Item_Icon_fensuiji.png",
            MachineKind.RationPress => "UI_Item_Icon_yazhiji.png",
            MachineKind.DyeVat => "UI_Item_Icon_ranliaotong.png",
            MachineKind.Brewing => "UI_Item_Icon_niangjiutong.png",
            MachineKind.Cooking => "UI_Item_Icon_laoshiranqizao.png",
            MachineKind.Drone => "UI_Item_Icon_wurenji.png",
            MachineKind.Generator => "UI_Item_Icon_Furnit_M_900200101.png",
            MachineKind.Compost => "UI_Item_Icon_duifei.png",
            MachineKind.Plants => "UI_Item_Icon_plantcommon_middle.png",
            _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, null),
        };

    // Rust's table names pictures as the path beside the JSON - '../' over
    // Res/, some with a backslash - so only a Res/ path with no escape out
    // is one the page can fetch.
    static string FromTable(string icon)
    {
        if (string.IsNullOrWhiteSpace(icon)) return null;
        var path = icon.Trim().Replace('\\', '/');
        // Each leading "../" or "./" is cut off up to and including its first slash; for example,
        // "..\Res\Furniture\a.png" becomes "../Res/Furniture/a.png" and then
        // "Res/Furniture/a.png".
        while (path.StartsWith("../", StringComparison.Ordinal) || path.StartsWith("./", StringComparison.Ordinal))
            path = path[(path.IndexOf('/') + 1)..];
        // The path is accepted only if it starts with Res/, has no ".." anywhere and ends in .png
        // in any case; otherwise null sends Of to the kind's icon.
        return path.StartsWith("Res/", StringComparison.Ordinal)
            && !path.Contains("..", StringComparison.Ordinal)
            && path.EndsWith(".png", StringComparison.OrdinalIgnoreCase)
                ? path
                : null;
    }
}
