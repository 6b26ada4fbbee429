using Dalvizo;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System;

namespace Minotia.View
{
	/// <summary>
	/// Lists a player's incoming life requests as grid buttons and runs the accept, send or delete
	/// step for the one that is picked.
	/// </summary>
	public class MessagesView : MinotiaView
	{
		//The facebook service used to fetch, send and delete requests.
		public DalvizoFacebookService dalvizoFacebookService;

		//References the dynamic inventoryController
		public IInventoryController inventoryController;

		//References the appDataModel.
		[Inject]
		ApplicationModel appDataModel;

		//The prefab used by the facebookMessageGrid to make buttons, configured within the editor.
		[SerializeField]
		UIFacebookMessageButton facebookMessagePrefab;

		//The grid that displays the click areas for each message.
		[SerializeField]
		UIGrid facebookMessageGrid;

		//A label that displays when no requests exist.
		[SerializeField]
		UILabel NoMsgs;

		//We need to remember the last request so that we can send life back to someone, or accept a life they have sent for us.
		ItemRequestData activeRequest;

		//The button game object that we'll remove from the Grid when the request has been handled.
		GameObject activeButtonObject;

		//The list of UIFacebookMessageButtons currently stored in the grid.
		List<UIFacebookMessageButton> buttonsList = new List<UIFacebookMessageButton>();

		public event ActionSingleChoiceRequestDelegate ActionSingleChoiceRequestEvent;
		public event ActionDoubleChoiceRequestDelegate ActionDoubleChoiceRequestEvent;
	
		/// <summary>
		/// The location is set before base.didAppear so anything reacting to the appearance already
		/// sees MESSAGES.
		/// </summary>
		public override void didAppear ()
		{
			GameState.CurrentGameLocation = GameState.GameLocation.MESSAGES;
			base.didAppear ();
			this.uiController.allowBackButton = true;
		}

		public override void willDisappear ()
		{
			base.willDisappear ();
			this.uiController.allowBackButton = false;
		}	

		public void OnEnable()
		{
			//When this screen is enabled, post that we are connecting, and then download the message requests from the requestManager.
			NoMsgs.text = "CONNECTING";
			NoMsgs.gameObject.SetActive(true);
			// The grid is not cleared here, so requests already listed from an earlier visit stay
			// and duplicates are filtered when the reply arrives.
			dalvizoFacebookService.GetItemRequests(HandleItemRequestComplete);
		}

		public void HandleMessageButtonPressed(UIFacebookMessageButton button)
		{
			//Our button was pressed and we can process it.
			activeButtonObject = button.gameObject;
			// The button object is remembered so HandleDelete can take exactly this entry out of
			// the grid once the request is handled.
			ProcessItemRequest(button.GetItemRequest());
		}

		/// <summary>
		/// Stores the request in activeRequest because the popup callbacks take no arguments and
		/// read it from there.
		/// </summary>
		void ProcessItemRequest(ItemRequestData itemRequest)
		{
			//If this is a send life request...
			activeRequest = itemRequest;
			if(activeRequest.requestType == ItemRequestType.AskFor){
				if (ActionDoubleChoiceRequestEvent != null)
				{
					// Choosing NO still deletes the request, so a declined ask for a life does not
					// come back.
					ActionDoubleChoiceRequestEvent("Spare a Life?", string.Format("{0} wants a life, send {0} a life?", appDataModel.GetNameByFBID(activeRequest.fromId)), HandleSendLife, HandleDelete, "YES", "NO");
				}
				Debug.Log("spit out name? "+activeRequest.id);
			}else{
				if(ActionSingleChoiceRequestEvent != null)
				{
					ActionSingleChoiceRequestEvent("Have a Life!", string.Format("{0} has sent you a life.", appDataModel.GetNameByFBID(activeRequest.fromId)), HandleReceivedLife, "ACCEPT");
				}
				Debug.Log("spit out name? "+activeRequest.id);
			}
		}

		/// <summary>
		/// On an error the screen closes; otherwise buttons are added only for ids not already in
		/// buttonsList.
		/// </summary>
		void HandleItemRequestComplete(string error, List<ItemRequestData> itemRequests)
		{
			if (!string.IsNullOrEmpty(error))
			{
				Debug.LogError("get requests failed: "+error);
				PopView();
			} else {
				if(itemRequests == null || itemRequests.Count == 0){
					NoMsgs.text = "NO NEW\nMESSAGES";
					NoMsgs.gameObject.SetActive (true);
				}else{
					NoMsgs.gameObject.SetActive (false);
				}

				// A null list with no error reaches this loop after showing the empty label.
				foreach (ItemRequestData item in itemRequests)
				{
					// Skips ids already shown, so calling this again for the same requests adds no
					// second button.
					if(!HasRequestItemWithId(item.id)){
						if(item.requestType == ItemRequestType.AskFor){
							UIFacebookMessageButton button = NGUITools.AddChild(facebookMessageGrid.gameObject, facebookMessagePrefab.gameObject).GetComponent<UIFacebookMessageButton>();
							button.SetRequest(item, string.Format ("{0} needs extra lives! [EE9739]SEND ONE![-]", appDataModel.GetNameByFBID(item.fromId)));
							button.gameObject.SetActive (true);
							buttonsList.Add(button);
						}else{
							UIFacebookMessageButton button = NGUITools.AddChild(facebookMessageGrid.gameObject, facebookMessagePrefab.gameObject).GetComponent<UIFacebookMessageButton>();
							button.SetRequest(item, string.Format ("{0} has sent you a life! [EE9739]CLAIM IT![-]", appDataModel.GetNameByFBID(item.fromId)));
							button.gameObject.SetActive (true);
							buttonsList.Add(button);
						}
					}
				}

			}

			// Runs on the error path too, after PopView has been asked to close the screen.
			facebookMessageGrid.Reposition();
		}

		/// <summary>
		/// The request and its button are removed at once, without waiting for the send to return,
		/// so a failed send still drops the request.
		/// </summary>
		void HandleSendLife()
		{
			dalvizoFacebookService.SendLife(activeRequest.fromId, HandleSendLifeReturned);
			HandleDelete();
		}

		void HandleSendLifeReturned(FBResult result)
		{
			Debug.Log("result: "+result.Text);
			// A life is taken from the player only when the response text contains "success"; any
			// other reply leaves the inventory as it was.
			if(result.Text.Contains("success")){
				inventoryController.RemoveItem(inventoryController.GetLivesData(), 1);
				DalvizoAlertView.Instance.ShowSingleButtonAlert("Life Sent!", "You successfully sent your friend one of your lives, how nice!", null, "THANKS!");
			}
		}

		/// <summary>
		/// Relies on activeRequest and activeButtonObject set by the last button press; the button
		/// is destroyed without waiting for the delete result.
		/// </summary>
		void HandleDelete()
		{
			dalvizoFacebookService.DeleteAppRequest(activeRequest.id, HandleDeleteReturned);
			this.buttonsList.Remove(activeButtonObject.GetComponent<UIFacebookMessageButton> ());
			NGUITools.Destroy(activeButtonObject);
			facebookMessageGrid.Reposition();
			facebookMessageGrid.Reposition();
		}

		void HandleDeleteReturned(FBResult result)
		{
			Debug.Log("result: "+result.Text);
		}

		void HandleReceivedLife()
		{
			// The life is added locally before the request is deleted, so the grant does not
			// depend on the delete call succeeding.
			inventoryController.AddItem(inventoryController.GetLivesData(), 1);
			HandleDelete();
			DalvizoAlertView.Instance.ShowSingleButtonAlert("Life Received!", "You can use this life now!", null, "THANKS!");
		}

		public void HandleQuitButtonClicked()
		{
			AnalyticsManager.OnQuitClicked(GameState.CurrentGameLocation);
			this.PopView();
		}

		/// <summary>
		/// Linear scan over the shown buttons, comparing request ids exactly.
		/// </summary>
		bool HasRequestItemWithId(string id)
		{
			foreach(UIFacebookMessageButton button in buttonsList){
				if(button.GetItemRequest().id == id){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Editor context-menu entries that raise the popups with a fixed name and a no-op
		/// listener, without any request data.
		/// </summary>
		[ContextMenu("Fake Life Received")]
		public void ActionFakeSingleRequest()
		{
			if (ActionSingleChoiceRequestEvent != null)
			{
				ActionSingleChoiceRequestEvent("Have a Life!", string.Format("{0} has sent you a life.", "Little Jimmy"), FakeListener, "Close");
			}
		}

		[ContextMenu("Fake Life Requested")]
		public void ActionDoubleChoiceRequest()
		{
			if (ActionDoubleChoiceRequestEvent != null)
			{
				ActionDoubleChoiceRequestEvent("Spare a Life?", string.Format("{0} wants a life, send {0} a life?", "Little Jimmy"), FakeListener, FakeListener, "Yes", "No");
			}
		}

		public void FakeListener(){}
	}
}
