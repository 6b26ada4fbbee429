/*
 * Tests the game's saves, inventory, lives timer, notifications and rating prompt through real
 * scene wiring, using the Game helper below. Game.Scene builds a scene like the game's, runs its
 * first frame and stores the scene container in Game.Container, which Game.View and later resolves
 * depend on, so Scene must come first. A relaunch quits, resets the engine and reloads on the same
 * PlayerPrefs file, so a value that survives one was read back from storage. Game.Away ages the
 * saved life stamp to stand for time spent with the app closed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Dalvizo;
using Minotia.Services;
using Minotia.Social;
using Minotia.View;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;
using Zenject;

namespace Minotia.Tests
{
    /// <summary>The game's own helpers at work in its saves, inventory and rating request.
    /// The low-lives reminder when the lives are full; the notification permission kept across launches.</summary>
    public class GameTests
    {
        [Fact]
        public void LevelScoresAreSavedAndReadBackOnTheNextLaunch()
        {
            // Game.Scene() without relaunch starts from Fresh.Engine, so these are the first
            // scores in an empty save.
            var app = Game.Scene().Resolve<ApplicationModel>();
            app.SaveMyPlayerLevelData(3, 41000);
            app.SaveMyPlayerLevelData(4, 38000);

            // The new container reads the prefs written when the previous run quit, not objects
            // kept in memory.
            app = Game.Scene(relaunch: true).Resolve<ApplicationModel>();

            Assert.Equal(41000, app.GetMyLevelData().GetScoreForLevel(3));
            Assert.Equal(38000, app.GetMyLevelData().GetScoreForLevel(4));
            // Level 5 was never saved and reads -1; the last completed level is 4, the highest
            // saved.
            Assert.Equal(-1, app.GetMyLevelData().GetScoreForLevel(5));
            Assert.Equal(4, app.GetMyLevelData().GetLastCompletedLevel());
        }

        [Fact]
        public void OnlyABetterScoreReplacesALevelsBest()
        {
            var cloud = Game.Scene().Resolve<PlayerLevelDataService>();
            // Game.Container was set by the Scene call just above, so these resolve from that same
            // scene.
            var app = Game.Container.Resolve<ApplicationModel>();
            var facebook = Game.Container.Resolve<DalvizoFacebookService>();

            cloud.UpdatePlayerLevelDataScoreWithId(facebook.LocalId, 3, 41000);
            // 30000 is lower than the stored 41000, so the best stays 41000, as the next assert
            // checks.
            cloud.UpdatePlayerLevelDataScoreWithId(facebook.LocalId, 3, 30000);
            Assert.Equal(41000, app.GetMyLevelData().GetScoreForLevel(3));
            cloud.UpdatePlayerLevelDataScoreWithId(facebook.LocalId, 3, 45000);

            app = Game.Scene(relaunch: true).Resolve<ApplicationModel>();
            Assert.Equal(45000, app.GetMyLevelData().GetScoreForLevel(3));
        }

        [Fact]
        public void VectorAndColourHelpersChangeTheCallersValue()
        {
            var v = new Vector3(1.4f, 2.6f, 0f);
            // Rounds in place: (1.4, 2.6, 0) becomes (1, 3, 0).
            v.RoundToInt();
            Assert.Equal(new Vector3(1f, 3f, 0f), v);
            // A quarter turn about X takes (1, 3, 0) to (1, 0, 3); Y then gives (3, 0, -1) and Z
            // gives (0, 3, -1), each within 0.01.
            v.RotateX(Mathf.PI / 2);
            Assert.True(v.Approximately(new Vector3(1f, 0f, 3f), 0.01f));
            v.RotateY(Mathf.PI / 2);
            Assert.True(v.Approximately(new Vector3(3f, 0f, -1f), 0.01f));
            v.RotateZ(Mathf.PI / 2);
            Assert.True(v.Approximately(new Vector3(0f, 3f, -1f), 0.01f));
            var c = new Color(0.25f, 0.5f, 1f, 0.75f);
            // RGB becomes 1 minus each channel (0.25 to 0.75, 0.5 stays, 1 to 0); alpha 0.75 is
            // kept.
            c.Invert();
            Assert.Equal(new Color(0.75f, 0.5f, 0f, 0.75f), c);
        }

        [Fact]
        public void InventoryBuysAndUsesItemsWithCoinsAndKeepsThem()
        {
            var inventory = Game.Scene().Resolve<IInventoryController>();
            Assert.Equal(500, inventory.GetCoins());
            Assert.Equal(InventoryController.MAX_LIVES, inventory.GetLives());
            var elixir = inventory.GetHermesElixirData();

            inventory.PurchaseItem(elixir, 2);
            inventory.RemoveItem(elixir);
            inventory.AddItem(inventory.GetCoinData(), 20);

            // The asserts show that two purchases cost 2 × price and yield 2 × amount elixirs,
            // that RemoveItem takes one, and that 20 coins are then added.
            int left = 500 - 2 * elixir.price + 20;
            Assert.Equal(2 * elixir.amount - 1, inventory.GetHermesElixirCount());
            Assert.Equal(left, inventory.GetCoins());
            inventory = Game.Scene(relaunch: true).Resolve<IInventoryController>();
            Assert.Equal(2 * elixir.amount - 1, inventory.GetHermesElixirCount());
            Assert.Equal(left, inventory.GetCoins());
        }

        [Fact]
        public void BuyingWithTooFewCoinsLeavesCoinsAndCountAndOpensTheCoinStore()
        {
            var inventory = Game.Scene().Resolve<IInventoryController>();
            // View injects from Game.Container, so it must follow the Scene call;
            // inventoryController is also set directly.
            var popup = Game.View<ItemPurchasePopupView>();
            popup.inventoryController = inventory;
            bool toStore = false;
            popup.BuyButtonClickedEvent += () => { };
            popup.CoinButtonClickedEvent += () => toStore = true;
            var elixir = inventory.GetHermesElixirData();
            popup.SetItemData(elixir);
            // One coin short of the price, so the buy must not go through.
            inventory.SetCoins(elixir.price - 1);

            popup.HandleBuyButtonClicked();

            Assert.True(toStore);
            Assert.Equal(elixir.price - 1, inventory.GetCoins());
            Assert.Equal(0, inventory.GetHermesElixirCount());
        }

        [Fact]
        public void LivesComeBackOnePerHalfHourUpToFiveAndLowLivesScheduleAReminder()
        {
            var inventory = Game.Scene().Resolve<IInventoryController>();
            // Notifications are switched on so that losing lives schedules the reminder checked
            // below.
            NotificationManager.TurnOnNotifications();
            for (int i = 0; i < 3; i++) inventory.RemoveLife();
            // One frame runs the inventory update so the lives count and cooldown are current.
            Engine.Frame();
            Assert.Equal(2, inventory.GetLives());
            Assert.InRange(inventory.GetHeartCooldown(), 29.9f, 30f);
            var reminder = Assert.Single(NPBinding.NotificationService.ScheduledNotifications.Values,
                n => n.RepeatInterval == eNotificationRepeatInterval.NONE);
            // Three missing lives at 30 minutes each put the one-off reminder 90 minutes out, with
            // 5 seconds' slack.
            Assert.Equal(DateTime.Now.AddMinutes(90), reminder.FireDate, TimeSpan.FromSeconds(5));

            // 65 minutes away restores two lives (2 to 4) and leaves 25 minutes of the next half
            // hour on the cooldown.
            Game.Away(TimeSpan.FromMinutes(65));
            inventory = Game.Scene(relaunch: true).Resolve<IInventoryController>();
            Engine.Frame();
            Assert.Equal(4, inventory.GetLives());
            Assert.InRange(inventory.GetHeartCooldown(), 24.9f, 25.1f);

            // Ten hours would be twenty lives' worth, but the count stops at MAX_LIVES.
            Game.Away(TimeSpan.FromHours(10));
            inventory = Game.Scene(relaunch: true).Resolve<IInventoryController>();
            Engine.Frame();
            Assert.Equal(InventoryController.MAX_LIVES, inventory.GetLives());
        }

        [Fact]
        public void NotificationsOnStayOnAfterARelaunchWhichSchedulesTheWeeklyReminderAgain()
        {
            Game.Scene();
            NotificationManager.TurnOnNotifications();

            Game.Scene(relaunch: true);

            Assert.True(NotificationManager.NotificationsEnabled);
            // Exactly one weekly reminder after the relaunch: it is scheduled again, not lost and
            // not doubled.
            Assert.Single(NPBinding.NotificationService.ScheduledNotifications.Values, n => n.RepeatInterval == eNotificationRepeatInterval.WEEK);
        }

        class CountingRatingService : IRatingService
        {
            /// <summary>
            /// Static because every scene load builds a new service, and the count must span all 13
            /// starts; it is zeroed before the loop.
            /// </summary>
            public static int requests;
            public void RequestRating() { requests++; }
        }

        class RatingInstaller : MonoInstaller
        {
            public override void InstallBindings() { Container.Bind<IRatingService>().ToSingle<CountingRatingService>(); }
        }

        [Fact]
        public void RatingIsAskedOnTheFifthStartAndEveryFourthAfter()
        {
            // Fresh only once; each start then relaunches on the same prefs so the start count
            // carries over. Relaunch clears the installer list, so RatingInstaller alone binds
            // IRatingService.
            Fresh.Engine();
            Engine.RegisterScene("Rating", () =>
            {
                var root = new GameObject("SceneRoot");
                root.AddComponent<SceneCompositionRoot>();
                root.AddComponent<RatingInstaller>();
                new GameObject("RequestRating").AddComponent<RequestRating>();
            });
            CountingRatingService.requests = 0;
            var asked = new List<int>();
            for (int start = 1; start <= 13; start++)
            {
                Game.Relaunch();
                int before = CountingRatingService.requests;
                Engine.LoadScene("Rating");
                Engine.Frame();
                // A start counts as asking if the counter rose during its scene's first frame.
                if (CountingRatingService.requests > before) asked.Add(start);
            }

            // Asked on the fifth start and every fourth after: 5, 9, 13.
            Assert.Equal(new[] { 5, 9, 13 }, asked);
            // Read from the last start's RequestRating, so its count of 3 must have carried over
            // the relaunches.
            Assert.Equal(3, UnityEngine.Object.FindObjectOfType<RequestRating>().ratingsRequested);
        }
    }

    /// <summary>Scenes wired as the game wires them, app relaunches, and waits.</summary>
    static class Game
    {
        /// <summary>
        /// Read once when Game is first used; Phone later changes FBStandIn.UserId but not this.
        /// </summary>
        public static readonly string FacebookUser = FBStandIn.UserId;
        public static DiContainer Container;

        /// <summary>A scene as the menu and maze scenes are wired (project OverridenFrameworkInstaller,
        /// scene DalvizoInstaller, the music player), after its first frame ran the initialisers.
        /// relaunch: the app quit and started again on the same saved data.</summary>
        public static DiContainer Scene(bool relaunch = false)
        {
            // Both paths clear the project installer list, so the framework installer is added
            // back each time.
            if (relaunch) Relaunch(); else Fresh.Engine();
            ProjectCompositionRoot.InstallerTypes.Add(typeof(OverridenFrameworkInstaller));
            Engine.RegisterScene("Game", () =>
            {
                var root = new GameObject("SceneRoot");
                root.AddComponent<SceneCompositionRoot>();
                root.AddComponent<DalvizoInstaller>();
                new GameObject("MusicDispenser").AddComponent<MusicDispenser>();
            });
            Engine.LoadScene("Game");
            Engine.Frame();
            // After the first frame the installers have run and the root's container is ready.
            return Container = UnityEngine.Object.FindObjectOfType<SceneCompositionRoot>().Container;
        }

        /// <summary>Quits (saving PlayerPrefs) and starts anew on the saved prefs.</summary>
        public static void Relaunch()
        {
            // Kept because Reset is followed by setting the path again, so the new run reads the
            // same prefs file.
            string prefs = Engine.PlayerPrefsPath;
            // Quit comes before Reset so the prefs are written out first.
            Engine.Quit();
            Engine.Reset();
            Engine.Quiet = true;
            Engine.PlayerPrefsPath = prefs;
            ProjectCompositionRoot.InstallerTypes.Clear();
        }

        /// <summary>The clock moved on while the app was closed: the life timer's stamp is that much older.</summary>
        public static void Away(TimeSpan time)
        {
            // With no stamp saved, now is used. The stamp goes back through text, so its
            // fractional seconds are dropped.
            var last = DateTime.Parse(PlayerPrefs.GetString("LAST_LIFE", DateTime.Now.ToString()));
            PlayerPrefs.SetString("LAST_LIFE", last.Subtract(time).ToString());
        }

        /// <summary>Static state back to what a new run of the app starts with.</summary>
        public static void NewAppRun(Type type)
        {
            // Each static field that is neither const nor readonly goes back to its default: zero
            // (or a zeroed struct) for value types, null for the rest.
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        }

        /// <summary>A view object as a scene holds it: its serialised parts filled in, injected.</summary>
        public static T View<T>() where T : MonoBehaviour
        {
            // Placeholders are filled before injection so the view's serialised parts exist when
            // it is injected.
            var view = new GameObject(typeof(T).Name).AddComponent<T>();
            Engine.FillPlaceholders(view.gameObject);
            Container.Inject(view);
            return view;
        }

        /// <summary>A new install signed in to Facebook as id, as LoginViewController's login success does.</summary>
        public static ApplicationModel Phone(string id)
        {
            var app = Scene().Resolve<ApplicationModel>();
            var facebook = Container.Resolve<DalvizoFacebookService>();
            // Set before Init and Login so the login reports this id.
            FBStandIn.UserId = id;
            facebook.Init(() => { }, null);
            facebook.Login("public_profile,email,user_friends");
            GameState.GetNewCredentials();
            GameState.AddFacebookTokenToCognito();
            app.User.LoginType = UserLoginType.Facebook;
            app.UpdateFBIDOnData(id);
            return app;
        }

        public static void RunUntil(Func<bool> done, string what)
        {
            // A 30-second wall-clock limit. Each pass runs a frame and sleeps 5 ms, so work off
            // the main thread can finish; on timeout the assert names what was awaited.
            var end = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Engine.Frame();
                Thread.Sleep(5);
            }
        }
    }
}
