/*
 * Stand-in for BepInEx's settings: a ConfigFile read from and written to a .cfg in the
 * "[Section]" / "Key = Value" form with "##" description lines, entries bound with a default, a
 * description and an optional range, and SettingChanged raised when a value changes.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace BepInEx.Configuration;

/// <summary>
/// The section and key are taken unchecked here, whereas BepInEx's ConfigDefinition rejects empty
/// names and names holding characters such as '=', brackets, quotes or line breaks.
/// </summary>
public sealed class ConfigDefinition(string section, string key)
{
    public string Section { get; } = section;
    public string Key { get; } = key;
}

public abstract class AcceptableValueBase
{
    public abstract object Clamp(object value);

    public abstract string Describe();
}

/// <summary>
/// This stub accepts any pair of bounds, even a minimum above the maximum, whereas BepInEx's range
/// constructor throws an ArgumentException when the minimum is not below the maximum.
/// </summary>
public sealed class AcceptableValueRange<T>(T minValue, T maxValue) : AcceptableValueBase
    where T : IComparable
{
    public T MinValue { get; } = minValue;
    public T MaxValue { get; } = maxValue;

    public override object Clamp(object value) =>
        MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;

    public override string Describe() => $"# Acceptable value range: From {MinValue} to {MaxValue}";
}

public sealed class ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
{
    public string Description { get; } = description;
    public AcceptableValueBase AcceptableValues { get; } = acceptableValues;
}

public abstract class ConfigEntryBase
{
    private object _value;

    protected ConfigEntryBase(ConfigFile file, ConfigDefinition definition, Type settingType,
        object defaultValue, ConfigDescription description)
    {
        ConfigFile = file;
        Definition = definition;
        SettingType = settingType;
        DefaultValue = defaultValue;
        Description = description;
        _value = Clamp(defaultValue);
    }

    public ConfigFile ConfigFile { get; }
    public ConfigDefinition Definition { get; }
    public Type SettingType { get; }
    public object DefaultValue { get; }
    public ConfigDescription Description { get; }

    /// <summary>Raised after the value changed.</summary>
    public event EventHandler SettingChanged;

    public object BoxedValue
    {
        get => _value;
        set
        {
            value = Clamp(value);
            if (Equals(value, _value))
                return;
            _value = value;
            ConfigFile.Save();
            SettingChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Booleans come out as "True" and "False" here, whereas BepInEx's TOML converter writes them
    /// in lower case.
    /// </summary>
    public string GetSerializedValue() => Convert.ToString(_value, CultureInfo.InvariantCulture)!;

    /// <summary>Takes the value from text; text the type cannot read leaves the value as it is.</summary>
    public void SetSerializedValue(string text)
    {
        try
        {
            BoxedValue = TypeDescriptor.GetConverter(SettingType)
                .ConvertFromString(null, CultureInfo.InvariantCulture, text.Trim());
        }
        catch (Exception e) when (e is FormatException or ArgumentException or NotSupportedException)
        {
            Console.WriteLine($"[Warning:  BepInEx] {Definition.Section}/{Definition.Key} cannot be '{text}', it stays {GetSerializedValue()}");
        }
    }

    private object Clamp(object value) => Description.AcceptableValues?.Clamp(value) ?? value;
}

public sealed class ConfigEntry<T> : ConfigEntryBase
{
    internal ConfigEntry(ConfigFile file, ConfigDefinition definition, T defaultValue, ConfigDescription description)
        : base(file, definition, typeof(T), defaultValue, description)
    {
    }

    public T Value
    {
        get => (T)BoxedValue;
        set => BoxedValue = value;
    }
}

public sealed class ConfigFile
{
    private readonly Dictionary<(string Section, string Key), ConfigEntryBase> _entries = new();

    /// <summary>Values read from the file, bound or not; unbound ones are written back as they were.</summary>
    private readonly Dictionary<(string Section, string Key), string> _read = new();

    public ConfigFile(string configPath, bool saveOnInit)
    {
        ConfigFilePath = configPath;
        Reload();
        if (saveOnInit)
            Save();
    }

    public string ConfigFilePath { get; }

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
        Bind(section, key, defaultValue, new ConfigDescription(description));

    /// <summary>
    /// Any setting type is bound here, whereas BepInEx's Bind throws an ArgumentException for a
    /// type its TOML converter cannot handle.
    /// </summary>
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
    {
        if (_entries.TryGetValue((section, key), out var known))
            return (ConfigEntry<T>)known;
        var entry = new ConfigEntry<T>(this, new ConfigDefinition(section, key), defaultValue, description);
        _entries[(section, key)] = entry;
        if (_read.TryGetValue((section, key), out var text))
            entry.SetSerializedValue(text);
        Save();
        return entry;
    }

    /// <summary>The entry bound under a section and key, or null.</summary>
    public ConfigEntryBase Find(string section, string key) =>
        _entries.FirstOrDefault(e => string.Equals(e.Key.Section, section, StringComparison.OrdinalIgnoreCase)
            && string.Equals(e.Key.Key, key, StringComparison.OrdinalIgnoreCase)).Value;

    private void Reload()
    {
        _read.Clear();
        if (!File.Exists(ConfigFilePath))
            return;
        var section = "";
        foreach (var raw in File.ReadAllLines(ConfigFilePath))
        {
            var line = raw.Trim();
            if (line.StartsWith('[') && line.EndsWith(']'))
                section = line[1..^1];
            else if (!line.StartsWith('#') && line.IndexOf('=') is > 0 and var equals)
                _read[(section, line[..equals].Trim())] = line[(equals + 1)..].Trim();
        }
    }

    public void Save()
    {
        var text = new StringBuilder();
        var keys = _read.Keys.Union(_entries.Keys).Distinct().OrderBy(k => k.Section, StringComparer.Ordinal)
            .ThenBy(k => k.Key, StringComparer.Ordinal);
        string section = null;
        foreach (var (sectionName, key) in keys)
        {
            if (sectionName != section)
                text.Append(section == null ? "" : "\n").Append('[').Append(sectionName).Append("]\n");
            section = sectionName;
            text.Append('\n');
            if (_entries.TryGetValue((sectionName, key), out var entry))
            {
                foreach (var line in entry.Description.Description.Split('\n'))
                    text.Append("## ").Append(line).Append('\n');
                text.Append("# Setting type: ").Append(entry.SettingType.Name).Append('\n');
                text.Append("# Default value: ").Append(Convert.ToString(entry.DefaultValue, CultureInfo.InvariantCulture)).Append('\n');
                if (entry.Description.AcceptableValues is { } range)
                    text.Append(range.Describe()).Append('\n');
                if (entry.SettingType.IsEnum)
                    text.Append("# Acceptable values: ").Append(string.Join(", ", Enum.GetNames(entry.SettingType))).Append('\n');
                text.Append(key).Append(" = ").Append(entry.GetSerializedValue()).Append('\n');
            }
            else
            {
                text.Append(key).Append(" = ").Append(_read[(sectionName, key)]).Append('\n');
            }
        }
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath)!);
        File.WriteAllText(ConfigFilePath, text.ToString());
    }
}
