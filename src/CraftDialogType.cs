/// <summary>
/// Item tabs, by the index that InventoryDialog and PrepareCraftDialog pass to
/// InventoryCraftDialog.Show; MATERIAL opens the crafting queue.
/// </summary>
public enum CraftDialogType
{
	USABLE,
	EQUIPMENT,
	MATERIAL
}
