/*
 * Shows one inventory item as a button. SetData sets the icon and uses the Ready frames with an
 * "xN" count when the inventory holds some, otherwise the Locked frames and an empty label.
 * AddItem switches to the Active frames, and RemoveItem re-runs SetData with the stored item.
 * inventoryController is filled by Zenject injection.
 */
using UnityEngine;
using Zenject;

namespace Dalvizo
{
    public class UIItemButton : MonoBehaviour
    {
        [Inject]
        private IInventoryController inventoryController;

        [SerializeField]
        private UISprite iconTexture;
        [SerializeField]
        private UIButton frameButton;
        [SerializeField]
        private UILabel countLabel;
        [SerializeField]
        private Sprite frameActive;
        [SerializeField]
        private Sprite frameActivePressed;
        [SerializeField]
        private Sprite frameLocked;
        [SerializeField]
        private Sprite frameLockedPressed;
        [SerializeField]
        private Sprite frameReady;
        [SerializeField]
        private Sprite frameReadyPressed;

        private ItemData itemData;

        public void SetData(ItemData item)
        {
            itemData = item;
            iconTexture.spriteName = itemData.icon;

            // Example: a count of 3 shows "x3".
            if (inventoryController.GetCount(item) > 0)
            {
                countLabel.text = "x" + inventoryController.GetCount(item).ToString();
                frameButton.normalSprite2D = frameReady;
                frameButton.hoverSprite2D = frameReadyPressed;
                frameButton.pressedSprite2D = frameReadyPressed;
                // The disabled look matches the normal frame.
                frameButton.disabledSprite2D = frameReady;
            }
            else
            {
                countLabel.text = string.Empty;
                frameButton.normalSprite2D = frameLocked;
                frameButton.hoverSprite2D = frameLockedPressed;
                frameButton.pressedSprite2D = frameLockedPressed;
                frameButton.disabledSprite2D = frameLocked;
            }
        }

        public void AddItem()
        {
            countLabel.text = string.Empty;
            frameButton.normalSprite2D = frameActive;
            frameButton.hoverSprite2D = frameActivePressed;
            frameButton.pressedSprite2D = frameActivePressed;
            frameButton.disabledSprite2D = frameActive;
        }

        public void RemoveItem()
        {
            // SetData must have run first, because this reuses the stored itemData.
            SetData(itemData);
        }
    }
}
