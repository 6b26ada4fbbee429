/*
 * Drives a Unity popup that offers one item for purchase with coins, real money through Unibill,
 * or a rewarded ad, and then offers to use it. A caller first passes the item to SetItemData,
 * which fills the labels and chooses which buttons are visible; Show then plays the transition,
 * and willAppear syncs the money button with Unibill. Buy, ad and quit clicks update the
 * inventory, log analytics and raise public events so that outside code can react. In-app
 * purchases subscribe to Unibill callbacks just before the purchase starts, and whichever callback
 * fires removes both, so each attempt gets one result handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Minotia;
using Dalvizo;
using Minotia.View;
using Zenject;
using Minotia.Services;
using MiniJSON;
using Unibill;

namespace Minotia.View
{

    /// <summary>
    /// Popup view for a single item. Each outside reaction, such as closing, using, opening the
    /// coin store or playing an ad, is raised as an event rather than handled here.
    /// </summary>
    public class ItemPurchasePopupView : MinotiaView
    {
        /// <summary>
        /// Controllers are public fields rather than injected ones, so whoever creates the view
        /// must assign them before SetItemData or any click handler runs.
        /// </summary>
        public IInventoryController inventoryController;
        public IMazeController mazeController;
        public IGameManager gameManager;

        [SerializeField]
        UIButton QuitButton;
        [SerializeField]
        UILabel CoinValueLabel;
        [SerializeField]
        UILabel MoneyValueLabel;
        [SerializeField]
        UILabel Frame_Texture_TitleLabel;
        [SerializeField]
        UILabel Frame_Texture_DescriptionLabel;
        [SerializeField]
        UILabel AmountLabel;

        [SerializeField]
        UIWidget purchaseWithCoinsButton;
        [SerializeField]
        UIWidget purchaseWithMoneyButton;
        [SerializeField]
        UIWidget purchaseWithAdButton;
        [SerializeField]
        UIButton okayButton;
        [SerializeField]
        UIButton waitButton;

        /// <summary>
        /// Item currently on display. Almost every method reads it, so SetItemData must run before
        /// Show.
        /// </summary>
        ItemData itemData;
        [SerializeField]
        UISprite iconTexture;

        /// <summary>
        /// Found in the scene in willAppear and used for the Unibill success and failure alerts, so
        /// those callbacks depend on willAppear having run first.
        /// </summary>
        DalvizoAlertView dalvizoAlertView;

        [Inject]
        AdsService adsService;

        /// <summary>
        /// Set by Show; it is one of the three conditions ResetAdButton checks before showing the
        /// ad button.
        /// </summary>
        public bool itemCanShow;

        public event BasicDelegate QuitButtonClickedEvent;
        public event BasicDelegate UseButtonClickedEvent;
        public event BasicDelegate BuyButtonClickedEvent;
        public event BasicDelegate CoinButtonClickedEvent;
        public event BasicDelegate AdButtonClickedEvent;
        /// <summary>
        /// The complete and failed events carry the Unibill item id that was reported back.
        /// </summary>
        public event StringDelegate OnPurchaseCompleteEvent;
        public event StringDelegate OnPurchaseFailedEvent;
        /// <summary>
        /// ClickedTimeNoAds and ClickedTimeShowAd are raised by HandleAdButtonClicked depending on
        /// whether an ad is available at the time of the click.
        /// </summary>
        public event BasicDelegate ClickedTimeNoAds;
        public event BasicDelegate ClickedTimeShowAd;

        /// <summary>
        /// True unless an ad purchase has already been recorded today. ItemBoughtByAd stores the
        /// day of the year, so a purchase on day 45 makes this false for the rest of day 45 and
        /// true again on day 46. The default of 0 never matches, because DayOfYear runs from 1 to
        /// 366.
        /// </summary>
        public bool itemAdEnabled
        {
            get { return PlayerPrefs.GetInt("LAST_AD_ITEM", 0) != DateTime.Now.DayOfYear; }
        }

        /// <summary>
        /// allowAd is stored before ResetAdButton runs, so the ad button reflects the caller's
        /// choice for this showing.
        /// </summary>
        public void Show(bool allowAd = false)
        {
            TransitionController.transitionIn(this);
            itemCanShow = allowAd;
            ResetAdButton();
        }

        public void Hide()
        {
            TransitionController.transitionOut(this);
        }

        /// <summary>
        /// Leaves the ad button active only when ads are allowed for this showing, today's ad
        /// purchase has not been used and the ads service reports an ad ready. Otherwise it is
        /// hidden. SetActive is only called when the state actually changes.
        /// </summary>
        public void ResetAdButton()
        {
            if(!purchaseWithAdButton.gameObject.activeSelf)
            {
                if(itemCanShow && itemAdEnabled && adsService.IsAdAvailable())
                {
                    purchaseWithAdButton.gameObject.SetActive(true);
                }
            }
            else
            {
                if(!itemCanShow || !itemAdEnabled || !adsService.IsAdAvailable())
                {
                    purchaseWithAdButton.gameObject.SetActive(false);
                }
            }
        }
		public ItemData GetItemData()
		{
			return this.itemData;
		}
		/// <summary>
		/// Lays the popup out for an item priced in coins, or for an in-app item without a store
		/// price string. If the player already owns at least one of a non-IAP item, the popup
		/// switches to the purchased state; otherwise it shows the matching purchase button.
		/// </summary>
		public void SetItemData(ItemData item)
		{
            this.itemData = item;
            iconTexture.spriteName = itemData.icon;
            SetFrameTextureTitleLabel(itemData.descriptiveName);
            SetFrameTextureDescriptionLabel(itemData.description);

            SetCoinValueLabel(itemData.price.ToString());
            // In-app items show no amount, because their quantity is granted by the store callback
            // rather than shown up front.
            if (itemData.isInAppPurchase)
            {
                SetAmountLabel(string.Empty);
            }
            else
            {
                SetAmountLabel(itemData.purchasedAmount.ToString());
            }

            QuitButton.gameObject.SetActive(true);

            // Owned state: quit and every purchase button are hidden, and the okay button becomes
            // the only way forward.
            if (inventoryController.GetCount(itemData) > 0 && !itemData.isInAppPurchase)
            {
                QuitButton.gameObject.SetActive(false);
                SetFrameTextureTitleLabel("Powerup PURCHASED!");
                purchaseWithCoinsButton.gameObject.SetActive(false);
                purchaseWithAdButton.gameObject.SetActive(false);
                purchaseWithMoneyButton.gameObject.SetActive(false);
                okayButton.gameObject.SetActive(true);

                // Show use button only if its in a maze
                if (
                    Application.loadedLevelName == "02 - Maze"
                    &&
                    (
                    GameState.CurrentGameLocation == GameState.GameLocation.GAME
                        || GameState.CurrentGameLocation == GameState.GameLocation.STORE
                    )
                   )
                {
                    // KronosBlessing gives no wait option and hides quit as well, so USE is the
                    // only choice left.
                    if (this.itemData.effect != ItemEffectType.KronosBlessing)
                    {
                        this.waitButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.waitButton.gameObject.SetActive(false);
                        this.QuitButton.gameObject.SetActive(false);
                    }
                    okayButton.GetComponentInChildren<UILabel>().text = "USE";
                }
                else
                {
                    this.waitButton.gameObject.SetActive(false);
                    okayButton.GetComponentInChildren<UILabel>().text = "OK";
                }

            }
            else
            {
                SetFrameTextureTitleLabel(itemData.descriptiveName);
                if (itemData.isInAppPurchase)
                {
                    purchaseWithCoinsButton.gameObject.SetActive(false);
                    purchaseWithMoneyButton.gameObject.SetActive(true);
                }
                else
                {
                    purchaseWithMoneyButton.gameObject.SetActive(false);
                    purchaseWithCoinsButton.gameObject.SetActive(true);
                }
                purchaseWithAdButton.gameObject.SetActive(false);
                this.okayButton.gameObject.SetActive(false);
                this.waitButton.gameObject.SetActive(false);
            }

            // Runs last, so the ad button's final visibility depends only on ResetAdButton's
            // conditions, whatever either branch set just before.
            ResetAdButton();
        }

        /// <summary>
        /// Overload for money purchases. purchasableData is written into the money label as given,
        /// and the popup always shows the money button with quit.
        /// </summary>
        public void SetItemData(ItemData item, string purchasableData)
        {
            this.itemData = item;
            iconTexture.spriteName = itemData.icon;
            SetFrameTextureTitleLabel(itemData.descriptiveName);
            SetFrameTextureDescriptionLabel(itemData.description);

            SetMoneyValueLabel(purchasableData);
            SetAmountLabel(string.Empty);
            SetFrameTextureTitleLabel(itemData.descriptiveName);

            purchaseWithCoinsButton.gameObject.SetActive(false);
            purchaseWithAdButton.gameObject.SetActive(false);
            purchaseWithMoneyButton.gameObject.SetActive(true);
            QuitButton.gameObject.SetActive(true);
            this.okayButton.gameObject.SetActive(false);
            this.waitButton.gameObject.SetActive(false);

            ResetAdButton();
		}

		/// <summary>
		/// Refreshes the money button from itemData.uniBillId, so the item must already be set. The
		/// alert view lookup here is what the Unibill handlers later rely on.
		/// </summary>
		public override void willAppear()
		{
			base.willAppear();

            dalvizoAlertView = GameObject.FindObjectOfType<DalvizoAlertView>();
            RefreshBuyButtonStatus(itemData.uniBillId);
		}

		/// <summary>
		/// The back button is allowed from didAppear until willDisappear, that is, only while this
		/// popup is fully shown.
		/// </summary>
		public override void didAppear()
		{
			base.didAppear();
            uiController.allowBackButton = true;
		}

		public override void willDisappear()
		{
			base.willDisappear();
            uiController.allowBackButton = false;
		}

		/// <summary>
		/// Quit analytics are sent only while the coin button is visible, meaning the coin offer
		/// was still open. The level id comes from the current maze when one exists, and otherwise
		/// from the last completed level.
		/// </summary>
		public void HandleQuitButtonClicked()
		{
            AnalyticsManager.OnQuitClicked(GameState.CurrentGameLocation);
            if (purchaseWithCoinsButton.gameObject.activeSelf)
            {
                if (mazeController != null && mazeController.GetMazeInfo() != null)
                {

                    AnalyticsManager.OnPowerupPurchaseQuit(mazeController.GetMazeInfo().levelId, itemData.descriptiveName, itemData.purchasedAmount, GameState.CurrentGameLocation);
                }
                else
                {
                    AnalyticsManager.OnPowerupPurchaseQuit(GameState.Instance.lastCompletedLevel.levelId, itemData.descriptiveName, itemData.purchasedAmount, GameState.CurrentGameLocation);
                }
            }

            // The quit event is raised only when the quit button is active, so a call made while
            // quit is hidden (owned state, KronosBlessing) sends analytics but does not close
            // anything.
            if(QuitButton.gameObject.activeSelf)
                QuitButtonClickedEvent();
		}

		public void HandleUseButtonClicked()
		{
            UseButtonClickedEvent();
		}

		/// <summary>
		/// AdButtonClickedEvent is raised on every click. One of the two follow-up events is then
		/// raised based on ad availability, each only if it has subscribers.
		/// </summary>
		public void HandleAdButtonClicked()
		{
			AdButtonClickedEvent();

            if(adsService.IsAdAvailable())
            {
                if (ClickedTimeShowAd != null)
                    ClickedTimeShowAd();
            }
            else
            {
                if (ClickedTimeNoAds != null)
                    ClickedTimeNoAds();
            }
		}

        /// <summary>
        /// Only touches the money button, through its UIButton component. If there is no such
        /// component, nothing changes.
        /// </summary>
        void SetPurchaseButtonEnabled(bool enabled)
        {
            UIButton button = purchaseWithMoneyButton.GetComponent<UIButton>();
            if(button != null)
            {
                button.isEnabled = enabled;
                Debug.Log("Setting enabled: " + enabled);
            }
        }

		/// <summary>
		/// The money button is disabled before either path runs. For in-app items it stays disabled
		/// until a Unibill callback calls RefreshBuyButtonStatus.
		/// </summary>
		public void HandleBuyButtonClicked()
		{
            BuyButtonClickedEvent();
            SetPurchaseButtonEnabled(false);

            if(!itemData.isInAppPurchase)
            {
                // Coin path: with enough coins, the price is taken from the coin item and
                // purchasedAmount units are added. For example, 120 coins and a price of 50 leave
                // 70 coins. With too few coins, the coin-store event is raised and nothing is
                // bought.
                if (inventoryController.GetCoins() >= itemData.price)
                {
                    inventoryController.RemoveItem(inventoryController.GetCoinData(), itemData.price);
                    inventoryController.AddItem(itemData, itemData.purchasedAmount);
                    if (mazeController != null && mazeController.GetMazeInfo() != null)
                    {

                        AnalyticsManager.OnPowerupPurchaseCompleted(mazeController.GetMazeInfo().levelId, itemData.descriptiveName, itemData.purchasedAmount, GameState.CurrentGameLocation, PowerupPaymentMethod.COIN);
                    }
                    else
                    {
                        AnalyticsManager.OnPowerupPurchaseCompleted(GameState.Instance.lastCompletedLevel.levelId, itemData.descriptiveName, itemData.purchasedAmount, GameState.CurrentGameLocation, PowerupPaymentMethod.COIN);
                    }
                    if (itemData.isInAppPurchase)
                    {
                        SetAmountLabel(string.Empty);
                    }
                    else
                    {
                        SetAmountLabel(itemData.purchasedAmount.ToString());
                    }
                }
                else
                {
                    HandleCoinButtonClicked();
                }
                // Recomputes the owned state after the attempt, repeating the layout rules from
                // SetItemData, so a successful coin purchase switches straight to the purchased
                // screen.
                QuitButton.gameObject.SetActive(true);

                if (inventoryController.GetCount(itemData) > 0 && !itemData.isInAppPurchase)
                {
                    QuitButton.gameObject.SetActive(false);
                    SetFrameTextureTitleLabel("Powerup PURCHASED!");
                    purchaseWithCoinsButton.gameObject.SetActive(false);
                    purchaseWithAdButton.gameObject.SetActive(false);
                    okayButton.gameObject.SetActive(true);

                    // Show use button only if its in a maze
                    if (
                        Application.loadedLevelName == "02 - Maze"
                        &&
                        (
                        GameState.CurrentGameLocation == GameState.GameLocation.GAME
                            || GameState.CurrentGameLocation == GameState.GameLocation.STORE
                        )
                    )
                    {
                        if (itemData.effect != ItemEffectType.KronosBlessing)
                        {
                            this.waitButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            this.waitButton.gameObject.SetActive(false);
                            this.QuitButton.gameObject.SetActive(false);
                        }
                        okayButton.GetComponentInChildren<UILabel>().text = "USE";
                    }
                    else
                    {
                        this.waitButton.gameObject.SetActive(false);
                        okayButton.GetComponentInChildren<UILabel>().text = "OK";
                    }
                }
            }
            else
            {

                // Both handlers are subscribed before the purchase starts, and each one removes
                // both when it fires. Without that removal, repeated attempts would stack handlers
                // and grant an item several times.
                Unibiller.onPurchaseCompleteEvent += HandleonPurchaseCompleteEvent;
                Unibiller.onPurchaseFailed += HandleonPurchaseFailed;

                // Begin Unibill Coin purchase.
                Unibiller.initiatePurchase(itemData.uniBillId);
            }
		}

        #region Ad handling



		/// <summary>
		/// Records today's day of the year, which turns itemAdEnabled off until tomorrow. It then
		/// adds a single unit of the item, whatever purchasedAmount says.
		/// </summary>
		public void ItemBoughtByAd()
		{
            PlayerPrefsX.SetBool("LOCK_AD_ITEM", true);
            PlayerPrefs.SetInt("LAST_AD_ITEM", DateTime.Now.DayOfYear);
            PlayerPrefs.Save();            

            inventoryController.AddItem(itemData, 1);
			// Switches to the purchased state and clears the amount label. Unlike the coin path,
			// this does not change the okay button's text or the wait button.
			if (inventoryController.GetCount(itemData) > 0 && !itemData.isInAppPurchase)
			{
				QuitButton.gameObject.SetActive(false);
				SetFrameTextureTitleLabel("Powerup PURCHASED!");
				SetAmountLabel(string.Empty);
				purchaseWithCoinsButton.gameObject.SetActive(false);
				purchaseWithAdButton.gameObject.SetActive(false);
				okayButton.gameObject.SetActive(true);

                if (mazeController != null && mazeController.GetMazeInfo() != null)
                {

                    AnalyticsManager.OnPowerupPurchaseCompleted(mazeController.GetMazeInfo().levelId, itemData.descriptiveName, itemData.purchasedAmount, GameState.CurrentGameLocation, PowerupPaymentMethod.AD);
                }
                else
                {
                    AnalyticsManager.OnPowerupPurchaseCompleted(GameState.Instance.lastCompletedLevel.levelId, itemData.descriptiveName, itemData.purchasedAmount, GameState.CurrentGameLocation, PowerupPaymentMethod.AD);
                }
			}
        }

		/// <summary>
		/// Shows the not-purchased message with an amount of 0 and logs the failure as an ad
		/// payment. It runs only for items that are not in-app purchases and whose count is zero or
		/// more.
		/// </summary>
		public void ItemFailedToBuyFromAd()
		{
            if (inventoryController.GetCount(itemData) >= 0 && !itemData.isInAppPurchase)
            {
                QuitButton.gameObject.SetActive(false);
                SetFrameTextureTitleLabel("Powerup [EE9739]NOT[-] PURCHASED!");
                SetFrameTextureDescriptionLabel("You failed to [EE9739]watch the full ad[-]!");
                SetAmountLabel("0");
                purchaseWithCoinsButton.gameObject.SetActive(false);
                purchaseWithAdButton.gameObject.SetActive(false);
                okayButton.gameObject.SetActive(true);
                if (mazeController != null && mazeController.GetMazeInfo() != null)
                {
                    
                    AnalyticsManager.OnPowerupPurchaseFailed(mazeController.GetMazeInfo().levelId, itemData.descriptiveName, itemData.purchasedAmount, GameState.CurrentGameLocation, PowerupPaymentMethod.AD);
                }
                else
                {
                    AnalyticsManager.OnPowerupPurchaseFailed(GameState.Instance.lastCompletedLevel.levelId, itemData.descriptiveName, itemData.purchasedAmount, GameState.CurrentGameLocation, PowerupPaymentMethod.AD);
                }
            }

		}

		/// <summary>
		/// Triggers the item's pickup effect on the maze player, then removes one unit from the
		/// inventory. It needs mazeController to be set and itemData to have a pickupPrefab.
		/// </summary>
		public void UseItem()
		{
            itemData.pickupPrefab.Trigger(mazeController.GetPlayer(), inventoryController, mazeController, false, true);
            inventoryController.RemoveItem(itemData, 1);
		}

        #endregion

        #region Unibiller integration

        /// <summary>
        /// Unibill failure: both handlers are removed, the failure alert is shown, the money button
        /// is re-evaluated and the failed id is passed to subscribers.
        /// </summary>
        private void HandleonPurchaseFailed(PurchaseFailedEvent obj)
        {
            Unibiller.onPurchaseFailed -= HandleonPurchaseFailed;
            Unibiller.onPurchaseCompleteEvent -= HandleonPurchaseCompleteEvent;

            Debug.Log("Purchase failure.");

            dalvizoAlertView.ShowSingleButtonAlert("PURCHASE FAILED!", "0...", OnHandleResponseComplete, "CONTINUE");
            dalvizoAlertView.ShowCoin();
            dalvizoAlertView.EnableQuitButtonActive(dalvizoAlertView.HandleClose_TextureClicked);

            RefreshBuyButtonStatus(obj.PurchasedItem.Id);

            if (OnPurchaseFailedEvent != null)
                this.OnPurchaseFailedEvent(obj.PurchasedItem.Id);
        }

        /// <summary>
        /// Disables the money button only for a non-consumable that Unibill has already counted as
        /// bought at least once; consumables are re-enabled every time. If Unibill knows no item
        /// for the id, the button keeps whatever state it had, for example disabled after a click.
        /// </summary>
        private void RefreshBuyButtonStatus(string unibillId)
        {
            PurchasableItem purchasableItem = Unibiller.GetPurchasableItemById(unibillId);
            if (purchasableItem != null)
            {
                if (Unibiller.GetPurchaseCount(purchasableItem.Id) > 0 && purchasableItem.PurchaseType == PurchaseType.NonConsumable)
                {
                    SetPurchaseButtonEnabled(false);
                }
                else
                {
                    SetPurchaseButtonEnabled(true);
                }
            }
        }

        /// <summary>
        /// Unibill success: the units are granted first, then the receipt is parsed for analytics,
        /// then the alert is shown and the button refreshed.
        /// </summary>
        private void HandleonPurchaseCompleteEvent(PurchaseEvent obj)
        {
            Unibiller.onPurchaseCompleteEvent -= HandleonPurchaseCompleteEvent;
            Unibiller.onPurchaseFailed -= HandleonPurchaseFailed;

            Debug.LogError(itemData.name + " " + inventoryController.GetCount(itemData));
            // Units go to the item's template when one is set, and to the displayed item itself
            // otherwise.
            inventoryController.AddItem(itemData.template ? itemData.template: itemData, itemData.purchasedAmount);

            // The receipt is read as a MiniJSON object. Its json and signature entries are passed
            // to analytics as strings, and each defaults to empty when it is absent.
            var dataDict = MiniJSON.Json.Deserialize(obj.PurchasedItem.receipt) as Dictionary<string, object>;

            string purchaseData = string.Empty;
            string signature = string.Empty;
            if(dataDict.ContainsKey("json"))
            {
                purchaseData = (string) dataDict["json"];
            }
            if(dataDict.ContainsKey("signature"))
            {
                signature = (string) dataDict["signature"];
            }

            AnalyticsManager.OnCoinPurchaseCompleted(obj.PurchasedItem.Id, obj.PurchasedItem.priceInLocalCurrency,
                obj.PurchasedItem.isoCurrencySymbol, purchaseData, signature, GameState.CurrentGameLocation, itemData.purchasedAmount);

            Debug.Log("Purchase success.");

            // The success alert shows the granted amount, for example "5!" when purchasedAmount is
            // 5.
            dalvizoAlertView.ShowSingleButtonAlert("PURCHASE SUCCESSFUL!", itemData.purchasedAmount.ToString() + "!", OnHandleResponseComplete, "CONTINUE");
            dalvizoAlertView.ShowCoin();
            dalvizoAlertView.EnableQuitButtonActive(dalvizoAlertView.HandleClose_TextureClicked);

            RefreshBuyButtonStatus(obj.PurchasedItem.Id);

            if (OnPurchaseCompleteEvent != null)
                this.OnPurchaseCompleteEvent(obj.PurchasedItem.Id);
        }

        /// <summary>
        /// Callback for the alert's single button. Closing the alert triggers nothing further here.
        /// </summary>
        void OnHandleResponseComplete()
        {
            
        }

        #endregion

        /// <summary>
        /// Raised when a coin purchase lacks funds, and also available for binding directly to a
        /// button.
        /// </summary>
        public void HandleCoinButtonClicked()
		{
			CoinButtonClickedEvent();
		}

		/// <summary>
		/// These setters write text straight to their labels. SetItemData and the purchase handlers
		/// use them to build each popup state.
		/// </summary>
		public void SetCoinValueLabel(string labelText)
		{
			this.CoinValueLabel.text = labelText;
		}
		public void SetMoneyValueLabel(string labelText)
		{
			this.MoneyValueLabel.text = labelText;
		}

		public void SetFrameTextureTitleLabel(string labelText)
		{
			this.Frame_Texture_TitleLabel.text = labelText;
		}
		public void SetFrameTextureDescriptionLabel(string labelText)
		{
			this.Frame_Texture_DescriptionLabel.text = labelText;
		}

		public void SetAmountLabel(string labelText)
		{
			this.AmountLabel.text = labelText;
		}
	}
}
