/*
 * Stand-in for the game's basics: its self-creating singletons, its config tables (items,
 * furniture, chapters, plants, shredder yields, texts in English and Chinese), the language
 * setting, the save, the clock scale and the notification helpers.
 */
using GameCore.HotUpdate.Battle.Logic;
using GameCore.HotUpdate.Battle.Show;
using GameCore.HotUpdate.Language;
using Il2CppInterop.Runtime;
using UnityEngine;
using Il2CppGeneric = Il2CppSystem.Collections.Generic;

namespace GameCore.HotUpdate
{
    public abstract class BaseSingleton<T> : Il2CppObjectBase where T : BaseSingleton<T>, new()
    {
        private static T _instance;

        public static bool IsInstanceCreated => _instance != null;

        /// <summary>Reading it is what makes the instance, as in the game.</summary>
        public static T Instance => _instance ??= new T();

        /// <summary>Drops the instance; the next read makes a new one.</summary>
        public static void DestroyInstance() => _instance = null;
    }

    public class BaseEntity : Il2CppObjectBase;

    public enum PlantState
    {
        None,
        Growing,
        Maturing,
    }

    public enum WorldStateType
    {
        None,
        Home,
    }

    public sealed class Config_Item
    {
        public string ItemName;
        public string ItemName_Local = "";
        public int Life;
        public int UseTimes = 1;
        public int CompostTier;
    }

    public sealed class Config_Furniture
    {
        public string Name = "";
        public string Name_Local = "";
        public string ICON;
        public string ActionPos;
    }

    public sealed class Config_Chapter
    {
        public int TimeScale;
    }

    public sealed class Config_Plant
    {
        public int GrowthHours;
        public int CropItemId;
        public int CropCount;
        public int SeedItemId;
        public int SeedCount;
    }

    public sealed class Config_FurniturePlant
    {
        public float GrowthRatio;
    }

    public sealed class ShredderYieldInfo
    {
        public int ConfigId;
        public int Count;
    }

    public sealed class ConfigManager : BaseSingleton<ConfigManager>
    {
        private static readonly (int Id, string En, string Zh, int Life, int Tier)[] Items =
        {
            (2001, "Ale", "麦酒", 0, 0), (2002, "Blue Dye", "蓝色染料", 0, 0), (2003, "Cloth", "布料", 0, 0),
            (2004, "Fiber", "纤维", 0, 0), (2005, "Scrap Metal", "废金属", 0, 0), (2010, "Apple", "苹果", 1, 1),
            (2011, "Compost", "堆肥", 0, 0), (2020, "Tomato", "番茄", 0, 0), (2021, "Tomato Seed", "番茄种子", 0, 0),
            (2030, "Stew", "炖菜", 0, 0), (2040, "Fuel", "燃料", 0, 0), (2050, "Module", "模块", 0, 0),
            (2060, "Milk", "牛奶", 0, 0),
        };

        private readonly Dictionary<int, Config_Item> _items =
            Items.ToDictionary(i => i.Id, i => new Config_Item { ItemName = "Item_" + i.Id, Life = i.Life, CompostTier = i.Tier });

        private readonly Dictionary<int, Config_Furniture> _furniture = Enumerable.Range(1101, 12)
            .ToDictionary(id => id, id => new Config_Furniture { ActionPos = id == 1105 ? "CookPoint" : null });

        public Il2CppGeneric.Dictionary<int, Config_FurniturePlant> _Config_FurniturePlant_Dict = new();

        public ConfigManager() => _Config_FurniturePlant_Dict[4001] = new Config_FurniturePlant { GrowthRatio = 1f };

        public Config_Item Get_Config_Item(int id) => _items.GetValueOrDefault(id);

        public Config_Furniture Get_Config_Furniture(int id) => _furniture.GetValueOrDefault(id);

        public Config_Chapter Get_Config_Chapter(int id) => id == 1 ? new Config_Chapter { TimeScale = 60 } : null;

        public Config_Plant Get_Config_Plant(int id) => id == 3001
            ? new Config_Plant { GrowthHours = 4, CropItemId = 2020, CropCount = 3, SeedItemId = 2021, SeedCount = 1 }
            : null;

        /// <summary>The text for a key in the current language; an unknown key comes back as it is.</summary>
        public string GetLocalTxt(string key)
        {
            foreach (var item in Items)
                if (key == "Item_" + item.Id)
                    return SettingManager.Instance.IsChinese() ? item.Zh : item.En;
            return key;
        }

        /// <summary>What shredding one item of a kind gives: a new list each call.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Il2CppGeneric.List<ShredderYieldInfo> GetShredYields(int configId)
        {
            var yields = new Il2CppGeneric.List<ShredderYieldInfo>();
            if (configId == 2003)
                yields.Add(new ShredderYieldInfo { ConfigId = 2004, Count = 1 });
            return yields;
        }

        /// <summary>An item's name in the current language.</summary>
        public string NameOf(int itemId) => GetLocalTxt("Item_" + itemId);

        /// <summary>The item a player's word names ("cloth", "apple"), or 0.</summary>
        public static int ItemIdOf(string word) =>
            Items.FirstOrDefault(i => i.En.Replace(" ", "").Equals(word, StringComparison.OrdinalIgnoreCase)).Id;
    }

    public sealed class GameSaveData
    {
        public int InitChapterId = 1;
    }

    public sealed class GameSaveManager : BaseSingleton<GameSaveManager>
    {
        public GameSaveData gameSave;

        /// <summary>Loads the save: a new world at home, as loading a save does.</summary>
        public static void LoadSave()
        {
            Instance.gameSave = new GameSaveData();
            BaseSingleton<BattleLogicWorld>.DestroyInstance();
            BattleLogicWorld.Instance.Initialize(Instance.gameSave);
        }
    }

    public static class Toolset
    {
        /// <summary>Game seconds per real second.</summary>
        public static int TimeScale { get; set; } = 60;
    }

    public enum EnumNotify_Plant
    {
        UpdateTipPlant = 1,
    }

    public enum EnumNotify_MapJump
    {
        DoMapAction = 13002,
    }

    public static class GameKey
    {
        public const int Action_PickupCookingProduct = 41;
    }

    public static class EventDispatcherTools
    {
        /// <summary>A notice to the shown object of one furniture: the plant tip sets its head bar.</summary>
        public static void NotifyInstance(long instanceId, EnumNotify_Plant notify, float total, float elapsed, int extra, string name)
        {
            if (notify == EnumNotify_Plant.UpdateTipPlant && BaseSingleton<BattleShowWorld>.IsInstanceCreated)
                BattleShowWorld.Instance.HeadBarOf(instanceId)?.ShowTip(total, elapsed);
        }

        /// <summary>A notice to the whole game: the map action that sends the survivor to pick up a dish.</summary>
        public static void NotifyGlobal<T1, T2, T3, T4, T5>(EnumNotify_MapJump notify, T1 a, T2 action, T3 id, T4 spot, T5 rotation)
        {
            if (notify == EnumNotify_MapJump.DoMapAction && action is GameKey.Action_PickupCookingProduct
                && id is long furniture && spot is Vector3 at && BaseSingleton<BattleLogicWorld>.IsInstanceCreated)
                BattleLogicWorld.Instance.PickupCookingProduct(furniture, at);
        }
    }
}

namespace GameCore.HotUpdate.Language
{
    public sealed class SettingManager : BaseSingleton<SettingManager>
    {
        public string Language = "en";

        public string GetLanguageKey() => Language;

        public bool IsChinese() => Language == "zh";
    }
}
