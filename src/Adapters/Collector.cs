/*
 * Takes a finished batch from a machine by raising the game's pickup notice for it. Collect looks
 * the machine up through MachineReader and checks Collecting.Can on its row. It then works out the
 * spot to pass with the pickup and sends the notice. The outcome is NotReady, Failed, or Queued
 * with the machine's shown name. Queued means only that the notice was sent, not that the items
 * are already taken.
 */
using System;
using GameCore.HotUpdate;
using GameCore.HotUpdate.Battle.Logic;
using GameCore.HotUpdate.Battle.Show;
using MachineSpeed.Core;
using UnityEngine;

namespace MachineSpeed.Adapters;

/// <summary>
/// Picks a machine's done batch up by sending the game's own pickup notice
/// for the machine at its output spot.
/// </summary>
internal sealed class Collector
{
    /// <summary>The game's notice that carries the pickup.</summary>
    private const EnumNotify_MapJump PickupNotify = (EnumNotify_MapJump)13002;

    private readonly MachineReader _reader;

    /// <summary>Where failures go, so they reach the log.</summary>
    private readonly Action<string> _log;

    public Collector(MachineReader reader, Action<string> log)
    {
        _reader = reader;
        _log = log;
    }

    public CollectOutcome Collect(MachineKind kind, long id, bool isChinese)
    {
        var found = _reader.Find(kind, id);
        // An unknown id or a machine that is not ready returns NotReady before anything is sent.
        if (found is null || !Collecting.Can(found.Row))
        {
            return new CollectOutcome.NotReady();
        }

        var furniture = found.Furniture;

        try
        {
            // UseSpot throws when the machine has no model or no model object, and the catch below
            // turns that into Failed.
            var spot = UseSpot(furniture);

            EventDispatcherTools.NotifyGlobal<int, int, long, Vector3, Quaternion>(
                PickupNotify,
                0,
                GameKey.Action_PickupCookingProduct,
                furniture._InstanceId_k__BackingField,
                spot,
                Quaternion.identity);
        }
        catch (Exception error)
        {
            _log($"collecting from {MachineKinds.Key(kind)} {id} failed: {error}");
            return new CollectOutcome.Failed();
        }

        _log($"queued a collect from {MachineKinds.Key(kind)} {id}");
        return new CollectOutcome.Queued(OverviewTexts.Name(found.Row, isChinese));
    }

    /// <summary>
    /// Where the batch is taken away: the machine's action spot from the
    /// game's config, or zero when the config names none.  A machine with
    /// no model says so instead of queueing something that will never happen.
    /// </summary>
    private static Vector3 UseSpot(Furniture furniture)
    {
        // Either singleton may be missing. The null chain then leaves actionPos null, and the spot
        // falls back to zero.
        var config = GameSingleton.Existing<ConfigManager>()
            ?.Get_Config_Furniture(furniture._AgentConfigId_k__BackingField);
        var actionPos = config?.ActionPos;

        if (string.IsNullOrEmpty(actionPos))
        {
            return Vector3.zero;
        }

        // A bag model's root object carries the machine's place.
        var model = GameSingleton.Existing<BattleShowWorld>()
            ?._AgentModelManager?.GetAgentModel(furniture.ShowInstanceId);

        if (model == null)
        {
            throw new InvalidOperationException("the machine has no model");
        }

        // A non-bag model resolves the configured spot name itself. Item1 is the Vector3 that
        // GetFurniturePos gives for that name.
        if (!model.IsBagModel)
        {
            return model.GetFurniturePos(actionPos).Item1;
        }

        var root = model.Obj;
        if (root == null)
        {
            throw new InvalidOperationException("the machine model has no object");
        }

        return root.transform.position;
    }
}
