/*
 * Stand-in for the game's shown side and web UI: the models of the home's furniture (where a
 * survivor stands to use one), the head bar over each furniture, the hotkeys, and the web UI layer
 * whose one web view runs the UI's scripts. Each frame the head bars refresh their time labels and
 * print what changed, the hotkeys run, and a click asks the web UI whether it is over it.
 */
using System.Runtime.CompilerServices;
using GameCore.HotUpdate.Battle.Logic;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;

namespace GameCore.HotUpdate.Battle.Show
{
    public sealed class AgentModel(Vector3 at)
    {
        public bool IsBagModel;
        public GameObject Obj = new() { transform = { position = at } };

        /// <summary>A named spot on the model, where a survivor stands to use it.</summary>
        public (Vector3, Quaternion) GetFurniturePos(string name) =>
            (new Vector3(at.x, at.y, at.z + 1), Quaternion.identity);
    }

    public sealed class AgentModelManager
    {
        internal readonly Dictionary<long, AgentModel> Models = new();

        public AgentModel GetAgentModel(long showInstanceId) => Models.GetValueOrDefault(showInstanceId);
    }

    /// <summary>The bar over a furniture; its label shows the time left in 10-minute steps.</summary>
    public sealed class FurnitureHeadBar(string label)
    {
        public int _lastPlantShownMinutes = -1;
        public Text Text_HpText = new();
        public float _plantMaxDuring;
        public float _plantDuring;
        private int _tipFrame = -1;
        private int? _growingSince;
        private string _printed;

        /// <summary>The plant tip notice: the bar's total and elapsed game seconds.</summary>
        internal void ShowTip(float total, float elapsed)
        {
            _plantMaxDuring = total;
            _plantDuring = elapsed;
            _tipFrame = Time.frameCount;
        }

        /// <summary>A plant tells the bar when it began and how long it grows.</summary>
        internal void Restore(int start, float growth)
        {
            _growingSince = start;
            _plantMaxDuring = growth;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdatePlantTimeText()
        {
            var minutes = (int)Math.Ceiling(Math.Max(0f, _plantMaxDuring - _plantDuring) / 600f) * 10;
            if (minutes == _lastPlantShownMinutes)
                return;
            _lastPlantShownMinutes = minutes;
            Text_HpText.text = $"{minutes / 60}:{minutes % 60:D2}";
        }

        internal void Refresh(PlantComponent plant)
        {
            if (plant != null && plant.State != PlantState.Growing)
                _growingSince = null;
            if (_growingSince is { } since)
                _plantDuring = BattleLogicWorld.Now - since;
            if (_tipFrame != Time.frameCount && _growingSince == null)
            {
                _lastPlantShownMinutes = -1;
                _printed = null;
                return;
            }
            UpdatePlantTimeText();
            if (Text_HpText.text == _printed)
                return;
            _printed = Text_HpText.text;
            Console.WriteLine($"head bar over {label}: {_printed}");
        }
    }

    public sealed class HotKeyManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            if (Input.Pressed is not (KeyCode.None or KeyCode.Mouse0))
                Console.WriteLine($"hotkey {Input.Pressed.ToString().ToLowerInvariant()} reaches the game");
        }
    }

    public sealed class BattleShowWorld : BaseSingleton<BattleShowWorld>
    {
        public AgentModelManager _AgentModelManager = new();
        private readonly Dictionary<long, (FurnitureHeadBar Bar, Furniture Furniture)> _bars = new();
        private readonly HotKeyManager _hotKeys = new();

        internal void Build(AgentManager home)
        {
            _AgentModelManager = new AgentModelManager();
            _bars.Clear();
            foreach (var furniture in home.GetAllFurnitures())
            {
                _AgentModelManager.Models[furniture.ShowInstanceId] = new AgentModel(new Vector3(furniture.InstanceId % 10, 0, 2));
                _bars[furniture.ShowInstanceId] = (new FurnitureHeadBar(furniture.Label), furniture);
            }
        }

        internal FurnitureHeadBar HeadBarOf(long showInstanceId) =>
            _bars.TryGetValue(showInstanceId, out var bar) ? bar.Bar : null;

        /// <summary>The shown side's frame: head bars, hotkeys and a click.</summary>
        public void Frame()
        {
            foreach (var (bar, furniture) in _bars.Values)
                bar.Refresh(furniture.Get<PlantComponent>());
            _hotKeys.Update();
            if (Input.GetKeyDown(KeyCode.Mouse0))
                Console.WriteLine(ReduxUI.ReduxUISystem.Instance.GetWebUILayer().ValidateRaycast()
                    ? "click lands on the web UI" : "click reaches the game world");
        }
    }
}

namespace GameCore.HotUpdate.ReduxUI
{
    public sealed class WebUILayer
    {
        public CanvasWebViewPrefab canvasWebViewPrefab = new();

        /// <summary>Whether a click is over the web UI; nothing of the UI is over the world here.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidateRaycast() => false;
    }

    public sealed class ReduxUISystem : BaseSingleton<ReduxUISystem>
    {
        private readonly WebUILayer _layer = new();

        public WebUILayer GetWebUILayer() => _layer;
    }
}
