// The host's part: starts the game's stand-in, loads the plugin as BepInEx does, and drives the inventory.
using System;
using System.Reflection;
using BepInEx;
using GGUtil;
using Inventory.Unity;
using Skins;
using UI;
using UnityEngine;
using WWAG_EYE_MENU;

// Builds a skin group with one skin whose sprite is named after the shape, so the printed icon
// names show whether a slot took an item's icon ("round-icon") or the skin sprite ("sharp-skin").
SkinGroup Shape(string name) => new() { skins = [new Skin { skin = new Sprite { name = name + "-skin" } }] };
var round = Shape("round");
var item = new GameObject("round-item");
item.AddComponent<StaticItemEquipmentComponent>().skinGroup = round;
item.AddComponent<StaticItem>().icon = new Sprite { name = "round-icon" };
// The "round" group is the same object the item's equipment component holds, so the local player
// starts with an eye shape that an item carries.
var visuals = new PlayerVisualsComp { eyes = Assets<SkinGroup>.Add("round", round), eyeColor = new Color(0, 0, 1) };
// Start empties the scene and the dialogue stack, including its focus handlers, so the plugin has
// to be loaded after it or its objects and subscriptions would be wiped.
var inventory = GameUniverse.Start([item], visuals);
// Each type carrying BepInPlugin gets its own object; AddComponent runs its constructor, which
// names the logger from the attribute, and then its Awake.
foreach (var type in typeof(Plugin).Assembly.GetTypes())
    if (type.GetCustomAttribute<BepInPlugin>() != null)
        new GameObject(type.Name).AddComponent(type);
var players = GameUniverse.persistentWorld.world.GetSystem<PlayerBehaviourSystem>();

void Show(string step)
{
    var slots = UnityEngine.Object.FindObjectsOfType<EyeShapeVisualsSlotUI>();
    Console.WriteLine($"{step}: {slots.Length} eye-shape slot(s)");
    foreach (var slot in slots)
        Console.WriteLine($"  icon {slot.selectableButton.icon.name}, {slot.selectableButton.color}, {slot.GetComponent<RectTransform>().sizeDelta}, " +
            $"{slot.transform.position}, frame {slot.GetComponent<UnityEngine.UI.Image>().sprite.name}");
}

// Focus moving to a window other than the inventory should add no slot, so this Show prints zero.
UIDialogueStack.Push(new GameObject("chest").AddComponent<UIWindow>());
Show("Another window focused");
UIDialogueStack.Push(inventory);
// The update fills in the slot's icon and colour from the player's visuals before they are
// printed.
players.Update();
Show("Inventory focused");
// No item carries "sharp", so the slot should fall back to the skin sprite, now in green.
visuals.eyes = Assets<SkinGroup>.Add("sharp", Shape("sharp"));
visuals.eyeColor = new Color(0, 1, 0);
players.Update();
Show("Eyes changed to a shape with no item");
UnityEngine.Object.FindObjectsOfType<EyeShapeVisualsSlotUI>()[0].selectableButton.Click();
var panel = GameObject.Find("equipment-panel").GetComponent<PlayerEquipmentUI>().visualItemPanelSlot;
Console.WriteLine($"Clicked: the visual item panel shows {panel.gameObject.name}");
// Closing and reopening should still list one slot, not a second copy.
UIDialogueStack.Pop();
UIDialogueStack.Push(inventory);
Show("Inventory closed and reopened");
