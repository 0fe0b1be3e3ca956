/*
 * Shows the local player's current eye shape and eye colour on a slot button. SetData must supply
 * the eye-shape item objects before the first update, because the icon lookup walks them. Each
 * player update calls UpdateSlot, which reads the player's visuals from the persistent player data
 * and redraws only when the eye asset or colour differs from the pair it last drew. The icon is
 * taken from the first item whose equipment component points at the same skin group, and otherwise
 * from that group's first skin.
 */
using Skins;
using UnityEngine;
using UI;
using Inventory.Unity;

namespace WWAG_EYE_MENU;

public class EyeShapeVisualsSlotUI : PlayerVisualsSlotUI
{
    private GameObject[] _eyeShapeItems;
    /// <summary>
    /// Together with _eyeColor, this is the last pair drawn, compared in UpdateSlot to skip
    /// redundant redraws.
    /// </summary>
    private GGUtil.AssetHandle<SkinGroup> _eyeShape;
    private Color _eyeColor;
    
    public void SetData(GameObject[] eyeShapeItems)
    {
        _eyeShapeItems = eyeShapeItems;
    }
    
    /// <summary>
    /// force bypasses the change check and redraws from the current visuals.
    /// </summary>
    public void UpdateSlot(bool force = false)
    {
        if (!enabled)
            return;
        
        PersistentPlayerData persistentPlayerData = world.GetMainThreadData<PersistentPlayerData>();
        GGECS.ECSEntity persistentEntity = persistentPlayerData.GetPersistentEntity(NetUtil.GetMyId());
        PlayerVisualsComp playerVisualsComp = persistentPlayerData.GetPlayerVisualsData(persistentEntity);

        if (force || playerVisualsComp.eyes != _eyeShape || playerVisualsComp.eyeColor != _eyeColor)
        {
            SkinGroup skinGroup = GGUtil.Assets<SkinGroup>.Get(playerVisualsComp.eyes);
            // The cache is written only after a successful draw, so an asset that does not resolve
            // is tried again on every update.
            if (skinGroup != null)
            {
                // The fallback assumes the group holds at least one skin.
                Sprite sprite = GetSprite(skinGroup) ?? skinGroup.skins[0].skin;
                selectableButton.SetIcon(sprite);
                selectableButton.SetColor(playerVisualsComp.eyeColor);
                _eyeShape = playerVisualsComp.eyes;
                _eyeColor = playerVisualsComp.eyeColor;
            }
        }
    }
    
    private Sprite GetSprite(SkinGroup skinGroup)
    {
        foreach (GameObject obj in _eyeShapeItems)
        {
            StaticItemEquipmentComponent equipment = obj.GetComponent<StaticItemEquipmentComponent>();
            if (equipment.skinGroup != skinGroup)
                continue;
        
            StaticItem item = obj.GetComponent<StaticItem>();
            if (item == null)
                continue;
        
            return item.icon;
        }
        return null;
    }
    
    protected override void OnPlayerUpdate()
    {
        UpdateSlot();
    }
}
