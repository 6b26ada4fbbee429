/*
 * Builds the inventory screen. Start clones the inventoryItem template once per element of the
 * global list and once per element of the scene list, places each clone under the matching grid
 * and binds it to its element. Update then refreshes every clone and the coin label each frame, so
 * changes to counts or coins show without further calls.
 */
using UnityEngine;
using System.Collections.Generic;
using Dalvizo;

namespace Dalvizo {
    public class UIInventoryMenu : MonoBehaviour {
        public UIInventoryItem inventoryItem;
        public UIGrid sceneInventoryGrid;
        public UIGrid globalInventoryGrid;
        public UILabel coinLabel;

        public List<UIInventoryItem> inventoryItems = new List<UIInventoryItem>();

        public void Start() {
            if (globalInventoryGrid) {
                for (int index = 0; index < InventoryManager.Instance.globalItems.Count; index++) {
                    InventoryElement itemData = InventoryManager.Instance.globalItems[index];
                    // NGUITools.AddChild parents a copy of the template under the grid; SetActive
                    // afterwards makes the copy visible even if the template is inactive.
                    GameObject newButtonGO = NGUITools.AddChild(this.globalInventoryGrid.gameObject, this.inventoryItem.gameObject);
                    UIInventoryItem newButton = newButtonGO.GetComponent<UIInventoryItem>();

                    inventoryItems.Add(newButton);
                    newButton.item = itemData;
                    NGUITools.SetActive(newButtonGO, true);
                }
            }
            // A grid left unassigned skips its list; buttons from both lists go into the same
            // inventoryItems list.
            if (sceneInventoryGrid) {
                for (int index = 0; index < InventoryManager.Instance.sceneItems.Count; index++) {
                    InventoryElement itemData = InventoryManager.Instance.sceneItems[index];
                    GameObject newButtonGO = NGUITools.AddChild(this.sceneInventoryGrid.gameObject, this.inventoryItem.gameObject);
                    UIInventoryItem newButton = newButtonGO.GetComponent<UIInventoryItem>();

                    inventoryItems.Add(newButton);
                    newButton.item = itemData;
                    NGUITools.SetActive(newButtonGO, true);
                }
            }
        }

        public void Update() {
            if (inventoryItems.Count > 0) {
                foreach (UIInventoryItem item in inventoryItems) {
                    item.ShowDetails();
                }
            }
            if (coinLabel) {
                coinLabel.text = InventoryManager.Coins.ToString();
            }
        }
    }
}
