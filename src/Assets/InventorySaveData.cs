/*
 * Serializable record of the equipped items and current action, defaulting to Bo, Stones, no third
 * item and no action.
 */
using UnityEngine;

[System.Serializable]
public class InventorySaveData{

    public Action action;
    public ItemName primary;
    public ItemName secondary;
    public ItemName tertiary;
    public InventorySaveData()
    {
        primary = ItemName.Bo;
        secondary = ItemName.Stones;
        tertiary = ItemName.None;
        action = Action.None;
    }
}
