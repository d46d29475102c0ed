/*
 * Stand-in for the game's items: each item stack is an ItemData held in a bag by its holder (a
 * shredder's hopper, a compost bin). As game hours pass the game checks every item that can rot;
 * food whose life is over rots, and in a compost bin it turns into compost, as much as fits.
 */
using System.Runtime.CompilerServices;
using Il2CppGeneric = Il2CppSystem.Collections.Generic;

namespace GameCore.HotUpdate.Battle.Logic;

public sealed class ItemData
{
    public long _InstanceId_k__BackingField;
    public long _OwnerId_k__BackingField;
    public int _ConfigId_k__BackingField;
    public int _ItemCount_k__BackingField;

    /// <summary>The game hour its life began.</summary>
    public int _CreateHour_k__BackingField;

    /// <summary>Its life in game hours; -1 lives for ever.</summary>
    public int _Life_k__BackingField;

    public int ItemCount => _ItemCount_k__BackingField;

    public int ConfigId => _ConfigId_k__BackingField;
}

public static class CompostConfig
{
    public const int CompostBinConfigId = 1108;
    public const int CompostItemId = 2011;

    public static bool IsCompostBin(int configId) => configId == CompostBinConfigId;
}

public sealed class ItemManager
{
    /// <summary>The most items a compost bin holds.</summary>
    public const int CompostBinRoom = 20;

    private readonly Dictionary<long, List<ItemData>> _bags = new();
    private long _nextId = 10_000;

    internal List<ItemData> Bag(long holder) =>
        _bags.TryGetValue(holder, out var bag) ? bag : _bags[holder] = new List<ItemData>();

    public Il2CppGeneric.List<ItemData> GetItemDataList(long holder)
    {
        var list = new Il2CppGeneric.List<ItemData>();
        foreach (var item in Bag(holder))
            list.Add(item);
        return list;
    }

    public ItemData GetItemData(long itemId) =>
        _bags.Values.SelectMany(b => b).FirstOrDefault(i => i._InstanceId_k__BackingField == itemId);

    internal void Remove(ItemData item) => Bag(item._OwnerId_k__BackingField).Remove(item);

    public bool IsInCompostBin(long holder) =>
        BattleLogicWorld.Instance._AgentManager.FindById(holder) is { } furniture
        && CompostConfig.IsCompostBin(furniture._AgentConfigId_k__BackingField);

    /// <summary>A new stack in the holder's bag; false when a compost bin has no room for it.</summary>
    public bool TryAddItemToBag(long holder, int itemId, int count, int currentHour, int life, int useTimes, float quality)
    {
        if (count <= 0 || IsInCompostBin(holder) && Bag(holder).Sum(i => i.ItemCount) + count > CompostBinRoom)
            return false;
        Bag(holder).Add(new ItemData
        {
            _InstanceId_k__BackingField = ++_nextId,
            _OwnerId_k__BackingField = holder,
            _ConfigId_k__BackingField = itemId,
            _ItemCount_k__BackingField = count,
            _CreateHour_k__BackingField = currentHour,
            _Life_k__BackingField = life,
        });
        return true;
    }

    /// <summary>The compost food of this tier turns into.</summary>
    public bool TryGetCompostTierProduct(long holder, ItemData item, Config_Item config, out int product)
    {
        product = config.CompostTier > 0 && IsInCompostBin(holder) ? CompostConfig.CompostItemId : 0;
        return product != 0;
    }

    /// <summary>Rots an item whose life is over; in a compost bin it becomes compost. True when it rotted.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CheckAndProcessRot(ItemData item, Config_Item config, int currentHour)
    {
        if (item._Life_k__BackingField <= 0 || currentHour - item._CreateHour_k__BackingField < item._Life_k__BackingField)
            return false;
        var holder = item._OwnerId_k__BackingField;
        Remove(item);
        if (TryGetCompostTierProduct(holder, item, config, out var product))
        {
            var made = ConfigManager.Instance.Get_Config_Item(product);
            var isAdded = TryAddItemToBag(holder, product, item.ItemCount, currentHour,
                made.Life <= 0 ? -1 : 24 * made.Life, made.UseTimes, 1f);
            Console.WriteLine($"compost made {item.ItemCount} x {ConfigManager.Instance.NameOf(product)}"
                + (isAdded ? "" : ", which did not fit"));
        }
        return true;
    }

    /// <summary>The game's hourly look at everything that can rot.</summary>
    internal void CheckRotInAllBags(int currentHour)
    {
        foreach (var item in _bags.Values.SelectMany(b => b).ToList())
            if (ConfigManager.Instance.Get_Config_Item(item.ConfigId) is { Life: > 0 } config)
                CheckAndProcessRot(item, config, currentHour);
    }

    /// <summary>What show prints of a holder's bag.</summary>
    internal string DescribeBag(long holder) => Bag(holder).Count == 0 ? "empty"
        : string.Join(", ", Bag(holder).GroupBy(i => i.ConfigId)
            .Select(g => $"{g.Sum(i => i.ItemCount)} x {ConfigManager.Instance.NameOf(g.Key)}"));
}
