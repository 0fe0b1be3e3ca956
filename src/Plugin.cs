/*
 * Adds a second, smaller eye-shape slot to the inventory equipment panel when the inventory window
 * gains focus. Awake loads the slot border sprite from an asset bundle beside the plugin assembly
 * and subscribes to dialogue focus changes. On focus, the handler clones the panel's eye visuals
 * slot and replaces its slot component with EyeShapeVisualsSlotUI. It then registers that
 * component with the player behaviour system by reflection and binds its click to the panel's
 * private picker method. A child named eye-shape marks an existing slot, so one is built per
 * panel.
 */
using BepInEx;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UI;
using System.Linq;
using System.Security.Policy;
using System.Reflection.Emit;
using UnityEngine.Events;

namespace WWAG_EYE_MENU;


[BepInPlugin(ConstInfo.PLUGIN_GUID, ConstInfo.PLUGIN_NAME, ConstInfo.PLUGIN_VERSION)]
public class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Used to reach private instance members: the eye slot, spawn data, behaviour list, world,
    /// player and picker method.
    /// </summary>
    private const BindingFlags PrivateFlags = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Set by CreateSlot; OpenVisualsPanel does nothing while it is null.
    /// </summary>
    private PlayerVisualsSlotUI _slotUI;
    private PlayerEquipmentUI _playerEquipmentUI;
    private Sprite _slotSprite;

    private void Awake()
    {
        Logger.LogInfo($"Plugin {ConstInfo.PLUGIN_GUID} is loaded!");
        LoadSprite();
        
        UIDialogueStack.OnFocusChanged += OnFocusChanged;
    }

    private void LoadSprite()
    {
        string myAssembliesPath = Assembly.GetExecutingAssembly().Location;
        string myAssembliesFolder = System.IO.Path.GetDirectoryName(myAssembliesPath);
        // The bundle file must sit in the same folder as the plugin assembly.
        var assetBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(myAssembliesFolder, "clothingui"));
        _slotSprite = assetBundle.LoadAsset<Sprite>("clothes-slot.png");
    }

    private void OnFocusChanged(IUIDialogue from, IUIDialogue to)
    {
        // Focus moving to anything other than a window is ignored.
        if (to is not UIWindow uiWindow)
            return;

        PlayerInventoryUI inventory = uiWindow.GetComponent<PlayerInventoryUI>();
        if (inventory == null)
            return;

        // Focus can return to the inventory many times; this check stops a second clone being
        // added.
        if (IsButtonExists())
            return;

        var gameObj = GameObject.Find("ui/cross-world-ui(Clone)/inventory-ui/window/panel/equipment-panel");
        _playerEquipmentUI = gameObj.GetComponent<PlayerEquipmentUI>();
        // A null result, from a missing field or a value of another type, aborts setup.
        var slot = GetEyeSlot(_playerEquipmentUI);
        if (slot == null)
            return;

        _slotUI = CreateSlot(slot);
        if (_slotUI == null)
            return;

         // it is important to take 'new UnityAction' but not '()=>{}' because it can not be removed by unity framework
         _slotUI.Initialize(new UnityAction(OpenVisualsPanel));
    }

    private bool IsButtonExists()
    {
        var gameObj = GameObject.Find("ui/cross-world-ui(Clone)/inventory-ui/window/panel/equipment-panel/eye-shape");
        if (gameObj != null)
        {
            return true;
        }
        return false;
    }

    private PlayerVisualsSlotUI GetEyeSlot(PlayerEquipmentUI equipmentUi)
    {
        FieldInfo eyeVisualSlotField = typeof(PlayerEquipmentUI).GetField("_eyeVisualSlot", PrivateFlags);
        // The ?. and as turn a missing field or wrong type into null instead of an exception.
        return eyeVisualSlotField?.GetValue(equipmentUi) as PlayerVisualsSlotUI;
    }

    private PlayerVisualsSlotUI CreateSlot(PlayerVisualsSlotUI eyeSlot)
    {
        GameObject obj = eyeSlot.gameObject;
        RectTransform rectTransform = obj.GetComponent<RectTransform>();

        // The clone carries every component of the original, including its PlayerVisualsSlotUI,
        // which is destroyed below.
        GameObject newObj = Instantiate(obj);
        newObj.name = "eye-shape";
        // Passing false keeps the clone's local layout values instead of preserving its world
        // placement.
        newObj.transform.SetParent(obj.transform.parent, false);

        RectTransform newRectTransform = newObj.GetComponent<RectTransform>();
        // Scales the clone to 70%: a 100x100 slot becomes 70x70, then it is shifted 120 units left
        // and 45 down from the original.
        newRectTransform.sizeDelta = rectTransform.sizeDelta * 0.7f;
        newRectTransform.position = rectTransform.position - new Vector3(120, 45);

        var slot = newObj.GetComponent<PlayerVisualsSlotUI>();
        var eyeShapeSlot = newObj.AddComponent<EyeShapeVisualsSlotUI>();
        // Button and slot type are copied before the cloned slot component is removed.
        eyeShapeSlot.selectableButton = slot.selectableButton;
        eyeShapeSlot.equipSlot = Skins.EquipSlot.eyes;

        FieldInfo spawnGameDataField = typeof(PlayerEquipmentUI).GetField("_spawnGameData", PrivateFlags);
        var spawnGameData = (PlayerSpawnGameData) spawnGameDataField.GetValue(_playerEquipmentUI);

        eyeShapeSlot.SetData(spawnGameData.eyeShapeItems);

        Image border = eyeShapeSlot.gameObject.AddComponent<Image>();
        border.sprite = _slotSprite;
        border.SetNativeSize();
        // The border sprite and selection border are shrunk by the same 0.7 factor as the slot.
        eyeShapeSlot.selectableButton.selectionBorder.transform.localScale *= 0.7f;

        var borderRectTransform = border.GetComponent<RectTransform>();
        borderRectTransform.sizeDelta *= 0.7f;

        // Most important part. We have to create player behaviour UI's part otherwise PlayerVisualsSlotUI does not react
        CopyWorldAndPlayer(eyeSlot, eyeShapeSlot);
        
        // Leaves EyeShapeVisualsSlotUI as the only slot component on the clone.
        Destroy(slot);
        return eyeShapeSlot;
    }

    private void CopyWorldAndPlayer(PlayerVisualsSlotUI eyeSlot, PlayerVisualsSlotUI uiSlot)
    {
        System.Type playerBehaviourType = typeof(PlayerBehaviour);
        PropertyInfo worldProperty = playerBehaviourType.GetProperty("world", PrivateFlags);
        PropertyInfo playerProperty = playerBehaviourType.GetProperty("player", PrivateFlags);

        // World and player entity come from the original eye slot, so the clone shares them.
        var world = (GGECS.ECSWorld)worldProperty.GetValue(eyeSlot);
        var player = (GGECS.ECSEntity)playerProperty.GetValue(eyeSlot);

        var pbSystem = GameUniverse.persistentWorld.world.GetSystem<PlayerBehaviourSystem>();
        var playerBehavioursField = typeof(PlayerBehaviourSystem).GetField("_playerBehaviours", PrivateFlags);
        PlayerBehaviour [] oldBehaviors = (PlayerBehaviour[]) playerBehavioursField.GetValue(pbSystem);
        // Append builds a new array with the old behaviours plus the slot, and the field is then
        // replaced with it.
        PlayerBehaviour [] behaviors = oldBehaviors.Append(uiSlot).ToArray();
        playerBehavioursField.SetValue(pbSystem, behaviors);

        // Runs after registration and supplies the world that UpdateSlot reads.
        uiSlot.PlayerStart(world, player);
    }

    private void OpenVisualsPanel()
    {
        if (_slotUI == null)
            return;
        
        var openVisualItemPanelMethod = typeof(PlayerEquipmentUI).GetMethod("OpenVisualItemPanel", PrivateFlags);
        if (openVisualItemPanelMethod == null)
            return;
        
        // The collection expression builds the argument array: false and the new slot.
        openVisualItemPanelMethod.Invoke(_playerEquipmentUI, [false, _slotUI]);
    }
}
