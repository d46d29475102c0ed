/*
 * Turns each machine's configured speed into the speed actually used, by combining it with the
 * shared preset and the day-length factor. Appliers are rerun whenever their entries or the preset
 * change. Every applier is also kept so that Reapply can run them all, each in its own try, so one
 * failure does not stop the rest.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

internal sealed class PlannedSpeeds
{
    private readonly ConfigEntry<Preset> _preset;
    private readonly Action<string> _log;
    private readonly List<Action> _applies = [];

    public PlannedSpeeds(ConfigEntry<Preset> preset, Action<string> log)
    {
        _preset = preset;
        _log = log;
    }

    public void Watch(ConfigEntry<float> machine, Action<Speed> use) =>
        Watch(() => use(For(machine)), machine);

    public void Watch(Action apply, params ConfigEntryBase[] entries)
    {
        // The preset is added to every watched set, so changing it reruns every applier. One
        // entry, for example, becomes an array of two: the entry, then the preset.
        ConfigEntryBase[] watched = new ConfigEntryBase[entries.Length + 1];
        entries.CopyTo(watched, 0);
        watched[^1] = _preset;
        _applies.Add(apply);
        OptionalLive.Watch(apply, watched);
    }

    public Speed For(ConfigEntry<float> machine) =>
        SpeedPlan.Effective(Own(machine), _preset.Value, DayLengthWorld.Factor);

    public Speed Own(ConfigEntry<float> entry)
    {
        Speed value = Speed.From(entry.Value);
        string? complaint = value.Complaint(entry.Definition.Section + "/" + entry.Definition.Key);
        // A complaint is only logged; the value is still returned and used.
        if (complaint is not null) _log(complaint);
        return value;
    }

    public void Reapply()
    {
        foreach (Action apply in _applies)
        {
            try
            {
                apply();
            }
            catch (Exception exception)
            {
                _log("could not apply a machine speed: " + exception.Message);
            }
        }
    }
}
