/*
 * Shows one inventory entry in the UI. ShowDetails copies the bound InventoryElement's identifier,
 * description, count, cost and icon into whichever labels and sprite are assigned, and skips the
 * unassigned ones. OnClick uses the item as a power-up through PowerUpManager when it is in the
 * scene list with a positive count. Buy trades coins for one unit.
 */
using UnityEngine;
using Dalvizo;

namespace Dalvizo {
    public class UIInventoryItem : MonoBehaviour {
        public UILabel identifierLabel;
        public UILabel descriptionLabel;
        public UILabel countLabel;
        public UILabel costLabel;
        public UISprite iconSprite;

        public InventoryElement item;

        public void ShowDetails() {
            if (identifierLabel) {
                identifierLabel.text = item.identifier;
            }
            if (descriptionLabel) {
                descriptionLabel.text = item.description;
            }
            if (countLabel) {
                countLabel.text = item.count.ToString();
            }
            if (costLabel) {
                // A cost of zero or less is shown as FREE, e.g. cost 0 gives FREE and cost 25
                // gives 25.
                costLabel.text = (item.cost > 0 ? item.cost.ToString() : "FREE");
            }
            if (iconSprite) {
                iconSprite.spriteName = item.icon;
            }
        }

        public void OnClick() {
            // The count checked is that of the first sceneItems entry equal to item.
            if (InventoryManager.Instance.sceneItems.Contains(item) && InventoryManager.Instance.sceneItems[InventoryManager.Instance.sceneItems.IndexOf(item)].count > 0) {
                PowerUpManager.Instance.UsePowerUp(item.identifier);
            }
        }

        public void Buy() {
            // Deducts coins and grants one item only when the balance covers the cost; nothing
            // happens on failure.
            if (InventoryManager.Coins >= item.cost) {
                InventoryManager.Coins -= item.cost;
                item.count++;
            }
        }

        public void AddToPack() {
            if (InventoryManager.Instance.globalItems.Contains(item) && InventoryManager.Instance.globalItems[InventoryManager.Instance.globalItems.IndexOf(item)].count > 0) {
                
            }
        }
    }

}
