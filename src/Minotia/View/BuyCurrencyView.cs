/*
 * Store screen that builds one currency button per entry of iapItemList, fills the buttons with
 * Unibiller store data and runs coin purchases. Start builds the grid first and then loads store
 * data. The data loads at once if Unibiller is already initialised; otherwise it waits for
 * unibillService to report ready, with a 15-second fallback that shows a connection error.
 * PurchaseCoins remembers the chosen item in itemData and subscribes to Unibiller's purchase
 * events. The success or failure handler then unsubscribes both events, credits coins or logs the
 * failure, shows an alert and refreshes the buttons.
 */
using System;
using Dalvizo;
using UnityEngine;
using System.Collections;
using Minotia.Services;
using Zenject;
using Minotia;
using System.Collections.Generic;

namespace Minotia.View
{
    public class BuyCurrencyView : MinotiaView
    {
        public IInventoryController inventoryController;

        [SerializeField]
        private UIButton QuitButton;

        [SerializeField]
        private UILabel Title_Texture_TitleLabel;

        [SerializeField]
        private UILabel Frame_Texture_TitleLabel;

        /// <summary>
        /// The item of the purchase in progress, read by both result handlers; a second
        /// PurchaseCoins call before a result arrives replaces it.
        /// </summary>
        private ItemData itemData;

        public event BasicDelegate QuitButtonClickedEvent;
        
        public Action<ItemData, string> ItemButtonClickedEvent;

        /// <summary>
        /// Raised with the purchased item id on both success and failure.
        /// </summary>
        public StringDelegate OnPurchaseCompleteEvent;

        [SerializeField]
        private ItemList iapItemList;

        [SerializeField]
        private UICurrencyButton currencyButtonPrefab;

        [SerializeField]
        private UIGrid grid;

        [Inject]
        UnibillService unibillService;

        /// <summary>
        /// Set once the button grid is built, so later calls to InitButtonGrid return without
        /// adding buttons.
        /// </summary>
        public bool initialized;
		public GameState.GameLocation fromLocation;
		
        /// <summary>
        /// Keys are the prefab name followed by the list index, so for a prefab named P the third
        /// button is P2.
        /// </summary>
        private Dictionary<string, UICurrencyButton> buttonLookup = new Dictionary<string, UICurrencyButton>();

        public void Start()
        {
            InitButtonGrid();
            InitIAPData();
        }

        private void InitIAPData()
        {
            if (Unibiller.Initialised)
            {
                ApplyIAPData();
            }
            else
            {
                // Subscribing before Initialize means a ready notification raised during
                // Initialize is still handled.
                unibillService.OnUnibillerServiceReady += HandleIAPDataReady;
                unibillService.Initialize();

                // The timeout runs alongside the ready callback.
                StartCoroutine(WaitForUnibillInitialise());
            }
        }

        private IEnumerator WaitForUnibillInitialise()
        {
            // After 15 seconds, a Unibiller that is still uninitialised shows the connection
            // alert, and dismissing that alert pops the view.
            yield return new WaitForSeconds(15);
            
            if (!Unibiller.Initialised)
            {
                HandleNoInternetConnection();
            }
        }

        private void InitButtonGrid()
        {
            // Guard against running twice, since buttonLookup.Add throws on a key that already
            // exists.
            if (initialized)
            {
                return;
            }

            // build out buy currency button array
            for (int i = 0; i < iapItemList.itemData.Count; i++)
            {
                // NGUITools.AddChild instantiates the prefab as a child of the grid object.
                UICurrencyButton currencyButton = NGUITools.AddChild(grid.gameObject, currencyButtonPrefab.gameObject).GetComponent<UICurrencyButton>();
                currencyButton.SetItemData(iapItemList.itemData[i]);
                currencyButton.gameObject.name = currencyButtonPrefab.name + i;
                
                currencyButton.gameObject.SetActive(true);

                buttonLookup.Add(currencyButton.gameObject.name, currencyButton);
            }

            // The grid is laid out once, after all buttons are added.
            grid.Reposition();
            initialized = true;
        }
        
        /// <summary>
        /// Scans buttons by list index and returns the first one whose current item data has the
        /// given id, or null if none matches.
        /// </summary>
        public UICurrencyButton GetButtonByID(string uniBillId)
        {
            for (int i = 0; i < iapItemList.itemData.Count; i++)
            {
                string buttonName = currencyButtonPrefab.name + i;
                if (!buttonLookup.ContainsKey(buttonName))
                {
                    Debug.Log("Warning: Could not find IAP button with key: " + buttonName);
                    continue;
                }

                UICurrencyButton currencyButton  = buttonLookup[buttonName];

                if (currencyButton.CurrentItemData.uniBillId == uniBillId)
                {
                    return currencyButton;
                }
            }
            
            return null;
        }

        public void PurchaseCoins( ItemData coins)
        {
            // Both handlers are attached before the purchase starts, and each handler removes both
            // when it runs.
            Unibiller.onPurchaseCompleteEvent += HandleonPurchaseCompleteEvent;
            Unibiller.onPurchaseFailed += HandleonPurchaseFailed;

            itemData = coins;

            // Logged with fromLocation, the location the store was opened from, rather than the
            // current location.
            AnalyticsManager.OnCoinPurchaseStarted(fromLocation, itemData.purchasedAmount);

            Unibiller.initiatePurchase(itemData.uniBillId);
        }
        
        private void HandleIAPDataReady(UnibillState state)
        {
            Debug.Log("UniBillInitComplete: " + state);

            // Unsubscribes after the first notification so later ready events do not reapply data.
            unibillService.OnUnibillerServiceReady -= HandleIAPDataReady;
            
            // CRITICAL_ERROR is treated as no connection; any other state goes on to apply the
            // store data.
            if (state == UnibillState.CRITICAL_ERROR)
            {
                HandleNoInternetConnection();
                return;
            }
            
            ApplyIAPData();
        }

        private void HandleNoInternetConnection()
        {
            DalvizoAlertView.Instance.ShowSingleButtonAlert("Error!", "Unable to connect to the internet. Please check your connection and try again.", HandleNoInternetConnectionPopupResponse, "OK");
        }

        private void HandleNoInternetConnectionPopupResponse()
        {
            PopView();
        }
        
        /// <summary>
        /// Buttons and list entries are matched by index. A button gets PurchaseItemData only when
        /// Unibiller knows the item's id; otherwise it keeps its previous data.
        /// </summary>
        private void ApplyIAPData()
        {
            
            // If we find the right button prefab, set item data for each one
            for (int i = 0; i < iapItemList.itemData.Count; i++)
            {
                string buttonName = currencyButtonPrefab.name + i;
                if (!buttonLookup.ContainsKey(buttonName))
                {
                    Debug.Log("Warning: Could not find IAP button with key: " + buttonName);
                    continue;
                }

                UICurrencyButton currencyButton  = buttonLookup[buttonName];

                PurchasableItem purchasableItem = Unibiller.GetPurchasableItemById(iapItemList.itemData[i].uniBillId);
    
                if (purchasableItem != null && currencyButton != null)
                {
                    currencyButton.PurchaseItemData = purchasableItem;
                }
            }
            
            grid.Reposition();
        }
        
        public void RefreshAllButtons()
        {
            foreach(KeyValuePair<string,UICurrencyButton> buttonPair in buttonLookup)
            {
                buttonPair.Value.RefreshButtonStatus();
            }
        }

        public override void willAppear()
        {
            base.willAppear();
        }

        public override void didAppear()
        {
			// The appearance is logged before the location changes to STORE, so analytics records
			// where the player came from.
			AnalyticsManager.OnCoinPurchaseAppear(GameState.CurrentGameLocation);
            GameState.CurrentGameLocation = GameState.GameLocation.STORE;
            
            base.didAppear();
            // The back button is allowed while the store is shown and disallowed again in
            // willDisappear.
            uiController.allowBackButton = true;
        }

        public override void willDisappear()
        {
            base.willDisappear();
            uiController.allowBackButton = false;
        }

        public void HandleQuitButtonClicked()
        {
            AnalyticsManager.OnCoinPurchaseQuit(fromLocation);
			AnalyticsManager.OnQuitClicked(GameState.CurrentGameLocation);
            // The event is invoked directly, so a subscriber must be attached before a quit click.
            QuitButtonClickedEvent();
        }

        public void HandleItemButtonClicked(ItemData item, string purchaseData)
        {
            ItemButtonClickedEvent(item, purchaseData);
        }

        public void SetTitle_Texture_TitleLabel(string labelText)
        {
            Title_Texture_TitleLabel.text = labelText;
        }
        
        public void HandleonPurchaseCompleteEvent(Unibill.PurchaseEvent obj)
        {
            // Both handlers are removed first so this pair fires for one purchase only. Coins are
            // then credited to itemData.template when it is set, otherwise to itemData itself,
            // with purchasedAmount as the count.
            Unibiller.onPurchaseCompleteEvent -= HandleonPurchaseCompleteEvent;
            Unibiller.onPurchaseFailed -= HandleonPurchaseFailed;

            // Gift user currency here...
            inventoryController.AddItem(itemData.template ? itemData.template : itemData, itemData.purchasedAmount);

            if (OnPurchaseCompleteEvent != null)
            {
                OnPurchaseCompleteEvent(obj.PurchasedItem.Id);
            }
            
			// Parse response.
			var response = MiniJSON.Json.Deserialize(obj.PurchasedItem.receipt) as Dictionary<string, object>;
			// The receipt is parsed as a JSON object; the "json" and "signature" fields stay empty
			// strings when absent.
			var orderReceipt = "";
			var signature = "";
			if(response.ContainsKey("json"))
			{
				orderReceipt = (string)response["json"];
			}
			if(response.ContainsKey("signature"))
			{
				signature = (string)response["signature"];
			}

			AnalyticsManager.OnCoinPurchaseCompleted(obj.PurchasedItem.Id, obj.PurchasedItem.priceInLocalCurrency, obj.PurchasedItem.isoCurrencySymbol, orderReceipt, signature, GameState.CurrentGameLocation, itemData.purchasedAmount);
            // The message is the amount followed by "!", so 500 coins shows "500!".
            DalvizoAlertView.Instance.ShowSingleButtonAlert("PURCHASE SUCCESSFUL!", itemData.purchasedAmount + "!", OnHandleResponseComplete, "CONTINUE");
            DalvizoAlertView.Instance.ShowCoin();
            DalvizoAlertView.Instance.EnableQuitButtonActive(DalvizoAlertView.Instance.HandleClose_TextureClicked);
            // Hides the button for an owned non-consumable, then refreshes every button's status.
            RefreshBuyButtonStatus(obj.PurchasedItem.Id);
            RefreshAllButtons();
        }
        
        private void OnHandleResponseComplete()
        {
        }

        /// <summary>
        /// Mirrors the success handler but credits nothing; it still raises OnPurchaseCompleteEvent
        /// with the item id.
        /// </summary>
        public void HandleonPurchaseFailed(Unibill.PurchaseFailedEvent obj)
        {
            Unibiller.onPurchaseFailed -= HandleonPurchaseFailed;
            Unibiller.onPurchaseCompleteEvent -= HandleonPurchaseCompleteEvent;

            Debug.Log("Purchase failure.");

            if (OnPurchaseCompleteEvent != null)
            {
                OnPurchaseCompleteEvent(obj.PurchasedItem.Id);
            }
            AnalyticsManager.OnCoinPurchaseFailed(fromLocation, itemData.purchasedAmount);
            DalvizoAlertView.Instance.ShowSingleButtonAlert("PURCHASE FAILED!", "0...", OnHandleResponseComplete, "CONTINUE");
            DalvizoAlertView.Instance.ShowCoin();
            DalvizoAlertView.Instance.EnableQuitButtonActive(DalvizoAlertView.Instance.HandleClose_TextureClicked);
            RefreshBuyButtonStatus(obj.PurchasedItem.Id);
            RefreshAllButtons();
        }
        
        /// <summary>
        /// An unknown id returns early. A non-consumable bought at least once has its button
        /// hidden, while consumables stay visible.
        /// </summary>
        public void RefreshBuyButtonStatus(string unibillId)
        {
            PurchasableItem purchasableItem = Unibiller.GetPurchasableItemById(unibillId);
            
            if (purchasableItem == null)
                return;

            if (Unibiller.GetPurchaseCount(purchasableItem.Id) > 0 && purchasableItem.PurchaseType == PurchaseType.NonConsumable)
            {
                 GetButtonByID(purchasableItem.Id).gameObject.SetActive(false);
            }
        }
    }
}
