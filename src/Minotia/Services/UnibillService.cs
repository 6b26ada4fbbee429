/*
 * Starts Unibill in-app purchasing when an inventory resource is present, and passes the biller's
 * ready state on to OnUnibillerServiceReady subscribers. Initialize attaches handlers to the
 * Unibiller static events and then calls Unibiller.Initialise. The ready handler forwards the
 * state and, unless it is CRITICAL_ERROR, logs each purchasable item that can be bought.
 */
using System;
using UnityEngine;

namespace Minotia.Services {
	/// <summary>
	/// Unibill service.
	/// Wrapper for Unibill, make your own version of this.
	/// Ask Game lead for latest Unibill version and intrgrate in source control.
	/// </summary>
	public class UnibillService : MinotiaClass {

		public event Action<UnibillState> OnUnibillerServiceReady;

		public UnibillService() {
		}

		/// <summary>
		/// Initialize Unibill.
		/// Make sure and define your unibillInventory.json file first using Unibill Inventory Builder Window.
		/// </summary>
		public void Initialize() {
			// With no unibillInventory.json resource, no handlers are attached and Unibiller is
			// not initialised, so OnUnibillerServiceReady never fires.
			if (Resources.Load ("unibillInventory.json") == null) {
				Debug.LogWarning("No purchasable inventory defined for Unibill.");
				return;
            }

            // Handlers are attached before Initialise so the ready event is caught when it
            // arrives.
            Unibiller.onBillerReady += HandleonBillerReady;
            Unibiller.onTransactionsRestored += HandleonTransactionsRestored;
            Unibiller.onPurchaseFailed += HandleonPurchaseFailed;
            Unibiller.onPurchaseCompleteEvent += HandleonPurchaseCompleteEvent;
            Unibiller.onPurchaseDeferred += HandleonPurchaseDeferred;


            Debug.LogWarning("Initialising Unibill.");

			Unibiller.Initialise ();
		}

        private void HandleonPurchaseDeferred(PurchasableItem obj)
        {
            
        }

        private void HandleonPurchaseCompleteEvent(Unibill.PurchaseEvent obj)
        {
            
        }

        private void HandleonPurchaseFailed(Unibill.PurchaseFailedEvent obj)
        {
            
        }

        private void HandleonTransactionsRestored(bool obj)
        {
            
        }

        private void HandleonBillerReady (UnibillState obj)
        {
            // Subscribers must be attached before initialisation completes; otherwise the state is
            // only logged with a warning.
            if (OnUnibillerServiceReady != null) {
                OnUnibillerServiceReady(obj);
            }

            else {
                Debug.LogWarning("Warning: No callback for Unibill init set.");
            }

            Debug.Log("HandleonBillerReady:" + obj);

            if (obj != UnibillState.CRITICAL_ERROR) {

                Debug.Log("Available items:");

                foreach (var item in Unibiller.AllPurchasableItems)
                {
                    // Items not available to purchase are left out of the log.
                    if(item.AvailableToPurchase)
                    {
                        Debug.Log (string.Join(" - ", new string[]
                            {
                                item.localizedTitle, 
                                item.localizedDescription,
                                item.isoCurrencySymbol,
                                item.priceInLocalCurrency.ToString(),
                                item.localizedPriceString
                            }));
                    }
                }
            }
        }
	}
}
