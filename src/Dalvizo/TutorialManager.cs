/*
 * Shows one-off tutorial and reward popups in response to game events and records in PlayerPrefs
 * which ones have already been shown. The static TriggerEvent entry point picks a branch by event
 * kind and checks its single argument, a level id or an item name. For one-time events it reads a
 * per-event key first and writes it once popups have been queued. Reward popups give the item to
 * the caller through a postAction callback that receives an ObjectizedStringInt. A lazily found
 * MainMenuNavigationController is used to highlight HUD items and the coin view once a popup's
 * button is pressed.
 */
using UnityEngine;
using System;
using System.Linq;
using Minotia;
using Minotia.View;

namespace Dalvizo
{
	/// <summary>
	/// Wraps a single string in a reference-type object. The parameterless constructor starts with
	/// an empty string rather than null.
	/// </summary>
	public class ObjectizedString
	{
		public string stringData;

		public ObjectizedString()
		{
			stringData = string.Empty;
		}

		public ObjectizedString(string dataS)
		{
			stringData = dataS;
		}
	}

	/// <summary>
	/// Pairs a name with a count. Every reward callback in TutorialManager passes one of these as
	/// postAction's object argument, for example ("Hermes' Elixir", 3) after level 11's info popup.
	/// </summary>
	public class ObjectizedStringInt
	{
		public string stringData;
		public int intData;

		public ObjectizedStringInt()
		{
			stringData = string.Empty;
			intData = 0;
		}

		public ObjectizedStringInt(string dataS, int dataI)
		{
			stringData = dataS;
			intData = dataI;
		}
	}

	public class TutorialManager : MonoBehaviour
	{
		/// <summary>
		/// Cached singleton reference. Checks on it use Unity's overloaded bool conversion, so a
		/// destroyed component counts as missing and is resolved again.
		/// </summary>
		private static TutorialManager instance;
		/// <summary>
		/// Per-instance cache for the static mainNavController property, filled on first use.
		/// </summary>
		private MainMenuNavigationController _mainNavController;

		/// <summary>
		/// Resolves in order: the cached field, then GameState's tutorialManager field, then a new
		/// component added to GameState's game object. AddComponent runs Awake at once while
		/// instance is still null, so that Awake sets instance and calls Init before the getter
		/// stores the same reference again.
		/// </summary>
		public static TutorialManager Instance
		{
			get
			{
				if (!instance)
				{
					instance = GameState.Instance.tutorialManager;
					if (!instance)
					{
                        instance = GameState.Instance.gameObject.AddComponent<TutorialManager>();
                    }
				}
				return instance;
			}
			// Replaces the cached reference without destroying the previous component.
			set
			{
				instance = value;
			}
		}
		/// <summary>
		/// Searches the scene once with FindObjectOfType and caches the result on the singleton. It
		/// returns null when no controller exists, so every caller here tests it before use, and a
		/// missed lookup is retried on the next access.
		/// </summary>
		private static MainMenuNavigationController mainNavController
		{
			get
			{
				if (!Instance._mainNavController)
				{
					Instance._mainNavController = GameObject.FindObjectOfType<MainMenuNavigationController> ();
				}
				return Instance._mainNavController;
			}
		}

		/// <summary>
		/// The first TutorialManager to wake claims the singleton and runs Init. Any later copy
		/// removes itself, so the event handling runs on one instance only.
		/// </summary>
		public void Awake()
		{
			if (!instance)
			{
				instance = this;
				Init();
			}
			else if (instance && instance != this)
			{
				// DestroyImmediate is given the component, so only this TutorialManager is removed
				// and its game object stays.
				DestroyImmediate(this);
			}
		}

		private void Init()
		{
		}

		/// <summary>
		/// Forwards with a null postAction, so the reward branches that invoke postAction need the
		/// other overload.
		/// </summary>
		public static void TriggerEvent(GameEvent evt, bool oneTimeEvent, params object[] obj)
		{
			TriggerEvent(evt, oneTimeEvent, null, obj);
		}

		/// <summary>
		/// Each event expects exactly one argument: an int level id for LEVEL_START, LEVEL_INFO and
		/// LEVEL_COMPLETE, or a string item name for ITEM_PICKUP and ITEM_AVAILABLE. With a wrong
		/// count or type the method does nothing and writes no flag. When oneTimeEvent is false,
		/// nothing is read or written in PlayerPrefs, so the popups appear on every call.
		/// </summary>
		public static void TriggerEvent(GameEvent evt, bool oneTimeEvent, Action<object> postAction, params object[] obj)
		{
			// Logged on every call, before the arguments are checked, so calls that end up doing
			// nothing still appear in the log.
			Debug.Log("TriggerEvent: " + evt + " oneTimeEvent? " + oneTimeEvent + " postAction? " + (postAction != null));
			switch (evt)
			{
			case GameEvent.LEVEL_START:
				{
					// The is-int test comes before Convert.ToInt32, so the conversion cannot fail
					// here. A boxed long or a numeric string is rejected rather than converted.
					if (obj.Length == 1 && obj[0] is int)
					{
						int levelId = Convert.ToInt32(obj[0]);

						// Check for one time event after interpreting parameters
						if (oneTimeEvent)
						{
							// The key is the prefix plus the level id, for example
							// "TUTORIAL_LEVEL_START_3" for level 3. It is checked before any popup
							// is shown, so a seen level returns before the switch.
							if (PlayerPrefsX.GetBool("TUTORIAL_LEVEL_START_" + levelId.ToString(), false))
							{
								return;
							}
						}

						// Only the listed level ids have a start tutorial. Case 8 is absent, so
						// level 8 falls to the default.
						switch (levelId)
						{
						case 0:
							// The first popup is shown at once, and the second is handed to
							// AddQueuedPopup as a delegate, so its timing is left to the alert
							// view's queue.
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]Tap[-] and [EE9739]hold[-] to spawn a [EE9739]joystick[-] to [EE9739]move[-] through the maze.", null, "NEXT", "JoystickUse");
							DalvizoAlertView.Instance.AddQueuedPopup(()=>{
								DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("To win, [EE9739]find and enter[-] the blue [EE9739]portal[-].", null, "OK", "FindPortal");
							});
							break;
						case 1:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("The [EE9739]ground[-] will only [EE9739]appear[-] immediately [EE9739]around you[-].", null, "NEXT", "FloorAppear");
							DalvizoAlertView.Instance.AddQueuedPopup(()=>{
								DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("So,\nit's important to [EE9739]remember where you've been[-]. It's easy to get lost.", null, "OK", "FloorAppear");
							});
							break;
						case 2:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("There are [EE9739]multiple ways[-] to reach the end of a level.\nThere's more than one way [EE9739]to win[-].", null, "OK", "MultiplePaths");
							break;
						case 3:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]Be careful of loops![-]\nThey'll return you back to where you started!", null, "OK", "Loops");
							break;
						case 4:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]Run[-] over coins|\nto [EE9739]pick them up[-]!", null, "OK", "Coins");
							break;
						case 5:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("Use your coins to [EE9739]buy[-] the [EE9739]Kronos' Blessing[-] powerup from the [EE9739]top right corner[-].", null, "NEXT", "KronosIntro");
							DalvizoAlertView.Instance.AddQueuedPopup(()=>{
								DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]Kronos' Blessing[-] will give you plenty of [EE9739]extra time[-] to win!", () => {
									// This runs from the second popup's button callback, so the
									// HUD item alert fires only after that popup is answered, and
									// only if a controller was found.
									if (mainNavController)
									{
										mainNavController.headsUpDisplayView.ActivateItemAlert(5);
									}
								}, "OK", "KronosIntro");
							});
							break;
						case 6:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]Buy[-] the [EE9739]Athena's Way[-] powerup from the [EE9739]top right corner[-] and I'll [EE9739]show you the way[-] to the portal!",
								() => {
									if (mainNavController)
									{
										mainNavController.headsUpDisplayView.ActivateItemAlert(4);
									}
								}, "OK", "AthenaIntro");
							break;
						case 7:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]WHAT'S THIS![-]\nA new type of level!", null, "NEXT", "FindKey");
							DalvizoAlertView.Instance.AddQueuedPopup(()=>{
								DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("To win, [EE9739]find all the keys[-] before entering the [EE9739]portal[-]. You can't leave without them!", null, "OK", "FindKey");
							});
							break;
						case 9:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]OH NO![-]\nHades has sent one of his [EE9739]minotaur[-] minions to get us! You have to [EE9739]survive him[-] and [EE9739]cross the river[-]! Hades undoubtedly has many at his disposal.", null, "NEXT", "DefeatBoss");
							DalvizoAlertView.Instance.AddQueuedPopup(()=>{
								DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]To cross the river[-] and [EE9739]reach the portal[-], we have to [EE9739]collect all the tokens[-]! You can't leave without them!", null, "OK", "CollectTokens");
							});
							break;
						// Returning here skips the flag write below, so ids without a tutorial
						// never get a PlayerPrefs key.
						default:
							return;
						}

						// The flag is written as soon as the popups are shown or queued, not when
						// the player presses OK. A session that ends before the popup is dismissed
						// still marks it as seen.
						if (oneTimeEvent)
						{
							PlayerPrefsX.SetBool("TUTORIAL_LEVEL_START_" + levelId.ToString(), true);

							Debug.Log("TriggerEvent: " + evt + " locked.");
						}
					}
				}
				break;
			case GameEvent.ITEM_PICKUP:
				{
					if (obj.Length == 1 && obj[0] is string)
					{
						// obj[0] is already known to be a string, so this conversion only retypes
						// it. The item name becomes both the key suffix and the switch value.
						string itemName = Convert.ToString(obj[0]);
						
						// Check for one time event after interpreting parameters
						if (oneTimeEvent)
						{
							// Item names are matched exactly, including case and apostrophes. The
							// "Dalvizo.*" entries expect a type-style name rather than a display
							// name.
							if (PlayerPrefsX.GetBool("TUTORIAL_ITEM_PICKUP_" + itemName.ToString(), false))
							{
								return;
							}
						}

						// Unknown names return through the default below and leave no flag. A
						// later pickup of a listed item can therefore still show its popup the
						// first time.
						switch (itemName)
						{
						case "Coin":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]YOUR FIRST COIN![-]\nYou can use coins to [EE9739]buy items[-] to help you [EE9739]win[-].", null, "OK", "BuyWCoins");
							break;
						case "Hermes' Elixir":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("This is [EE9739]Hermes' Exilir[-], a gift from Hermes the herald of the gods! It'll lend you his super speed and make you [EE9739]run[-] really really [EE9739]fast[-]!", null, "OK", "HermesPickup");
							break;
						case "Midas Touch":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("This grants you the [EE9739]Midas Touch[-], a gift from Dionysus the god of wine who once granted this power to King Midas himself! It'll [EE9739]increase[-] your chance of [EE9739]finding coins[-] and will [EE9739]double any coins[-] you pick up!", null, "OK", "MidasPickup");
							break;
						case "Aphrodite's Desire":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("This is [EE9739]Aphrodite's Desire[-], a gift from Aphrodite the goddess of love! It'll [EE9739]send beacons[-] to all [EE9739]keys[-] and [EE9739]exits[-]! TWICE!", null, "OK", "AphroditePickup");
							break;
						case "Eye Of Plutus":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("This is the [EE9739]Eye Of Plutus[-], a gift from Plutus the god of wealth! It'll [EE9739]send beacons[-] to all [EE9739]treasure pickups[-] and [EE9739]exits[-]! TWICE!", null, "OK", "PlutusPickup");
							break;
						case "Heightened Senses":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("This grants you [EE9739]Heightened Senses[-], a gift from Artemis the goddess of the hunt! It'll [EE9739]double your sight[-]!", null, "OK", "ArtemisPickup");
							break;
						case "Dalvizo.Artefact":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]YOU FOUND ALL THE KEYS![-]\nThe portal is now open! Go find it!", null, "OK", "FoundKey");
							break;
						case "Dalvizo.Thunderbolt":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("This looks like one of [EE9739]Zeus' Thunderbolts[-], a weapon of the king of the gods! This will [EE9739]weaken all bosses[-] and make them [EE9739]vulnerable for a short period[-]!", null, "OK", "ZeusPickup");
							break;
						case "Dalvizo.ItemChest":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("You got your first [EE9739]Treasure Chest[-]! This will grant you a [EE9739]random powerup[-] from the gods!", null, "OK", "TreasureChestPickup");
							break;
						default:
							return;
						}

						if (oneTimeEvent)
						{
							// Same suffix scheme as the check above: "Coin" gives the key
							// "TUTORIAL_ITEM_PICKUP_Coin".
							PlayerPrefsX.SetBool("TUTORIAL_ITEM_PICKUP_" + itemName.ToString(), true);

							Debug.Log("TriggerEvent: " + evt + " locked.");
						}
					}
				}
				break;
			// LEVEL_INFO uses its own key prefix, so the same level id can separately have a start
			// popup, an info popup and a completion popup.
			case GameEvent.LEVEL_INFO:
				{
					if (obj.Length == 1 && obj[0] is int)
					{
						int levelId = Convert.ToInt32(obj[0]);

						// Check for one time event after interpreting parameters
						if (oneTimeEvent)
						{
							if (PlayerPrefsX.GetBool("TUTORIAL_LEVEL_INFO_" + levelId.ToString(), false))
							{
								return;
							}
						}
						
						switch (levelId)
						{
						case 3:
							// No popup here, yet the one-time flag below is still written, so
							// ActivateFirstDay runs at most once when oneTimeEvent is true.
							NotificationManager.ActivateFirstDay();
							break;
						case 11:
							// The reward sound and the reward popup live inside the queued
							// delegate, so the sound plays when that popup is about to show, not
							// along with the first one.
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("You can now [EE9739]select Hermes' Elixir[-] and bring one into a new level with you [[EE9739]to use when you need[-]!", null, "NEXT", "HermesSelect");
							DalvizoAlertView.Instance.AddQueuedPopup(()=>{
								MusicDispenser.PlayRewardSound();
								DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]REWARD TIME![-]\nHere's [EE9739]3 Hermes' Elixirs[-]. Hades doesn't know what's coming!", () => {
									// postAction is called only after the reward popup's OK is
									// pressed. For level 11 the rate-me dialog is requested
									// straight after the item is handed over.
									postAction(new ObjectizedStringInt("Hermes' Elixir", 3));
									NotificationManager.ShowRateMeDialog();
								}, "OK", "HermesReward");
							});
							break;
						case 13:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("You can now [EE9739]select Midas Touch[-] and bring one into a new level with you [[EE9739]to use when you need[-]!", null, "NEXT", "MidasSelect");
							DalvizoAlertView.Instance.AddQueuedPopup(()=>{
								MusicDispenser.PlayRewardSound();
								DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]REWARD TIME![-]\nHere's a [EE9739]Midas Touch[-]. Hades doesn't know what's coming!", () => {
									postAction(new ObjectizedStringInt("Midas Touch", 1));
								}, "OK", "MidasReward");
							});
							break;
						case 16:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("You can now [EE9739]select Aphrodite's Desire[-] and bring one into a new level with you [[EE9739]to use when you need[-]!", null, "NEXT", "AphroditeSelect");
							DalvizoAlertView.Instance.AddQueuedPopup(()=>{
								MusicDispenser.PlayRewardSound();
								DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]REWARD TIME![-]\nHere's a [EE9739]Aphrodite's Desire[-]. Hades doesn't know what's coming!", () => {
									postAction(new ObjectizedStringInt("Aphrodite's Desire", 1));
								}, "OK", "AphroditeReward");
							});
							break;
						case 37:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("You can now [EE9739]select Heightened Senses[-] and bring one into a new level with you [[EE9739]to use when you need[-]!", null, "NEXT", "ArtemisSelect");
							DalvizoAlertView.Instance.AddQueuedPopup(()=>{
								MusicDispenser.PlayRewardSound();
								DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]REWARD TIME![-]\nHere's a [EE9739]Heightened Senses[-]. Hades doesn't know what's coming!", () => {
									postAction(new ObjectizedStringInt("Heightened Senses", 1));
								}, "OK", "ArtemisReward");
							});
							break;
						case 46:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("You can now [EE9739]select Ariadne's String[-] and bring one into a new level with you [[EE9739]to use when you need[-]!", null, "NEXT", "AriadneSelect");
							DalvizoAlertView.Instance.AddQueuedPopup(()=>{
								MusicDispenser.PlayRewardSound();
								DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]REWARD TIME![-]\nHere's a [EE9739]Ariadne's String[-]. Hades doesn't know what's coming!", () => {
									postAction(new ObjectizedStringInt("Ariadne's String", 1));
								}, "OK", "AriadneReward");
							});
							break;
						case 75:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("You can now [EE9739]select Eye Of Plutus[-] and bring one into a new level with you [[EE9739]to use when you need[-]!", null, "NEXT", "PlutusSelect");
							DalvizoAlertView.Instance.AddQueuedPopup(()=>{
								MusicDispenser.PlayRewardSound();
								DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]REWARD TIME![-]\nHere's an [EE9739]Eye Of Plutus[-]. Hades doesn't know what's coming!", () => {
									postAction(new ObjectizedStringInt("Eye Of Plutus", 1));
								}, "OK", "PlutusReward");
							});
							break;
						default:
							return;
						}

						if (oneTimeEvent)
						{
							PlayerPrefsX.SetBool("TUTORIAL_LEVEL_INFO_" + levelId.ToString(), true);

							Debug.Log("TriggerEvent: " + evt + " locked.");
						}
					}
				}
				break;
			// Completion rewards show a single popup. Each plays the reward sound first and gives
			// the item from the button callback.
			case GameEvent.LEVEL_COMPLETE:
				{
					if (obj.Length == 1 && obj[0] is int)
					{
						int levelId = Convert.ToInt32(obj[0]);

						// Check for one time event after interpreting parameters
						if (oneTimeEvent)
						{
							if (PlayerPrefsX.GetBool("TUTORIAL_LEVEL_COMPLETE_" + levelId.ToString(), false))
							{
								return;
							}
						}
						
						switch (levelId)
						{
						case 0:
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]CONGRATULATIONS![-]\nYou beat your first level!\nKeep it up!", null, "OK", "Congrats");
							break;
						case 6:
							MusicDispenser.PlayRewardSound();
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]REWARD TIME![-]\nHere's [EE9739]3 Athena's Way powerups[-] to use. Don't tell Hades!", () => {
								postAction(new ObjectizedStringInt("Athena's Way", 3));
							}, "OK", "AthenaReward");
							break;
						case 9:
							// The coin button is hidden right away, before the popup appears. The
							// coin view highlight and the 1500-coin grant happen only once OK is
							// pressed, and each controller call is guarded separately.
							if (mainNavController)
							{
								mainNavController.coinsViewController.DisplayCoinButton(false);
							}
							MusicDispenser.PlayRewardSound();
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]CONGRATULATIONS![-]\nYou beat the tutorial levels!\nHere's |[EE9739]1500 coins[-]!\nOn to the hard part!", () => {
								if (mainNavController)
								{
									mainNavController.coinsView.ActivateHighlight();
								}
								postAction(new ObjectizedStringInt("Coin", 1500));
							}, "OK", "TutorialReward");
							break;
						case 34:
							MusicDispenser.PlayRewardSound();
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("[EE9739]REWARD TIME![-]\nYou finished the first area! Here's [EE9739]3 Aphrodite's Desire powerups[-] to use. Don't tell Hades!", () => {
								postAction(new ObjectizedStringInt("Aphrodite's Desire", 3));
							}, "OK", "Area1Reward");
							break;
						default:
							return;
						}

						if (oneTimeEvent)
						{
							// Written before the player answers the reward popup. If the callback
							// never runs, the reward is not offered again while oneTimeEvent is
							// true.
							PlayerPrefsX.SetBool("TUTORIAL_LEVEL_COMPLETE_" + levelId.ToString(), true);

							Debug.Log("TriggerEvent: " + evt + " locked.");
						}
					}
				}
				break;
			// Each ITEM_AVAILABLE popup's callback passes the item name itself to
			// ActivateItemAlert. The LEVEL_START branches pass a number instead.
			case GameEvent.ITEM_AVAILABLE:
				{
					if (obj.Length == 1 && obj[0] is string)
					{
						string itemName = Convert.ToString(obj[0]);

						// Check for one time event after interpreting parameters
						if (oneTimeEvent)
						{
							if (PlayerPrefsX.GetBool("TUTORIAL_ITEM_AVAILABLE_" + itemName.ToString(), false))
							{
								return;
							}
						}
						
						switch (itemName)
						{
						case "Hermes' Elixir":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("Your [EE9739]Hermes' Elixir[-] is now [EE9739]available[-] for use during this run! Click on it in the [EE9739]top right corner[-] when you're ready!",
								() => {
									if (mainNavController)
									{
										// The lambda captures itemName, which is never reassigned,
										// so the alert targets the same name that chose this case.
										mainNavController.headsUpDisplayView.ActivateItemAlert(itemName);
									}
								}, "OK", "HermesIntro");
							break;
						case "Midas Touch":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("Your [EE9739]Midas Touch[-] is now [EE9739]available[-] for use during this run! Click on it in the [EE9739]top right corner[-] when you're ready!",
								() => {
									if (mainNavController)
									{
										mainNavController.headsUpDisplayView.ActivateItemAlert(itemName);
									}
								}, "OK", "MidasIntro");
							break;
						case "Aphrodite's Desire":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("Your [EE9739]Aphrodite's Desire[-] is now [EE9739]available[-] for use during this run! Click on it in the [EE9739]top right corner[-] when you're ready!",
								() => {
									if (mainNavController)
									{
										mainNavController.headsUpDisplayView.ActivateItemAlert(itemName);
									}
								}, "OK", "AphroditeIntro");
							break;
						case "Heightened Senses":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("Your [EE9739]Heightened Senses[-] is now [EE9739]available[-] for use during this run! Click on it in the [EE9739]top right corner[-] when you're ready!",
								() => {
									if (mainNavController)
									{
										mainNavController.headsUpDisplayView.ActivateItemAlert(itemName);
									}
								}, "OK", "ArtemisIntro");
							break;
						case "Ariadne's String":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("Your [EE9739]Ariadne's String[-] is now [EE9739]available[-] for use during this run! Click on it in the [EE9739]top right corner[-] when you're ready!",
								() => {
									if (mainNavController)
									{
										mainNavController.headsUpDisplayView.ActivateItemAlert(itemName);
									}
								}, "OK", "AriadneIntro");
							break;
						case "Eye Of Plutus":
							DalvizoAlertView.Instance.ShowSingleButtonWindowAlert("Your [EE9739]Eye Of Plutus[-] is now [EE9739]available[-] for use during this run! Click on it in the [EE9739]top right corner[-] when you're ready!",
								() => {
									if (mainNavController)
									{
										mainNavController.headsUpDisplayView.ActivateItemAlert(itemName);
									}
								}, "OK", "PlutusIntro");
							break;
						default:
							return;
						}

						if (oneTimeEvent)
						{
							PlayerPrefsX.SetBool("TUTORIAL_ITEM_AVAILABLE_" + itemName.ToString(), true);
							
							Debug.Log("TriggerEvent: " + evt + " locked.");
						}
					}
				}
				break;
			// Any other GameEvent value is ignored after the opening log line.
			default:
				return;
			}
		}
	}
}
