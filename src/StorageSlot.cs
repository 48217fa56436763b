/*
 * A serializable storage slot holding a slot number, item ID and quantity; clearing resets both.
 */
using System;

[Serializable]
public class StorageSlot {
    public int SlotNumber;
    public string ItemID;
    public int ItemQuantity;

    public StorageSlot() {
        ItemID = string.Empty;
    }

    public void ClearSlot() {
        ItemID = string.Empty;
        ItemQuantity = 0;
    }
}
