using System;
using System.IO;
using System.Reflection;
using BepInEx;
using GGUtil;
using Inventory.Unity;
using Skins;
using UI;
using UnityEngine;
using UnityEngine.UI;
using WWAG_EYE_MENU;
using Xunit;

// Each test starts a new game and loads the plugin into it as the example does.
public class PluginTests
{
    /// <summary>
    /// Console output is redirected here before the plugin loads, so its load message lands in this
    /// writer.
    /// </summary>
    readonly StringWriter _log = new();
    static readonly SkinGroup _round = new() { skins = [new Skin { skin = new Sprite() }] };
    static readonly Sprite _roundIcon = new(), _sharpSkin = new();
    readonly PlayerVisualsComp _visuals = new() { eyes = Assets<SkinGroup>.Add("round", _round), eyeColor = new Color(0, 0, 1) };
    readonly UIWindow _inventory;
    readonly PlayerBehaviourSystem _players;

    public PluginTests()
    {
        var item = new GameObject("item");
        item.AddComponent<StaticItemEquipmentComponent>().skinGroup = _round;
        item.AddComponent<StaticItem>().icon = _roundIcon;
        _inventory = GameUniverse.Start([item], _visuals);
        _players = GameUniverse.persistentWorld.world.GetSystem<PlayerBehaviourSystem>();
        Console.SetOut(_log);
        foreach (var type in typeof(Plugin).Assembly.GetTypes())
            if (type.GetCustomAttribute<BepInPlugin>() != null)
                new GameObject(type.Name).AddComponent(type);
    }

    EyeShapeVisualsSlotUI Open()
    {
        UIDialogueStack.Push(_inventory);
        // Single fails on zero slots as well as on two, so calling Open again after a pop also
        // proves reopening adds no duplicate.
        return Assert.Single(UnityEngine.Object.FindObjectsOfType<EyeShapeVisualsSlotUI>());
    }

    /// <summary>
    /// A dialogue that is no MonoBehaviour, for checking that focus moving to it adds no slot.
    /// </summary>
    class Dialogue : IUIDialogue { }

    [Fact]
    public void PluginLogsItsLineAndFramesTheSlotWithTheBundleSprite()
    {
        Assert.Contains("[Info   :WWAG_EYE_MENU] Plugin WWAG_EYE_MENU is loaded!", _log.ToString());
        var frame = Open().GetComponent<Image>().sprite;
        Assert.Equal(("clothes-slot.png", new Vector2(100, 100)), (frame.name, frame.size));
    }

    [Fact]
    public void OnlyTheInventoryAddsOneScaledMovedRegisteredSlot()
    {
        UIDialogueStack.Push(new Dialogue());
        UIDialogueStack.Push(new GameObject("chest").AddComponent<UIWindow>());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<EyeShapeVisualsSlotUI>());

        var slot = Open();
        Assert.Same(slot.gameObject, GameObject.Find("ui/cross-world-ui(Clone)/inventory-ui/window/panel/equipment-panel/eye-shape"));
        // 70 by 70 is the original eye slot's 100 by 100 scaled by 0.7, matching the border scale
        // checked below.
        Assert.Equal(new Vector2(70, 70), slot.GetComponent<RectTransform>().sizeDelta);
        // The original eye slot sits at (500, 300), so the new slot is offset by (-120, -45).
        Assert.Equal(new Vector3(380, 255), slot.transform.position);
        Assert.Equal(new Vector3(0.7f, 0.7f, 0.7f), slot.selectableButton.selectionBorder.transform.localScale);
        // The original slot's border keeps scale 1, so the clone's border was scaled on its own
        // object rather than shared.
        Assert.Equal(new Vector3(1, 1, 1), GameObject.Find("eyes/selection-border").transform.localScale);
        _players.Update();
        Assert.Same(_roundIcon, slot.selectableButton.icon);

        UIDialogueStack.Pop();
        Open();
    }

    [Fact]
    public void SlotShowsTheEyeShapeInTheEyeColourAndFollowsChanges()
    {
        var button = Open().selectableButton;
        _players.Update();
        Assert.Equal((_roundIcon, new Color(0, 0, 1)), (button.icon, button.color));
        _visuals.eyeColor = new Color(1, 0, 0);
        _players.Update();
        Assert.Equal(new Color(1, 0, 0), button.color);
        _visuals.eyes = Assets<SkinGroup>.Add("sharp", new() { skins = [new Skin { skin = _sharpSkin }] });
        _players.Update();
        Assert.Same(_sharpSkin, button.icon);

        // The registry is static and shared by all tests, so a fresh GUID guarantees the handle
        // resolves to nothing; Get then gives null.
        var unregistered = Guid.NewGuid().ToString();
        _visuals.eyes = new AssetHandle<SkinGroup>(unregistered);
        _visuals.eyeColor = new Color(0, 1, 0);
        _players.Update();
        // With the group unresolved, neither icon nor colour changes: the sharp skin and red stay,
        // and the new green is held back.
        Assert.Equal((_sharpSkin, new Color(1, 0, 0)), (button.icon, button.color));
        Assets<SkinGroup>.Add(unregistered, _round);
        _players.Update();
        // Once the id is registered, the next update applies both; the group is _round, which the
        // item carries, so the item's icon shows.
        Assert.Equal((_roundIcon, new Color(0, 1, 0)), (button.icon, button.color));
    }

    [Fact]
    public void ClickingTheSlotOpensTheVisualItemPanelForIt()
    {
        var slot = Open();
        slot.selectableButton.Click();
        Assert.Same(slot, GameObject.Find("equipment-panel").GetComponent<PlayerEquipmentUI>().visualItemPanelSlot);
    }
}
