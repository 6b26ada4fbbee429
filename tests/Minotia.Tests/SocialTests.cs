/*
 * Drives the whole game by clicks to check Facebook social features: gifts and asks shown in the
 * chat view, claiming a life, answering an ask, an invite that shows no message, and sending a
 * life from a friend's leaderboard row. It also checks that a logout holds across a relaunch. The
 * constructor resets the Facebook state and adds two friends for each test, and Dispose clears it
 * again after the base cleanup.
 */
using System;
using System.Linq;
using Amazon.DynamoDBv2;
using Dalvizo;
using MinotiaHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Minotia.Tests
{
    /// <summary>A Facebook player's messages, a friend's leaderboard row sending a life, and logging out from the map.</summary>
    public class SocialTests : HostTests, IDisposable
    {
        public SocialTests()
        {
            FBStandIn.Reset();
            FBStandIn.Friends.Add(new FBStandIn.User("2001", "Ann Lee"));
            FBStandIn.Friends.Add(new FBStandIn.User("2002", "Bo Chen"));
        }

        /// <summary>
        /// This Dispose hides the base one with new, so it calls the base first and then clears the
        /// Facebook state the test left.
        /// </summary>
        public new void Dispose() { base.Dispose(); FBStandIn.Reset(); }

        /// <summary>A new player signed in with Facebook from the title screen, on the level map.</summary>
        static void SignIn()
        {
            Launch(150);
            Click("HandlePlayFacebookButtonClicked", 200);
        }

        /// <summary>
        /// Adds a pending request addressed to the current Facebook user, so it is waiting when the
        /// player signs in.
        /// </summary>
        static void Request(string id, string from, string data) =>
            FBStandIn.Requests.Add(new FBStandIn.Request { id = id, fromId = from, toId = FBStandIn.UserId, data = data });

        [Fact]
        public void AGiftIsClaimedAsALifeAndAnAskSendsOneBack()
        {
            Request("501", "2001", "send_" + DalvizoFacebookService.OBJECT_ID_LIFE);
            Request("502", "2002", "askfor_" + DalvizoFacebookService.OBJECT_ID_LIFE);
            SignIn();
            Click("HandleChatButtonClicked", 60);
            Assert.Contains("Ann Lee has sent you a life!", Scenes.Show());
            Assert.Contains("Bo Chen needs extra lives!", Scenes.Show());

            var inventory = Resolve<IInventoryController>();
            int lives = inventory.GetLives();
            // Claiming the sent life and closing its dialog adds one life and shows a
            // confirmation, which the second close removes.
            Click("501_Message_Button", 30);
            Click("HandleClose_TextureClicked", 60);
            Assert.Equal(lives + 1, inventory.GetLives());
            Assert.Contains("Life Received!", Scenes.Show());
            Click("HandleClose_TextureClicked", 60);
            Assert.DoesNotContain("Life Received!", Scenes.Show());
            Click("502_Message_Button", 30);
            Click("HandleYes_TextureClicked", 60);
            // Only the reply remains pending: the life request the ask produced, addressed to the
            // asking friend.
            var sent = Assert.Single(FBStandIn.Requests);
            Assert.Equal(("2002", "send_" + DalvizoFacebookService.OBJECT_ID_LIFE), (sent.toId, sent.data));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AnInviteLeavesTheGiftsShownAndIsNoLife()
        {
            Request("501", "2001", "send_" + DalvizoFacebookService.OBJECT_ID_LIFE);
            Request("503", "2002", null);   // an invite carries no data
            SignIn();
            Click("HandleChatButtonClicked", 60);
            Assert.Contains("Ann Lee has sent you a life!", Scenes.Show());
            // The invite from the second friend produces no message, while the gift is still
            // listed.
            Assert.DoesNotContain("Bo Chen", Scenes.Show());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AFriendsLeaderboardRowSendsThatFriendALife()
        {
            Launch(150);
            bool saved = false;
            // Saving level data under the first friend's id before sign-in gives the leaderboard a
            // row for that friend.
            GameState.Instance.context.SaveAsync(new PlayerLevelData("2001", 0, "0_72000"), r => saved = true);
            Game.RunUntil(() => saved, "Ann's score");
            Click("HandlePlayFacebookButtonClicked", 200);
            Click("HandleMazeButtonClicked0", 0);
            UIFriendLeaderboardWidget row = null;
            // Rows appear on later frames, so frames run until one shows the friend's first name.
            Game.RunUntil(() => (row = Object.FindObjectsOfType<UIFriendLeaderboardWidget>().FirstOrDefault(w => w.userName.text == "Ann")) != null, "Ann's row");
            row.transform.Find("SendLifeButtonClicked").gameObject.SendMessage("OnClick");
            Engine.Run(30);
            Assert.Contains("Do you want to send 2001 a life?", Scenes.Show());
            Click("HandleYes_TextureClicked", 30);
            Assert.Equal("2001", Assert.Single(FBStandIn.Requests).toId);
        }

        [Fact]
        public void LoggingOutFromTheMapIsNoFacebookSignInAtTheNextLaunch()
        {
            SignIn();
            Assert.True(FB.IsLoggedIn);
            Click("HandleLogoutButtonClicked", 60);
            Game.Relaunch();
            Scenes.Register();
            Scenes.Start();
            Engine.Run(150);
            Assert.False(FB.IsLoggedIn);
            Assert.NotNull(Showing<Minotia.View.LevelSelectView>());
        }
    }
}
