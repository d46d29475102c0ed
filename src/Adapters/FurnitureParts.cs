/*
 * Caches, per furniture config id, a flag set of the machine components a furniture has, so hooks
 * that fire often read a dictionary instead of querying each component. Of looks the id up, probes
 * on a miss and stores the answer only when the component dictionary is loaded and not empty.
 * Forget empties the cache when HourJobs sees a new world.
 */
using System.Collections.Generic;
using GameCore.HotUpdate.Battle.Logic;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// What a machine can do, worked out once per machine kind rather than once per
/// call into it.
/// </summary>
internal static class FurnitureParts
{
    /// <summary>
    /// Keyed by config id, so every furniture of one kind gets the answer probed from the first one
    /// stored.
    /// </summary>
    private static readonly Dictionary<int, MachineParts> ByConfig = new();

    public static int Count => ByConfig.Count;

    public static void Forget() => ByConfig.Clear();

    /// <summary>
    /// What this furniture can do, looked up once per machine kind. A furniture with no
    /// component set at all is answered by nothing, and neither it nor one with an
    /// empty set is written down: it may be one whose entity has not loaded yet.
    /// </summary>
    public static MachineParts Of(Furniture furniture)
    {
        var configId = furniture._AgentConfigId_k__BackingField;
        if (ByConfig.TryGetValue(configId, out var known))
            return known;

        var components = furniture.agentComponentDictionary;
        // Nothing is stored here, so a later call probes again once the components exist.
        if (components == null)
            return MachineParts.None;

        var parts = Probe(furniture, configId);
        // With an empty dictionary the probe is still returned but not stored, so a later call
        // with loaded components can replace it.
        if (components.Count > 0)
            ByConfig[configId] = parts;
        return parts;
    }

    private static MachineParts Probe(Furniture furniture, int configId)
    {
        var parts = MachineParts.None;
        if (AgentTools.GetAgentComponent<DroneTripComponent>(furniture) != null) parts |= MachineParts.Drone;
        // Compost bins are recognised by their config id, not by a component.
        if (CompostConfig.IsCompostBin(configId)) parts |= MachineParts.CompostBin;
        if (AgentTools.GetAgentComponent<ShredderComponent>(furniture) != null) parts |= MachineParts.Shredder;
        if (AgentTools.GetAgentComponent<CompressorComponent>(furniture) != null) parts |= MachineParts.RationPress;
        if (AgentTools.GetAgentComponent<DyeComponent>(furniture) != null) parts |= MachineParts.DyeVat;
        if (AgentTools.GetAgentComponent<BrewComponent>(furniture) != null) parts |= MachineParts.Brewing;
        if (AgentTools.GetAgentComponent<CookingComponent>(furniture) != null) parts |= MachineParts.Cooking;
        if (AgentTools.GetAgentComponent<GeneratorFuelComponent>(furniture) != null) parts |= MachineParts.Generator;
        if (AgentTools.GetAgentComponent<PlantComponent>(furniture) != null) parts |= MachineParts.Plant;
        return parts;
    }
}
