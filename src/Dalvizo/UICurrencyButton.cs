/*
 * Shows a purchasable currency pack on a button in two stages. SetItemData fills the icon and
 * amount and puts a placeholder in the price label. Assigning PurchaseItemData then supplies store
 * data with a localized price and hides the fetching sprite. RefreshButtonStatus disables the
 * button once a non-consumable item has been bought.
 */
using UnityEngine;

namespace Dalvizo {
    public class UICurrencyButton : MonoBehaviour {
        private ItemData itemData;
        private PurchasableItem unibillData;

        [SerializeField]
        private UISprite iconTexture;
        [SerializeField]
        private UILabel priceLabel;
        [SerializeField]
        private UILabel amountLabel;
        [SerializeField]
        private UISprite fetchingTexture; 
        
        private void OnEnable() {
            // Any non-empty price text, including the placeholder written by SetItemData, hides
            // the fetching sprite; only an empty label shows it.
            if(!string.IsNullOrEmpty(this.priceLabel.text)) {
                this.fetchingTexture.alpha = 0.0f;
            } else {
                this.fetchingTexture.alpha = 1.0f;
            }
        }

        public void SetItemData(ItemData item) {
            // Only the first item is kept; later calls return without touching the labels.
            if(itemData) {
                return;
            }
            
            itemData = item;

            // An empty icon name keeps the sprite already assigned.
            iconTexture.spriteName = string.IsNullOrEmpty(itemData.icon) ? iconTexture.spriteName : itemData.icon;

            if(amountLabel) {
                // One specific store id shows the item's descriptive name instead of its amount;
                // both forms start with a bar character.
                if(itemData.uniBillId == "14316638531") {
                    amountLabel.text = "|" + itemData.descriptiveName;
                } else {
                    amountLabel.text = "|" +  string.Format("{0}", itemData.amount);
                }
            }

            this.priceLabel.text = "CONTACTING";
        }

        public PurchasableItem PurchaseItemData {
            set {
                this.fetchingTexture.alpha = 0.0f;
                unibillData = value;
                priceLabel.text = unibillData.localizedPriceString;
                this.RefreshButtonStatus();
            }
        }

        public void RefreshButtonStatus() {
            // Reads unibillData, so it must run only after PurchaseItemData has been assigned.
            if(Unibiller.GetPurchaseCount(unibillData.Id) > 0 && unibillData.PurchaseType == PurchaseType.NonConsumable) {
                UIButton button = base.GetComponent<UIButton>();
                button.isEnabled = false;
            }
        }

        public ItemData CurrentItemData {
            get {
                return this.itemData;
            }
        }

        public string PurchasePrice {
            get {
                // Falls back to a fixed marker text when the store supplied no price string.
                return !string.IsNullOrEmpty(unibillData.localizedPriceString) ? unibillData.localizedPriceString : "[UNDEFINED]";
            }
        }
    }
}
