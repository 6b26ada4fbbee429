/*
 * Sends the game's analytics events to Unity Analytics through static methods that game code calls
 * at moments of play, purchases, ads and menu use. Each method reaches the single component
 * through Instance, writes its values into one of the component's reusable dictionaries, and
 * passes that dictionary with an event-name constant to Analytics.CustomEvent. A completed coin
 * purchase also records Analytics.Transaction before its custom event. Several events share one
 * dictionary, and every caller of a shared dictionary writes the same keys, so each event fully
 * overwrites the previous values. Level numbers are sent one higher than the levelID passed in,
 * and item names pass through RemoveSpecialCharacters before they are sent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using System.Text;

namespace Dalvizo
{
/// <summary>
/// The class is a MonoBehaviour so it can exist as a component on the GameState object. Every event
/// method is static and uses the instance only for its payload dictionaries and the string helper.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
	/// <summary>
	/// Each payload dictionary is created once per component and reused for every event of its
	/// kind, so a call overwrites keys instead of building a new dictionary. A key that a method
	/// stops writing keeps its last value and is sent again with later events that use the same
	/// dictionary.
	/// </summary>
	private Dictionary<string, object> levelstart = new Dictionary<string, object> ();
	private Dictionary<string, object> levelcomplete = new Dictionary<string, object> ();
	/// <summary>
	/// OnLevelFailed and OnLevelQuit share this dictionary and both write the same six keys, so the
	/// two events carry identical layouts.
	/// </summary>
	private Dictionary<string, object> levelfailquit = new Dictionary<string, object> ();
	/// <summary>
	/// The key, thunderbolt, time capsule and token pickups use this dictionary, as do boss kill,
	/// killed by boss and retry. Each of them writes only level_id and attempt.
	/// </summary>
	private Dictionary<string, object> idattempt = new Dictionary<string, object> ();
	private Dictionary<string, object> idamt = new Dictionary<string, object> ();
	private Dictionary<string, object> bonus = new Dictionary<string, object> ();
	private Dictionary<string, object> bonuspwr = new Dictionary<string, object> ();
	/// <summary>
	/// Resonance stone pickups and OnGateUnlock share this dictionary, and both write level_id,
	/// attempt and color.
	/// </summary>
	private Dictionary<string, object> idattemptcolor = new Dictionary<string, object> ();
	/// <summary>
	/// Powerup pickups, chest pickups, powerup use and extension powerup awards share this
	/// dictionary. Each writes level_id, attempt and powerup_name.
	/// </summary>
	private Dictionary<string, object> idattemptpowerup = new Dictionary<string, object> ();
	private Dictionary<string, object> timeext = new Dictionary<string, object> ();
	/// <summary>
	/// Holds only the location key. It is reused by the ad, coin popup, refill popup, menu,
	/// connect, play and quit events.
	/// </summary>
	private Dictionary<string, object> location = new Dictionary<string, object> ();
	/// <summary>
	/// The purchase popup and purchase quit events share this dictionary with four keys. The
	/// completed and failed events below share a separate one that adds payment_method.
	/// </summary>
	private Dictionary<string, object> powerupappear = new Dictionary<string, object> ();
	private Dictionary<string, object> powerupcompletefail = new Dictionary<string, object> ();
	private Dictionary<string, object> locationamt = new Dictionary<string, object> ();
	private Dictionary<string, object> idlocation = new Dictionary<string, object> ();
	private Dictionary<string, object> toggle = new Dictionary<string, object> ();
	private Dictionary<string, object> amount = new Dictionary<string, object> ();
	private Dictionary<string, object> id = new Dictionary<string, object> ();
	/// <summary>
	/// Nothing writes to this dictionary. Events that carry no values pass it so they send a
	/// payload with no entries.
	/// </summary>
	private Dictionary<string, object> empty = new Dictionary<string, object> ();

	/// <summary>
	/// Caches the component. The Instance getter fills it on first use, or other code assigns it
	/// through the setter.
	/// </summary>
	private static AnalyticsManager instance;
	private static Dictionary<string, int> adl;

	/// <summary>
	/// Every static event method goes through this property, so the first event sent finds or
	/// creates the component.
	/// </summary>
	public static AnalyticsManager Instance
	{
		get
		{
			// This check uses UnityEngine.Object's bool conversion. A destroyed component counts
			// as missing just like a null field, and the lookup runs again.
			if (!instance)
			{
				// The property first uses the component that GameState already references. This
				// requires GameState.Instance to be available when any event method is first
				// called.
				instance = GameState.Instance.analyticsManager;
				if (!instance)
				{
					// If none is found, it attaches a new component to GameState's object so event
					// methods never work on a null instance. Later calls reuse that component
					// through the cached field.
					instance = GameState.Instance.gameObject.AddComponent<AnalyticsManager>();
				}
			}
			return instance;
		}
		set
		{
			// Lets other code install a specific component. Assigning null makes the next get
			// repeat the lookup and may add a new component.
			instance = value;
		}
	}

	/// <summary>
	/// Event names and payload keys are constants, so every method sends the same spelling.
	/// Changing a value changes the name the analytics service receives for that event or key.
	/// </summary>
	private class UnityAnalyticsInfo 
	{
		internal class CustomEvents
		{
			//#Custom events with payloads
			internal const string ON_LEVEL_START = "OnLevelStart";
			internal const string ON_LEVEL_COMPLETED = "OnLevelCompleted";
			internal const string ON_LEVEL_FAILED = "OnLevelFailed";
			internal const string ON_LEVEL_QUIT = "OnLevelQuit";
			internal const string ON_LEVEL_UNLOCK = "OnLevelUnlock";
			internal const string ON_THUNDERBOLT_PICKUP = "OnThunderboltPickup";
			internal const string ON_TIME_CAPSULE_PICKUP = "OnTimeCapsulePickup";
			internal const string ON_KEY_PICKUP = "OnKeyPickup";
			internal const string ON_TOKEN_PICKUP = "OnHadesTokenPickup";
			internal const string ON_POWERUP_PICKUP = "OnPowerupPickup";
			internal const string ON_STONE_PICKUP = "OnResonanceStonePickup";
			internal const string ON_CHEST_PICKUP = "OnItemChestPickup";
			internal const string ON_COIN_PURCHASE_APPEAR = "OnCoinPurchasePopup";
			internal const string ON_COIN_PURCHASE_QUIT = "OnCoinPurchaseQuit";
			internal const string ON_COIN_PURCHASE_START = "OnCoinPurchaseStart";
			internal const string ON_COIN_PURCHASE_COMPLETED = "OnCoinPurchaseCompleted";
			internal const string ON_COIN_PURCHASE_FAILED = "OnCoinPurchaseFailed";
			internal const string ON_REFILL_APPEAR = "OnRefillLivesPopup";
			internal const string ON_REFILL_QUIT = "OnRefillLivesQuit";
			internal const string ON_REFILL_PURCHASED = "OnRefillLivesPurchased";
			internal const string ON_AD_START = "OnAdStart";
			internal const string ON_AD_COMPLETED = "OnAdCompleted";
			internal const string ON_AD_SKIPPED = "OnAdSkipped";
			internal const string ON_BOSS_KILL = "OnBossKill";
			internal const string ON_KILLED_BY_BOSS = "OnKilledByBoss";
			internal const string ON_GATE_UNLOCKED = "OnGateUnlocked";
			internal const string ON_POWERUP_USED = "OnPowerupUsed";
			internal const string ON_EXT_POWERUP_AWARDED = "OnExtensionPowerupAwarded";
			internal const string ON_EXT_TIME_AWARDED = "OnExtensionTimeAwarded";
			internal const string ON_BONUS_COINS_AWARDED = "OnBonusCoinsAwarded";
			internal const string ON_BONUS_POWERUPS_AWARDED = "OnBonusPowerupsAwarded";
			internal const string ON_POWERUP_PURCHASE_APPEAR = "OnPowerupPurchasePopup";
			internal const string ON_POWERUP_PURCHASE_COMPLETED = "OnPowerupPurchaseCompleted";
			internal const string ON_POWERUP_PURCHASE_FAILED = "OnPowerupPurchaseFailed";
			internal const string ON_POWERUP_PURCHASE_QUIT = "OnPowerupPurchaseQuit";
			internal const string ON_RESTORE_PURCHASES_START = "OnRestorePurchasesStart";
			internal const string ON_RESTORE_PURCHASES_COMPLETED = "OnRestorePurchasesCompleted";
			internal const string ON_RESTORE_PURCHASES_FAILED = "OnRestorePurchasesFailed";
			internal const string ON_SETTINGS = "OnSettings";
			internal const string ON_ABOUT = "OnAbout";
			internal const string ON_TOGGLE_NOTIFICATIONS = "OnToggleNotifications";
			internal const string ON_ASK_FRIENDS = "OnAskFriends";
			internal const string ON_SEND_LIVES = "OnSendLives";
			internal const string ON_SEND_LIFE = "OnSendLife";
			internal const string ON_CONNECTION_FAILURE = "OnConnectionFailure";
			internal const string ON_CONNECTION_SUCCESS = "OnConnectionSuccess";
			internal const string ON_OPEN_MENU = "OnOpenMenu";
			internal const string ON_CLOSE_MENU = "OnCloseMenu";
			internal const string ON_HOW_TO_PLAY = "OnHowToPlay";
			internal const string ON_TOGGLE_MUSIC = "OnToggleMusic";
			internal const string ON_TOGGLE_SFX = "OnToggleSFX";
			internal const string ON_TITLE_SCREEN_PLAY_CLICKED = "OnTitleScreenPlayClicked";
			internal const string ON_TITLE_SCREEN_FB_CLICKED = "OnTitleScreenFBClicked";
			internal const string ON_CONNECT_BUTTON_CLICKED = "OnConnectClicked";
			internal const string ON_PLAY_BUTTON_CLICKED = "OnPlayClicked";
			internal const string ON_QUIT_BUTTON_CLICKED = "OnQuitClicked";
			internal const string ON_RETRY_BUTTON_CLICKED = "OnRetryClicked";
		}
		/// <summary>
		/// Key names are shared across payloads, but a key can hold a string in one event and a
		/// number in another. For example, count is a string in the powerup purchase events and an
		/// int in bonus coins and level unlock.
		/// </summary>
		internal class Keys
		{
			internal const string LEVEL_ID = "level_id";
			internal const string ATTEMPT = "attempt";
			internal const string LEVEL_GOAL = "level_goal";
			internal const string POWERUPS_IN_1 = "powerups_brought_in_1";
			internal const string POWERUPS_IN_2 = "powerups_brought_in_2";
			internal const string POWERUPS_IN_3 = "powerups_brought_in_3";
			internal const string TIME_TAKEN = "time_taken";
			internal const string SCORE = "score";
			internal const string TOTAL_COINS_PICKUP = "total_coins_picked_up";
			internal const string NUMBER_EXTENSIONS = "num_extensions";
			internal const string LOCATION = "location";
			internal const string AMOUNT = "amount";
			internal const string TOGGLE = "toggle";
			internal const string COLOR = "color";
			internal const string POWERUP_NAME = "powerup_name";
			internal const string KRONOS_ATTEMPT = "kronos_attempt";
			internal const string AD_ATTEMPT = "ad_attempt";
			internal const string COUNT = "count";
			internal const string PAYMENT_METHOD = "payment_method";
			internal const string STARS = "stars";
			internal const string EXTRA_TIME = "extra_time";
			internal const string FIRST_COMPLETION = "first_completion";
		}
	}

	/// <summary>
	/// Keeps only ASCII digits, the character range 'A' to 'z', '.' and '_'. For example, "Hermes'
	/// Elixir" becomes "HermesElixir" and "Dalvizo.ItemChest" stays as it is. An empty input gives an
	/// empty string, and a null input throws a NullReferenceException.
	/// </summary>
	public string RemoveSpecialCharacters(string str) {
		// The method builds the result in one StringBuilder and visits each character once,
		// comparing by character code.
		StringBuilder sb = new StringBuilder ();
		for (int i = 0; i < str.Length; i++) {
			if ((str [i] >= '0' && str [i] <= '9')
			    || (str [i] >= 'A' && str [i] <= 'z')
			    || (str [i] == '.' || str [i] == '_')) {
				sb.Append (str [i]); //only keep if character is an alphabet or numeric or '.' or '_'
			}
		}

		return sb.ToString ();
	}

	//###Custom Events
	public static void OnLevelStart(
		int levelID, 
		int attempt, 
		MazeData.LevelGoal levelGoal, 
		string powerupsBroughtIn1="None",
		string powerupsBroughtIn2="None",
		string powerupsBroughtIn3="None")
	{
		// The zero-based levelID is sent one higher, so levelID 0 goes out as "1". Every event in
		// this class that carries level_id does the same. Attempt and goal are sent as strings,
		// and the goal uses its enum name.
		Instance.levelstart[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID+1).ToString ();
		Instance.levelstart[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		Instance.levelstart[UnityAnalyticsInfo.Keys.LEVEL_GOAL] = levelGoal.ToString ();
		// Each powerup slot is stripped before sending. The default "None" passes through
		// unchanged, so an empty slot is reported as "None". An explicit null throws inside
		// RemoveSpecialCharacters before any event is sent.
		Instance.levelstart[UnityAnalyticsInfo.Keys.POWERUPS_IN_1] = Instance.RemoveSpecialCharacters(powerupsBroughtIn1);
		Instance.levelstart[UnityAnalyticsInfo.Keys.POWERUPS_IN_2] = Instance.RemoveSpecialCharacters(powerupsBroughtIn2);
		Instance.levelstart[UnityAnalyticsInfo.Keys.POWERUPS_IN_3] = Instance.RemoveSpecialCharacters(powerupsBroughtIn3);
		Analytics.CustomEvent(UnityAnalyticsInfo.CustomEvents.ON_LEVEL_START, Instance.levelstart);
	}

	public static void OnLevelComplete(int levelID, int attempt, MazeData.LevelGoal levelGoal, float timeTaken, int score, int stars, int totalCoins, int numExtensions)
	{
		Instance.levelcomplete[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID+1).ToString ();
		Instance.levelcomplete[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		Instance.levelcomplete[UnityAnalyticsInfo.Keys.LEVEL_GOAL] = levelGoal.ToString ();
		// time_taken, score, total coins and extensions are stored as raw numbers, while level_id,
		// attempt, goal and stars are strings. As a result, one event carries mixed value types.
		Instance.levelcomplete[UnityAnalyticsInfo.Keys.TIME_TAKEN] = timeTaken;
		Instance.levelcomplete[UnityAnalyticsInfo.Keys.SCORE] = score;
		Instance.levelcomplete[UnityAnalyticsInfo.Keys.STARS] = stars.ToString ();
		Instance.levelcomplete[UnityAnalyticsInfo.Keys.TOTAL_COINS_PICKUP] = totalCoins;
		Instance.levelcomplete[UnityAnalyticsInfo.Keys.NUMBER_EXTENSIONS] = numExtensions;
		Analytics.CustomEvent(UnityAnalyticsInfo.CustomEvents.ON_LEVEL_COMPLETED, Instance.levelcomplete);
	}

	/// <summary>
	/// Writes six of the completion event's keys, leaving out score and stars, into the dictionary
	/// it shares with OnLevelQuit.
	/// </summary>
	public static void OnLevelFailed(int levelID, int attempt, MazeData.LevelGoal levelGoal, float timeTaken, int totalCoins, int numExtensions)
	{
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID+1).ToString ();
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.LEVEL_GOAL] = levelGoal.ToString ();
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.TIME_TAKEN] = timeTaken;
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.TOTAL_COINS_PICKUP] = totalCoins;
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.NUMBER_EXTENSIONS] = numExtensions;
		Analytics.CustomEvent(UnityAnalyticsInfo.CustomEvents.ON_LEVEL_FAILED, Instance.levelfailquit);
	}

	/// <summary>
	/// This matches OnLevelFailed except for the event name. It writes the same dictionary and
	/// keys, so the two must change together to keep their payloads alike.
	/// </summary>
	public static void OnLevelQuit(int levelID, int attempt, MazeData.LevelGoal levelGoal, float timeTaken, int totalCoins, int numExtensions)
	{
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID+1).ToString ();
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.LEVEL_GOAL] = levelGoal.ToString ();
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.TIME_TAKEN] = timeTaken;
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.TOTAL_COINS_PICKUP] = totalCoins;
		Instance.levelfailquit[UnityAnalyticsInfo.Keys.NUMBER_EXTENSIONS] = numExtensions;
		Analytics.CustomEvent(UnityAnalyticsInfo.CustomEvents.ON_LEVEL_QUIT, Instance.levelfailquit);
	}

	/// <summary>
	/// The branch is chosen by the item name before stripping. Only the six powerup names and the
	/// listed "Dalvizo." type names send an event, and any other name sends nothing.
	/// </summary>
	public static void OnPickUp(int levelID, int attempt, string itemName, Color color=default(Color))
	{
		// The switch compares the raw, unstripped name exactly. A name that differs in any
		// character, including apostrophes or capitalisation, matches no case and sends nothing.
		switch (itemName) {
		case "Hermes' Elixir":
		case "Midas Touch":
		case "Aphrodite's Desire":
		case "Eye Of Plutus":
		case "Heightened Senses":
		case "Athena's Way":
			// Powerup names are stripped only for sending. For example, "Athena's Way" is matched
			// here and then reported as "AthenasWay".
			Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
			Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
			Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.POWERUP_NAME] = Instance.RemoveSpecialCharacters (itemName);
			Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_POWERUP_PICKUP, Instance.idattemptpowerup);
			break;
		case "Dalvizo.Artefact": //Key
			Instance.idattempt[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
			Instance.idattempt[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
			Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_KEY_PICKUP, Instance.idattempt);
			break;
		case "Dalvizo.Thunderbolt":
			Instance.idattempt[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
			Instance.idattempt[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
			Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_THUNDERBOLT_PICKUP, Instance.idattempt);
			break;
		case "Dalvizo.ItemChest":
			Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
			Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
			// Stripping keeps '.', so the chest is reported as "Dalvizo.ItemChest".
			Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.POWERUP_NAME] = Instance.RemoveSpecialCharacters (itemName);
			Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_CHEST_PICKUP, Instance.idattemptpowerup);
			break;
		case "Dalvizo.TimeCapsule":
			Instance.idattempt[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
			Instance.idattempt[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
			Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_TIME_CAPSULE_PICKUP, Instance.idattempt);
			break;
		case "Dalvizo.ResonanceStone":
			Instance.idattemptcolor[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
			Instance.idattemptcolor[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
			// The color is sent as its ToString text. Only this case reads the parameter, and
			// callers that leave it out pass a color whose four components are all zero.
			Instance.idattemptcolor[UnityAnalyticsInfo.Keys.COLOR] = color.ToString ();
			Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_STONE_PICKUP, Instance.idattemptcolor);
			break;
		case "Dalvizo.HadesCoin": //Token
			Instance.idattempt[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
			Instance.idattempt[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
			Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_TOKEN_PICKUP, Instance.idattempt);
			break;
		}
	}

	/// <summary>
	/// Uses the same dictionary and the same three keys as resonance stone pickups, so a gate and a
	/// stone of one color report the same color text.
	/// </summary>
	public static void OnGateUnlock(int levelID, int attempt, Color color)
	{
		Instance.idattemptcolor[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.idattemptcolor[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		Instance.idattemptcolor[UnityAnalyticsInfo.Keys.COLOR] = color.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_GATE_UNLOCKED, Instance.idattemptcolor);
	}

	/// <summary>
	/// Boss kill, killed by boss and retry all write level_id and attempt into the shared idattempt
	/// dictionary. Only the event name tells them apart.
	/// </summary>
	public static void OnBossKill(int levelID, int attempt)
	{
		Instance.idattempt[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.idattempt[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_BOSS_KILL, Instance.idattempt);
	}

	public static void OnKilledByBoss(int levelID, int attempt)
	{
		Instance.idattempt[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.idattempt[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_KILLED_BY_BOSS, Instance.idattempt);
	}
		
	public static void OnPowerupUsed(int levelID, int attempt, string itemName)
	{
		Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		// The powerup name is stripped the same way as in pickups, so use and pickup events report
		// matching names. A null name throws before the event is sent.
		Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.POWERUP_NAME] = Instance.RemoveSpecialCharacters (itemName);
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_POWERUP_USED, Instance.idattemptpowerup);
	}

	/// <summary>
	/// Writes the same three keys as OnPowerupUsed into the same dictionary, under the
	/// extension-award event name.
	/// </summary>
	public static void OnExtensionPowerupAwarded(int levelID, int attempt, string itemName)
	{
		Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		Instance.idattemptpowerup[UnityAnalyticsInfo.Keys.POWERUP_NAME] = Instance.RemoveSpecialCharacters (itemName);
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_EXT_POWERUP_AWARDED, Instance.idattemptpowerup);
	}

	public static void OnTimeExtensionActivated(int levelID, int attempt, int kronosAttempt, int adAttempt, float addedTime)
	{
		Instance.timeext[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.timeext[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		// The Kronos and ad attempt counters are sent as strings like attempt, while extra_time
		// below stays a float. For example, kronosAttempt 2 is sent as "2".
		Instance.timeext[UnityAnalyticsInfo.Keys.KRONOS_ATTEMPT] = kronosAttempt.ToString ();
		Instance.timeext[UnityAnalyticsInfo.Keys.AD_ATTEMPT] = adAttempt.ToString ();
		Instance.timeext[UnityAnalyticsInfo.Keys.EXTRA_TIME] = addedTime;
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_EXT_TIME_AWARDED, Instance.timeext);
	}

	/// <summary>
	/// Each ad event writes only location into the shared location dictionary, so its payload
	/// always holds that single key.
	/// </summary>
	public static void OnAdStarted(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_AD_START, Instance.location);
	}

	public static void OnAdSkipped(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_AD_SKIPPED, Instance.location);
	}

	public static void OnAdCompleted(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_AD_COMPLETED, Instance.location);
	}

	public static void OnPowerupPurchaseScreenAppeared(int levelID, string itemName, int count, GameState.GameLocation location)
	{
		// The popup and quit events send level_id, the stripped powerup name, count as a string
		// and location name, keeping both payloads the same shape.
		Instance.powerupappear[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.powerupappear[UnityAnalyticsInfo.Keys.POWERUP_NAME] = Instance.RemoveSpecialCharacters (itemName);
		Instance.powerupappear[UnityAnalyticsInfo.Keys.COUNT] = count.ToString ();
		Instance.powerupappear[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_POWERUP_PURCHASE_APPEAR, Instance.powerupappear);
	}

	public static void OnPowerupPurchaseCompleted(int levelID, string itemName, int count, GameState.GameLocation location, PowerupPaymentMethod paymentMethod)
	{
		Instance.powerupcompletefail[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.powerupcompletefail[UnityAnalyticsInfo.Keys.POWERUP_NAME] = Instance.RemoveSpecialCharacters (itemName);
		Instance.powerupcompletefail[UnityAnalyticsInfo.Keys.COUNT] = count.ToString ();
		Instance.powerupcompletefail[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		// The payment method is sent as its enum name. It is the only key that sets the completed
		// and failed events apart from the popup pair.
		Instance.powerupcompletefail[UnityAnalyticsInfo.Keys.PAYMENT_METHOD] = paymentMethod.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_POWERUP_PURCHASE_COMPLETED, Instance.powerupcompletefail);
	}

	public static void OnPowerupPurchaseFailed(int levelID, string itemName, int count, GameState.GameLocation location, PowerupPaymentMethod paymentMethod)
	{
		Instance.powerupcompletefail[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.powerupcompletefail[UnityAnalyticsInfo.Keys.POWERUP_NAME] = Instance.RemoveSpecialCharacters (itemName);
		Instance.powerupcompletefail[UnityAnalyticsInfo.Keys.COUNT] = count.ToString ();
		Instance.powerupcompletefail[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Instance.powerupcompletefail[UnityAnalyticsInfo.Keys.PAYMENT_METHOD] = paymentMethod.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_POWERUP_PURCHASE_FAILED, Instance.powerupcompletefail);
	}

	/// <summary>
	/// This writes the same four keys as OnPowerupPurchaseScreenAppeared into the same dictionary.
	/// Only the event name differs.
	/// </summary>
	public static void OnPowerupPurchaseQuit(int levelID, string itemName, int count, GameState.GameLocation location)
	{
		Instance.powerupappear[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.powerupappear[UnityAnalyticsInfo.Keys.POWERUP_NAME] = Instance.RemoveSpecialCharacters (itemName);
		Instance.powerupappear[UnityAnalyticsInfo.Keys.COUNT] = count.ToString ();
		Instance.powerupappear[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_POWERUP_PURCHASE_QUIT, Instance.powerupappear);
	}

	public static void OnCoinPurchaseAppear(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_COIN_PURCHASE_APPEAR, Instance.location);
	}

	public static void OnCoinPurchaseQuit(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_COIN_PURCHASE_QUIT, Instance.location);
	}

	public static void OnCoinPurchaseStarted(GameState.GameLocation location, int amount)
	{
		// The coin start, completed and failed events share locationamt and write both keys. The
		// amount goes out as a string, so an amount of 500 is sent as "500".
		Instance.locationamt [UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Instance.locationamt [UnityAnalyticsInfo.Keys.AMOUNT] = amount.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_COIN_PURCHASE_START, Instance.locationamt);
	}

	public static void OnCoinPurchaseCompleted(string productID, decimal price, string currency, string receipt, string signature, GameState.GameLocation location, int amount)
	{
		// The store purchase is recorded with Analytics.Transaction first, passing productID,
		// price, currency, receipt and signature unchanged. The custom event with location and
		// coin amount is sent afterwards as a separate event.
		Analytics.Transaction (productID, price, currency, receipt, signature);
		Instance.locationamt[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Instance.locationamt[UnityAnalyticsInfo.Keys.AMOUNT] = amount.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_COIN_PURCHASE_COMPLETED, Instance.locationamt);
	}

	public static void OnCoinPurchaseFailed(GameState.GameLocation location, int amount)
	{
		Instance.locationamt[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Instance.locationamt[UnityAnalyticsInfo.Keys.AMOUNT] = amount.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_COIN_PURCHASE_FAILED, Instance.locationamt);
	}

	/// <summary>
	/// The refill purchase, refill quit, settings, about, restore-purchase and title screen events
	/// all pass the shared empty dictionary. They are told apart only by event name.
	/// </summary>
	public static void OnRefillLivesByCoins()
	{
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_REFILL_PURCHASED, Instance.empty);
	}

	/// <summary>
	/// Unlike refill quit, the refill popup event records where it appeared, using the shared
	/// location dictionary.
	/// </summary>
	public static void OnRefillLivesScreenAppear(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_REFILL_APPEAR, Instance.location);
	}

	public static void OnRefillLivesScreenQuit()
	{
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_REFILL_QUIT, Instance.empty);
	}

	public static void OnAskFriends(int levelID)
	{
		// This dictionary is used only here and holds just level_id, one higher than levelID.
		Instance.id[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID+1).ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_ASK_FRIENDS, Instance.id);
	}

	public static void OnSendLives(int levelID, GameState.GameLocation location)
	{
		// Send lives, send life and how to play share idlocation and write both of its keys.
		Instance.idlocation[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID+1).ToString ();
		Instance.idlocation[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_SEND_LIVES, Instance.idlocation);
	}

	public static void OnSendLife(int levelID, GameState.GameLocation location)
	{
		Instance.idlocation[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID+1).ToString ();
		Instance.idlocation[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_SEND_LIFE, Instance.idlocation);
	}

	public static void OnSettings()
	{
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_SETTINGS, Instance.empty);
	}

	public static void OnAbout()
	{
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_ABOUT, Instance.empty);
	}

	public static void OnToggleNotifications(bool toggle)
	{
		// The toggle is stored as a bool rather than a string. Notifications, music and sound
		// effects share this dictionary and differ only by event name.
		Instance.toggle[UnityAnalyticsInfo.Keys.TOGGLE] = toggle;
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_TOGGLE_NOTIFICATIONS, Instance.toggle);
	}

	/// <summary>
	/// Menu open and close events write only the location, so their payload is the same single-key
	/// dictionary used by the ad events.
	/// </summary>
	public static void OnOpenMenu(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_OPEN_MENU, Instance.location);
	}

	public static void OnCloseMenu(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_CLOSE_MENU, Instance.location);
	}

	public static void OnHowToPlay(int levelID, GameState.GameLocation location)
	{
		Instance.idlocation[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID+1).ToString ();
		Instance.idlocation[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_HOW_TO_PLAY, Instance.idlocation);
	}

	public static void OnToggleMusic(bool toggle)
	{
		Instance.toggle[UnityAnalyticsInfo.Keys.TOGGLE] = toggle;
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_TOGGLE_MUSIC, Instance.toggle);
	}

	public static void OnToggleSFX(bool toggle)
	{
		Instance.toggle[UnityAnalyticsInfo.Keys.TOGGLE] = toggle;
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_TOGGLE_SFX, Instance.toggle);
	}

	public static void OnRestorePurchasesStarted()
	{
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_RESTORE_PURCHASES_START, Instance.empty);
	}

	public static void OnRestorePurchasesCompleted()
	{
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_RESTORE_PURCHASES_COMPLETED, Instance.empty);
	}

	public static void OnRestorePurchasesFailed()
	{
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_RESTORE_PURCHASES_FAILED, Instance.empty);
	}

	public static void OnTitleScreenPlay()
	{
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_TITLE_SCREEN_PLAY_CLICKED, Instance.empty);
	}

	public static void OnTitleScreenFB()
	{
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_TITLE_SCREEN_FB_CLICKED, Instance.empty);
	}

	/// <summary>
	/// The connect, play, connection result and quit events all write only location. Their payloads
	/// match, and the event name carries the difference.
	/// </summary>
	public static void OnConnectClicked(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_CONNECT_BUTTON_CLICKED, Instance.location);
	}

	public static void OnPlayClicked(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_PLAY_BUTTON_CLICKED, Instance.location);
	}

	public static void OnConnectFailure(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_CONNECTION_FAILURE, Instance.location);
	}

	public static void OnConnectSuccessful(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_CONNECTION_SUCCESS, Instance.location);
	}

	public static void OnQuitClicked(GameState.GameLocation location)
	{
		Instance.location[UnityAnalyticsInfo.Keys.LOCATION] = location.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_QUIT_BUTTON_CLICKED, Instance.location);
	}

	public static void OnBonusCoinsAwarded(int levelID, int attempt, int count, bool firstCompletion)
	{
		Instance.bonus[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID+1).ToString ();
		Instance.bonus[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		// count and first_completion are sent as a raw int and bool, unlike level_id and attempt,
		// which are strings.
		Instance.bonus[UnityAnalyticsInfo.Keys.COUNT] = count;
		Instance.bonus[UnityAnalyticsInfo.Keys.FIRST_COMPLETION] = firstCompletion;
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_BONUS_COINS_AWARDED, Instance.bonus);
	}

	public static void OnBonusPowerupAwarded(int levelID, int attempt, string itemName, bool firstCompletion)
	{
		// Bonus powerups use their own dictionary, so powerup_name never appears alongside the
		// bonus coin count. The name is stripped, and null throws before sending.
		Instance.bonuspwr [UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.bonuspwr [UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		Instance.bonuspwr [UnityAnalyticsInfo.Keys.POWERUP_NAME] = Instance.RemoveSpecialCharacters (itemName);
		Instance.bonuspwr [UnityAnalyticsInfo.Keys.FIRST_COMPLETION] = firstCompletion;
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_BONUS_POWERUPS_AWARDED, Instance.bonuspwr);
	}

	public static void OnRetryClicked(int levelID, int attempt)
	{
		// Retry reuses idattempt, writing level_id one higher than levelID and attempt as text.
		Instance.idattempt[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		Instance.idattempt[UnityAnalyticsInfo.Keys.ATTEMPT] = attempt.ToString ();
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_RETRY_BUTTON_CLICKED, Instance.idattempt);
	}

	public static void OnLevelUnlock(int levelID, int inventoryCoins)
	{
		Instance.idamt[UnityAnalyticsInfo.Keys.LEVEL_ID] = (levelID + 1).ToString ();
		// The coins held at unlock time are sent under the count key as an int. level_id is sent
		// one higher than levelID, as in every other event.
		Instance.idamt[UnityAnalyticsInfo.Keys.COUNT] = inventoryCoins;
		Analytics.CustomEvent (UnityAnalyticsInfo.CustomEvents.ON_LEVEL_UNLOCK, Instance.idamt);
	}
}
}
