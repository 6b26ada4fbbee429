/*
 * Exercises game services through the test engine: the object pool's delayed despawn, reuse and
 * scene cleanup, a pause view's fade, a Unibill coin purchase, and a cloud save round trip against
 * a local DynamoDB endpoint. It also covers notification scheduling, analytics for a rewarded ad
 * and a Facebook life passed between two accounts. Tests that switch the Facebook user restore it
 * in a finally block, so later tests see the default account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvizo;
using Minotia.Services;
using Minotia.View;
using UnityEngine;
using UnityEngine.Analytics;
using VoxelBusters.NativePlugins;
using Xunit;
using ObjectPool = Minotia.Pool.Pool;

namespace Minotia.Tests
{
    /// <summary>The work the game's files do through the library stand-ins.
    /// An ad answering on later frames, after the game set its state.</summary>
    public class ServiceTests : HostTests
    {
        [Fact]
        public void PoolDespawnsACopyAfterItsDelayAndSpawnsItAgain()
        {
            Fresh.Engine();
            Game.NewAppRun(typeof(ObjectPool));
            var prefab = new GameObject("ChestBurst").transform;

            var burst = ObjectPool.Spawn(prefab, new Vector3(1, 2, 3), Quaternion.identity, true);
            // A delayed despawn leaves the copy active until the delay runs out: it is still
            // active after 85 frames and inactive after 95.
            ObjectPool.Despawn(burst, 3f);
            Engine.Run(85);
            Assert.True(burst.gameObject.activeSelf);
            Engine.Run(10);
            Assert.False(burst.gameObject.activeSelf);

            Assert.NotSame(prefab, burst);
            // The despawned copy waits in the pool, so the next Spawn of the same prefab returns
            // that very object, reactivated and moved to the new position.
            Assert.Same(burst, ObjectPool.Spawn(prefab, Vector3.zero, Quaternion.identity, true));
            Assert.True(burst.gameObject.activeSelf);
            Assert.Equal(Vector3.zero, burst.position);
        }

        [Fact]
        public void PoolCleanupDropsSceneCopiesAndKeepsLastingOnes()
        {
            Fresh.Engine();
            Game.NewAppRun(typeof(ObjectPool));
            Engine.RegisterScene("Next", () => { });
            var prefab = new GameObject("Spark").transform;
            UnityEngine.Object.DontDestroyOnLoad(prefab);
            // The two copies differ in the last Spawn argument, and only the second is despawned
            // into the pool; after Cleanup and a load, the first is destroyed while the second
            // survives and is reused.
            var sceneCopy = ObjectPool.Spawn(prefab, Vector3.zero, Quaternion.identity, true);
            var lasting = ObjectPool.Spawn(prefab, Vector3.zero, Quaternion.identity, false);
            ObjectPool.Despawn(lasting);

            ObjectPool.Cleanup();
            Engine.LoadScene("Next");
            Engine.Frame();

            // Unity's overloaded == reports a destroyed object as null, so equality is tested here
            // rather than Assert.Null.
            Assert.True(sceneCopy == null);
            Assert.True(lasting != null);
            Assert.Same(lasting, ObjectPool.Spawn(prefab, Vector3.zero, Quaternion.identity, false));
        }

        /// <summary>
        /// The view starts inactive, so Show has to activate it; the navigation controller is
        /// returned as well so its back-button flag can be checked.
        /// </summary>
        static PauseView PauseScreen(out MinotiaNavigationController nav)
        {
            Fresh.Engine();
            new GameObject("UI Root").AddComponent<UIRoot>();
            nav = new GameObject("Navigation").AddComponent<MinotiaNavigationController>();
            var go = new GameObject("PauseView");
            go.AddComponent<UIPanel>();
            var view = go.AddComponent<PauseView>();
            go.SetActive(false);
            return view;
        }

        [Fact]
        public void TransitionFadesAViewInAndOutOverItsTween()
        {
            var view = PauseScreen(out var nav);
            var panel = view.GetComponent<UIPanel>();

            // Show starts the fade at alpha 0; after 7 frames alpha is partway, and after 17 it is
            // 1, the view is On and navigation allows the back button.
            view.Show();
            Assert.True(view.gameObject.activeSelf);
            Assert.Equal(0f, panel.alpha);
            Assert.Equal(ViewState.Appearing, view.state);
            Engine.Run(7);
            Assert.InRange(panel.alpha, 0.2f, 0.8f);
            Engine.Run(10);
            Assert.Equal(1f, panel.alpha);
            Assert.Equal(ViewState.On, view.state);
            Assert.True(nav.allowBackButton);

            // Hide runs a fade of the same 17-frame length in reverse and deactivates the object
            // once alpha reaches 0.
            view.Hide();
            Assert.Equal(ViewState.Disappearing, view.state);
            Engine.Run(17);
            Assert.Equal(0f, panel.alpha);
            Assert.Equal(ViewState.Off, view.state);
            Assert.False(view.gameObject.activeSelf);
        }

        [Fact]
        public void TransitionShownAgainMidFadeOutStaysUp()
        {
            var view = PauseScreen(out _);
            view.Show();
            Engine.Run(17);

            // Calling Show five frames into the fade out must cancel the pending deactivation,
            // leaving the view active, On and fully opaque.
            view.Hide();
            Engine.Run(5);
            view.Show();
            Engine.Run(30);

            Assert.True(view.gameObject.activeSelf);
            Assert.Equal(ViewState.On, view.state);
            Assert.Equal(1f, view.GetComponent<UIPanel>().alpha);
        }

        [Fact]
        public void UnibillServiceReadsTheInventoryAndACoinPurchaseIsNotPaid()
        {
            var inventory = Game.Scene().Resolve<IInventoryController>();
            var service = Game.Container.Resolve<UnibillService>();
            var states = new List<UnibillState>();
            service.OnUnibillerServiceReady += states.Add;

            // Initialize reports synchronously: by the time it returns, one SUCCESS has been
            // raised and the purchasable item list is filled.
            service.Initialize();

            Assert.Equal(new[] { UnibillState.SUCCESS }, states);
            Assert.NotEmpty(Unibiller.AllPurchasableItems);

            var alert = Game.View<DalvizoAlertView>();
            var store = Game.View<BuyCurrencyView>();
            // The store gets the inventory resolved above, so the coin counts compared below come
            // from the controller the purchase would change.
            store.inventoryController = inventory;
            var pack = ((ItemList)Resources.Load("Inventory/CoinStore", typeof(ItemList))).itemData[0];
            int coins = inventory.GetCoins();

            store.PurchaseCoins(pack);

            Assert.Equal(coins, inventory.GetCoins());
            Assert.Equal("PURCHASE FAILED!", alert.AlertTitleLabel.text);
        }

        [Fact]
        public void CloudSaveUploadsALevelScoreThatAFriendDownloads()
        {
            // The test stops unless the DynamoDB endpoint is a loopback address, so a
            // misconfigured environment cannot write to real AWS tables.
            string endpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_DYNAMODB");
            Assert.True(endpoint != null && (endpoint.Contains("127.0.0.1") || endpoint.Contains("localhost")),
                "AWS_ENDPOINT_URL_DYNAMODB must point at the local moto_server that .ci/run starts; refusing to reach AWS");
            // A fresh GUID in the ids keeps rows from earlier runs out of the friend query, which
            // must return a single entry.
            string player = "cloud-" + Guid.NewGuid().ToString("N"), friend = player + "-friend";
            bool done = false;
            ApplicationModel app;
            try
            {
                app = Game.Phone(player);
                app.OnMyProgressLoadedEvent += () => done = true;
                Game.Container.Resolve<PlayerLevelDataService>().UpdatePlayerLevelDataScoreWithId(player, 3, 41000);
                Game.RunUntil(() => done, "the upload");

                app = Game.Phone(friend);
                done = false;
                app.OnFriendsProgressLoadedEvent += () => done = true;
                // Hooking GetAllFriendLevelData to the friends-loaded event and then passing the
                // friend list in by hand makes the friend's phone fetch the player's saved row.
                app.OnFriendsLoadedEvent += Game.Container.Resolve<PlayerLevelDataService>().GetAllFriendLevelData;
                app.OnFacebookGetFriendsComplete(new List<FriendData> { new FriendData { id = player, name = "Player" } });
                Game.RunUntil(() => done, "the friends' download");
            }
            finally { FBStandIn.Reset(); FBStandIn.UserId = Game.FacebookUser; }

            var friendData = Assert.Single(app.GetFriendsLevelData());
            Assert.Equal(player, friendData.GetFBID());
            Assert.Equal(41000, friendData.GetScoreForLevel(3));
            Assert.Equal(new KeyValuePair<string, int>(player, 41000), Assert.Single(app.GetLeaderbordLevelData(3)));
        }

        [Fact]
        public void NotificationsScheduleTheReminderAndTheNextDayAndCancelThemAll()
        {
            Fresh.Engine();
            // The same collection is checked after each call, so every assertion sees what the
            // manager has changed.
            var scheduled = NPBinding.NotificationService.ScheduledNotifications;

            NotificationManager.ActivateFirstDay();

            Assert.True(NotificationManager.NotificationsEnabled);
            // There must be exactly one weekly repeat and one single notification more than three
            // hours away, set for 20:00 seven days and one day from today.
            var weekly = scheduled.Single(n => n.Value.RepeatInterval == eNotificationRepeatInterval.WEEK);
            var nextDay = scheduled.Single(n => n.Value.RepeatInterval == eNotificationRepeatInterval.NONE && n.Value.FireDate > DateTime.Now.AddHours(3));
            Assert.Equal(DateTime.Today.AddDays(7).AddHours(20), weekly.Value.FireDate, TimeSpan.FromSeconds(2));
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(20), nextDay.Value.FireDate, TimeSpan.FromSeconds(2));

            // GameLaunched keeps the next-day notification but swaps the weekly one for a new
            // weekly entry under another key.
            NotificationManager.GameLaunched();
            Assert.Contains(nextDay.Key, scheduled.Keys);
            Assert.DoesNotContain(weekly.Key, scheduled.Keys);
            Assert.Single(scheduled.Values, n => n.RepeatInterval == eNotificationRepeatInterval.WEEK);

            NotificationManager.TurnOffNotifications();
            Assert.Empty(scheduled);
            Assert.False(NotificationManager.NotificationsEnabled);
            NotificationManager.GameLaunched();
            Assert.Empty(scheduled);
        }

        [Fact]
        public void AnAdForExtraTimeIsLoggedStartedThenCompletedAtTheContinueOffer()
        {
            var maze = MazeTests.Play(0);
            maze.AddTime(-58f);   // two seconds left
            // Frames run until the out-of-time view appears, up to 300, and the analytics log is
            // then cleared so only the ad's events are compared.
            for (int i = 0; i < 300 && Showing<GameOverOutOfTimeView>() == null; i++) Engine.Frame();
            Analytics.Events.Clear();

            Showing<GameOverOutOfTimeView>().HandleWatchVideoForExtraTime();   // the offer's watch-an-ad button
            Engine.Run(3);

            Assert.Equal(new[] { "OnAdStart {location: CONTINUE_OPTION}", "OnAdCompleted {location: CONTINUE_OPTION}" },
                Analytics.Events.Where(e => e.name.StartsWith("OnAd")).Select(e => e.ToString()));
            Assert.True(maze.IsPlayingGame());
        }

        [Fact]
        public void FacebookLifeAskedOfAFriendComesBackAsASentLife()
        {
            Fresh.Engine();
            // Earlier users and requests are cleared so the single-request assertions below count
            // only what this test sends.
            FBStandIn.Reset();
            string me = Game.FacebookUser;
            FBStandIn.Friends.Add(new FBStandIn.User("2000", "Chloe"));
            var facebook = new DalvizoFacebookService();
            string name = null, error = null;
            List<ItemRequestData> requests = null;
            facebook.OnFBUsernameReceived += n => name = n;
            try
            {
                facebook.Init(() => { }, null);
                facebook.Login("public_profile,email,user_friends");
                facebook.GetAllUserDetails();
                Assert.Equal(FBStandIn.UserName, name);
                Assert.NotNull(facebook.GetFBUserImage());
                // The ask goes from the default user to the added friend; logging in as that
                // friend shows it as an AskFor from the default user.
                facebook.AskForLife();

                facebook.Logout();
                FBStandIn.UserId = "2000";
                facebook.Login();
                facebook.GetItemRequests((e, r) => requests = r);
                var ask = Assert.Single(requests);
                Assert.Equal(ItemRequestType.AskFor, ask.requestType);
                Assert.Equal(me, ask.fromId);
                facebook.SendLife(ask.fromId);

                facebook.Logout();
                FBStandIn.UserId = me;
                facebook.Login();
                facebook.GetItemRequests((e, r) => requests = r);
                var life = Assert.Single(requests);
                Assert.Equal(ItemRequestType.Send, life.requestType);
                Assert.Equal("2000", life.fromId);

                facebook.Logout();
                // Once logged out, GetItemRequests reports a non-empty error and a null list.
                facebook.GetItemRequests((e, r) => { error = e; requests = r; });
                Assert.NotEmpty(error);
                Assert.Null(requests);
            }
            finally { FBStandIn.Reset(); FBStandIn.UserId = me; }
        }
    }
}
