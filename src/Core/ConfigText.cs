/*
 * Scans settings text line by line, each line trimmed, to tell whether a bracketed section header
 * is present and to read the Brewing and Cooking numbers from its Speed section. Each key is
 * parsed separately, so a missing or unparsable value becomes null without affecting the other.
 */
using System.Collections.Generic;
using System.Globalization;

namespace MachineSpeed.Core;

public readonly record struct OldMachineSpeeds(float? Brewing, float? Cooking);

public static class ConfigText
{
    public static bool HasSection(string text, string section)
    {
        foreach (var line in Lines(text))
        {
            if (line == $"[{section}]")
                return true;
        }
        return false;
    }

    public static OldMachineSpeeds ReadOldActionSpeed(string text)
    {
        var values = SectionValues(text, "Speed");
        return new OldMachineSpeeds(
            Number(values, "Brewing"),
            Number(values, "Cooking"));
    }

    private static Dictionary<string, string> SectionValues(string text, string section)
    {
        var values = new Dictionary<string, string>();
        var wanted = false;

        foreach (var line in Lines(text))
        {
            if (line.StartsWith('['))
            {
                // Any header switches collection on or off, so later sections are skipped; a
                // repeated Speed section resumes, and duplicate keys keep the last value.
                wanted = line == $"[{section}]";
                continue;
            }

            var equals = line.IndexOf('=');
            // equals <= 0 drops lines lacking '=' or having an empty key.
            if (!wanted || line.StartsWith('#') || equals <= 0)
                continue;

            values[line[..equals].Trim()] = line[(equals + 1)..].Trim();
        }

        return values;
    }

    private static float? Number(Dictionary<string, string> values,
        string key)
    {
        return values.TryGetValue(key, out var text)
            && float.TryParse(text, NumberStyles.Float,
                CultureInfo.InvariantCulture, out var value)
            ? value
            : null;
    }

    private static IEnumerable<string> Lines(string text)
    {
        // Trimming also strips the '\r' left by CRLF line endings.
        foreach (var line in text.Split('\n'))
            yield return line.Trim();
    }
}
