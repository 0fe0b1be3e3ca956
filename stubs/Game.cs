// Stand-in for the game's assembly: the members the plugin uses, and a start that builds the persistent world and the inventory UI.
using System;
using System.Collections.Generic;
using System.Linq;
using GGECS;
using GGUtil;
using Skins;
using UI;
using UnityEngine;
using UnityEngine.Events;

namespace GGECS
{
    public record struct ECSEntity(ulong id);

    public class ECSWorld(params object[] items)
    {
        public T GetMainThreadData<T>() => items.OfType<T>().First();
        public T GetSystem<T>() => GetMainThreadData<T>();
    }
}

namespace GGUtil
{
    public record struct AssetHandle<T>(string id);

    public static class Assets<T>
    {
        static readonly Dictionary<string, T> _assets = new();

        public static AssetHandle<T> Add(string id, T asset)
        {
            _assets[id] = asset;
            return new(id);
        }

        public static T Get(AssetHandle<T> handle) => _assets.TryGetValue(handle.id ?? "", out var a) ? a : default;
    }
}

namespace Skins
{
    public enum EquipSlot { eyes }
    public class Skin { public Sprite skin; }
    public class SkinGroup : UnityEngine.Object { public Skin[] skins; }
}

namespace Inventory.Unity
{
    public class StaticItem : MonoBehaviour { public Sprite icon; }
    public class StaticItemEquipmentComponent : MonoBehaviour { public SkinGroup skinGroup; }
}

namespace UI
{
    public interface IUIDialogue { }
    public class UIWindow : MonoBehaviour, IUIDialogue { }
    public class PlayerInventoryUI : MonoBehaviour { }

    public static class UIDialogueStack
    {
        static readonly List<IUIDialogue> _dialogues = new();
        public static event Action<IUIDialogue, IUIDialogue> OnFocusChanged;

        public static void Push(IUIDialogue dialogue)
        {
            var from = _dialogues.LastOrDefault();
            _dialogues.Add(dialogue);
            OnFocusChanged?.Invoke(from, dialogue);
        }

        public static void Pop()
        {
            var from = _dialogues.Last();
            _dialogues.RemoveAt(_dialogues.Count - 1);
            OnFocusChanged?.Invoke(from, _dialogues.LastOrDefault());
        }

        internal static void Clear()
        {
            _dialogues.Clear();
            OnFocusChanged = null;
        }
    }

    public class SelectableButton : MonoBehaviour
    {
        public GameObject selectionBorder;
        public Sprite icon;
        public Color color;
        internal UnityAction onClick;

        public void SetIcon(Sprite sprite) => icon = sprite;
        public void SetColor(Color color) => this.color = color;
        public void Click() => onClick?.Invoke();
    }

    public class PlayerVisualsSlotUI : PlayerBehaviour
    {
        public SelectableButton selectableButton;
        public EquipSlot equipSlot;

        public void Initialize(UnityAction onClick) => selectableButton.onClick = onClick;
    }

    public class PlayerEquipmentUI : MonoBehaviour
    {
        internal PlayerVisualsSlotUI _eyeVisualSlot;
        internal PlayerSpawnGameData _spawnGameData;
        public PlayerVisualsSlotUI visualItemPanelSlot;

        void OpenVisualItemPanel(bool _, PlayerVisualsSlotUI slot) => visualItemPanelSlot = slot;
    }
}

public class PlayerBehaviour : MonoBehaviour
{
    protected ECSWorld world { get; private set; }
    protected ECSEntity player { get; private set; }

    public void PlayerStart(ECSWorld world, ECSEntity player) => (this.world, this.player) = (world, player);

    protected internal virtual void OnPlayerUpdate() { }
}

public class PlayerBehaviourSystem(params PlayerBehaviour[] behaviours)
{
    PlayerBehaviour[] _playerBehaviours = behaviours;

    public void Update() => Array.ForEach(_playerBehaviours, b => b.OnPlayerUpdate());
}

public class PlayerVisualsComp { public AssetHandle<SkinGroup> eyes; public Color eyeColor; }
public class PlayerSpawnGameData { public GameObject[] eyeShapeItems; }
public class PersistentWorld { public ECSWorld world; }
public static class NetUtil { public static ulong GetMyId() => 1; }

public class PersistentPlayerData(PlayerVisualsComp localPlayer)
{
    public ECSEntity GetPersistentEntity(ulong id) => new(id);
    public PlayerVisualsComp GetPlayerVisualsData(ECSEntity entity) => entity.id == NetUtil.GetMyId() ? localPlayer : null;
}

public static class GameUniverse
{
    public static PersistentWorld persistentWorld;

    // A new scene with the local player and the inventory; returns its window.
    public static UIWindow Start(GameObject[] eyeShapeItems, PlayerVisualsComp visuals)
    {
        GameObject.All.Clear();
        UIDialogueStack.Clear();
        GameObject panel = null;
        foreach (var name in "ui/cross-world-ui(Clone)/inventory-ui/window/panel/equipment-panel".Split('/'))
            panel = Child(panel, name);
        var eyeSlotObject = Child(panel, "eyes");
        eyeSlotObject.transform.position = new Vector3(500, 300);
        ((RectTransform)eyeSlotObject.transform).sizeDelta = new Vector2(100, 100);
        var eyeSlot = eyeSlotObject.AddComponent<PlayerVisualsSlotUI>();
        eyeSlot.selectableButton = eyeSlotObject.AddComponent<SelectableButton>();
        eyeSlot.selectableButton.selectionBorder = Child(eyeSlotObject, "selection-border");

        var playerData = new PersistentPlayerData(visuals);
        var world = new ECSWorld(playerData, new PlayerBehaviourSystem(eyeSlot));
        persistentWorld = new PersistentWorld { world = world };
        eyeSlot.PlayerStart(world, playerData.GetPersistentEntity(NetUtil.GetMyId()));

        var equipment = panel.AddComponent<PlayerEquipmentUI>();
        equipment._eyeVisualSlot = eyeSlot;
        equipment._spawnGameData = new PlayerSpawnGameData { eyeShapeItems = eyeShapeItems };
        var window = GameObject.Find("inventory-ui/window");
        window.AddComponent<PlayerInventoryUI>();
        return window.AddComponent<UIWindow>();
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent?.transform, false);
        return child;
    }
}
