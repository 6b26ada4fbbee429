/*
 * Fills the store grid on Start with one copy of the itemButton template for each inventory slot
 * whose item is flagged to show in the store. Each copy receives that item's data. The grid is
 * then repositioned so the new buttons are laid out.
 */
using UnityEngine;
using Minotia.View;
using Dalvizo;


public class UIStoreScreen : MinotiaView {

    [SerializeField]
    private UIItemButton itemButton;
    [SerializeField]
    private UIGrid grid;

    private void Start() {
        for (int index = 0; index < InventoryManager.Instance.items.Count; index++) {
            ItemSlot itemData = InventoryManager.Instance.items[index];
			if(itemData.itemData.isShownInStore){
                GameObject newButtonGO = NGUITools.AddChild(this.grid.gameObject, this.itemButton.gameObject);
                UIItemButton newButton = newButtonGO.GetComponent<UIItemButton>();
                newButton.SetData(itemData.itemData);
                NGUITools.SetActive(newButtonGO, true);
			}
		}
        grid.Reposition();
	}
}
