// The start: does the Unity player's part. Builds the root objects each scene file held, with the
// inspector values the code needs and the button, tween and template bindings, and reads the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Dalvizo;
using Minotia.View;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace MinotiaHost
{
    public static class Scenes
    {
        public const string Init = "00 - Init", Menu = "01 - Menu", Maze = "02 - Maze";
        const int UILayer = 9;

        /// <summary>Registers the scene builders and the project installers; points DynamoDB at the local server unless set.</summary>
        public static void Register()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_DYNAMODB")))
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_DYNAMODB", "http://127.0.0.1:5123");
            ProjectCompositionRoot.InstallerTypes.Clear();
            ProjectCompositionRoot.InstallerTypes.Add(typeof(OverridenFrameworkInstaller));
            Engine.RegisterScene(Init, BuildInit);
            Engine.RegisterScene(Menu, () => BuildGame(false));
            Engine.RegisterScene(Maze, () => BuildGame(true));
        }

        /// <summary>Loads the first scene, as the player does at launch.</summary>
        public static void Start() => Engine.LoadScene(Init);

        static void BuildInit()
        {
            new GameObject("SceneCompositionRoot").AddComponent<SceneCompositionRoot>();
            new GameObject("LoadScene").AddComponent<LoadScene>().sceneToLoad = new SceneLoader { scene = Menu };
        }

        static void BuildGame(bool maze)
        {
            var rootGo = new GameObject("SceneCompositionRoot");
            rootGo.AddComponent<SceneCompositionRoot>().Installers = new MonoInstaller[] { rootGo.AddComponent<DalvizoInstaller>() };
            var music = new GameObject("MusicDispenser").AddComponent<MusicDispenser>();   // kept across scenes: the first one stays
            foreach (var f in Fields(typeof(MusicDispenser)).Where(f => f.FieldType == typeof(AudioClip)))
                f.SetValue(music, AudioClip.Create(f.Name, 120 * 44100, 1, 44100, false));   // its tracks and sounds (blank, two minutes)

            // The UI stands far off the maze: the physics step ignores layers.
            var ui = new GameObject("UI Root");
            ui.transform.position = new Vector3(100000f, 0f, 0f);
            ui.AddComponent<UIRoot>();
            var uiCamera = Child(ui, "Camera").AddComponent<Camera>();
            uiCamera.orthographic = true;
            uiCamera.cullingMask = 1 << UILayer;
            Child(ui, "Joystick").AddComponent<CNJoystick>();

            var alert = Child(ui, "DalvizoAlertView");
            alert.AddComponent<UIPanel>().alpha = 0f;
            var fade = alert.AddComponent<TweenAlpha>();
            fade.from = 0f; fade.to = 1f; fade.enabled = false;
            var alertView = alert.AddComponent<DalvizoAlertView>();
            fade.onFinished.Add(new EventDelegate(() => alertView.ResetAll(fade)));
            BindButtons(alertView);
            alertView.transform.Find("HandleQuitButtonClicked").gameObject.SetActive(false);   // shown when a popup offers it
            foreach (var b in new[] { alertView.Close_Texture, alertView.Yes_Texture, alertView.No_Texture, alertView.Next_Texture })
                Child(b.gameObject, "Label").AddComponent<UILabel>();   // the button's caption, which the alert sets

            // PrepareUIScreens hides the views held as MinotiaView; the scene kept the others off, but the coin counter,
            // which fades by alpha.
            var nav = Child(ui, "MainMenuNavigationController").AddComponent<MainMenuNavigationController>();
            nav.buttonClickSound.clip = new AudioClip { name = "ButtonClick" };   // played by every button (blank art)
            var atlas = Child(ui, "Atlas").AddComponent<UIAtlas>();
            nav.loadingView = View<LoadingView>(nav);
            Set(nav.loadingView, "poses", Enumerable.Range(0, 9).Select(i => Child(nav.loadingView.gameObject, "Pose" + i).AddComponent<ModularTools.Pose>()).ToArray());
            nav.splashView = View<SplashView>(nav);
            nav.loginView = View<LoginView>(nav);
            nav.levelSelectView = LevelMap(nav);
            nav.levelInfoView = GoalIcons(Leaderboard(View<LevelInfoView>(nav)), atlas);
            Popup(nav.levelInfoView, "infoPopup", "HandleCloseInfoButtonClicked");
            Set(nav.levelInfoView, "starTextures", Stars(nav.levelInfoView.gameObject));
            foreach (var slot in new[] { "left:Left", "middle:Medium", "right:Right" }.Select(s => s.Split(':')))
            {   // Each item slot: its object holds the slot button, which is the frame sprite.
                var item = Child(nav.levelInfoView.gameObject, slot[0] + "ItemObject");
                var button = nav.levelInfoView.transform.Find("Handle" + slot[1] + "Item_TextureClicked");
                button.SetParent(item.transform, false);
                Set(nav.levelInfoView, slot[0] + "ItemObject", item);
                Set(nav.levelInfoView, slot[0] + "FrameTexture", button.gameObject.AddComponent<UISprite>());
            }
            nav.buyCurrencyView = Store(View<BuyCurrencyView>(nav));
            nav.itemPurchasePopupView = PurchasePopup(View<ItemPurchasePopupView>(nav));
            nav.refillLivesView = View<RefillLivesView>(nav);
            nav.messagesView = Messages(View<MessagesView>(nav));
            nav.sideMenuView = View<SideMenuView>(nav);
            Popup(nav.sideMenuView, "buttonPanel", "HandleSoundFXButtonClicked", "HandleMusicButtonClicked", "HandleInfoButtonClicked", "HandleMoreButtonClicked", "HandleTouchBlockButtonClicked");
            Popup(nav.sideMenuView, "howToPlayPopup", "HandleCloseInfoButtonClicked");
            nav.sideMenuView.transform.Find("HandleMenuButtonClicked").gameObject.AddComponent<UIShake>();
            nav.coinsView = View<CoinsView>(nav);
            nav.coinsView.GetComponent<UIPanel>().alpha = 0f;
            Set(nav.coinsView, "alphaTween", nav.coinsView.GetComponent<TweenAlpha>());
            nav.coinsView.coinsButton.gameObject.AddComponent<UIShake>();
            var pulse = Child(nav.coinsView.gameObject, "scaleTween").AddComponent<TweenScale>();   // the coin icon's pulse held its highlight circle
            Set(nav.coinsView, "scaleTween", pulse);
            Child(pulse.gameObject, "Highlight").AddComponent<CircleHighlightSettings>().gameObject.SetActive(false);
            nav.settingsView = View<SettingsView>(nav, false);
            Popup(nav.settingsView, "aboutPopup", "CloseAboutButtonClicked");
            nav.headsUpDisplayView = Hud(View<HeadsUpDisplayView>(nav, false));
            nav.pauseView = View<PauseView>(nav, false);
            foreach (var (texture, button) in new[] { ("quitTexture", "HandleQuitButtonPushed"), ("playTexture", "HandleResumeButtonPushed") })
                Set(nav.pauseView, texture, nav.pauseView.transform.Find(button).gameObject.AddComponent<UITexture>());   // the QUIT and PLAY buttons' own textures, which a first QUIT swaps
            nav.gameOverWinView = Leaderboard(View<GameOverWinView>(nav, false));
            nav.gameOverRetryView = Leaderboard(View<GameOverRetryView>(nav, false));
            nav.gameOverOutOfTimeView = View<GameOverOutOfTimeView>(nav, false);
            nav.gameOverOutOfTimeView.adsButtonObject = Button(nav.gameOverOutOfTimeView, nameof(GameOverOutOfTimeView.HandleWatchVideoForExtraTime)).gameObject;
            nav.gameOverOutOfLivesView = View<GameOverOutOfLivesView>(nav, false);
            nav.congratulationsView = View<CongratulationsView>(nav, false);
            nav.failureView = View<FailureView>(nav, false);
            nav.quitterView = View<QuitterView>(nav, false);
            nav.comicView = View<ComicView>(nav, false);
            nav.comicView.comicPages = Enumerable.Range(1, 3).Select(i => (Texture)new Texture2D { name = "ComicPage" + i }).ToArray();   // the story before the first level (blank art)
            Layers.SetLayerRecursively(ui, UILayer);

            if (maze) BuildMaze();
        }

        /// <summary>The maze's own roots: the player (no gravity: it runs on the maze's plane), the follower,
        /// the main camera that follows the player, and the line renderer CalculatePath draws on.</summary>
        static void BuildMaze()
        {
            var player = new GameObject("Player");
            player.AddComponent<SphereCollider>().radius = 0.25f;
            player.AddComponent<Rigidbody>().useGravity = false;
            player.AddComponent<Player>();
            new GameObject("Follower").AddComponent<Follower>();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>().orthographic = true;
            camera.AddComponent<IsometricCameraFollow>().target = player.transform;
            new GameObject("Path").AddComponent<LineRenderer>();
        }

        // ---- views and their bindings ----

        static T View<T>(Component nav, bool active = true) where T : MonoBehaviour
        {
            var go = Child(nav.gameObject, typeof(T).Name);
            go.SetActive(active);
            go.AddComponent<UIPanel>();
            var fade = go.AddComponent<TweenAlpha>();   // the view's fade, which PrepareUIScreens resets
            fade.from = 0f; fade.to = 1f; fade.enabled = false;
            var view = go.AddComponent<T>();
            BindButtons(view);
            return view;
        }

        /// <summary>Binds each button method of the view (…Clicked/Pushed/Pressed, no parameters) to a button named after it:
        /// the view's UIButton field(s) of that name when it has them, else a new child button.</summary>
        static void BindButtons(MonoBehaviour view)
        {
            var fields = Fields(view.GetType()).Where(f => f.FieldType == typeof(UIButton)).ToList();
            for (var t = view.GetType(); t != typeof(MinotiaView) && t != typeof(MinotiaBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (m.GetParameters().Length > 0 || !Regex.IsMatch(m.Name, "(Clicked|Pushed|Pressed)$")) continue;
                    string key = Regex.Replace(m.Name, "^Handle|(Clicked|Pushed|Pressed)$", "");
                    var same = fields.Where(f => string.Equals(f.Name, key, StringComparison.OrdinalIgnoreCase)).ToList();
                    if (same.Count == 0) same = fields.Where(f => key.EndsWith(f.Name, StringComparison.OrdinalIgnoreCase) || f.Name.EndsWith(key, StringComparison.OrdinalIgnoreCase)).Take(1).ToList();
                    var button = Button(view, m.Name);
                    foreach (var f in same) f.SetValue(view, button);
                }
        }

        /// <summary>A new child button, named after the view method it calls.</summary>
        static UIButton Button(MonoBehaviour view, string method)
        {
            var button = Child(view.gameObject, method).AddComponent<UIButton>();
            button.gameObject.AddComponent<BoxCollider>();
            button.onClick.Add(new EventDelegate(view, method));
            return button;
        }

        /// <summary>A part of the view that starts hidden (alpha 0; a TweenAlpha field gets a panel with its fade),
        /// holding the view's buttons that act inside it.</summary>
        static void Popup(MonoBehaviour view, string field, params string[] buttons)
        {
            var go = Child(view.gameObject, field);
            var type = Fields(view.GetType()).First(f => f.Name == field).FieldType;
            var rect = (UIRect)go.AddComponent(typeof(UIRect).IsAssignableFrom(type) ? type : typeof(UIPanel));
            rect.alpha = 0f;
            if (type == typeof(TweenAlpha))
            {
                var fade = go.AddComponent<TweenAlpha>();
                fade.from = 0f; fade.to = 1f; fade.enabled = false;
            }
            Set(view, field, go.GetComponent(type));
            foreach (var b in buttons) view.transform.Find(b).SetParent(go.transform, false);
        }

        /// <summary>A template object (the scene's prefab reference), inactive, that is also the button (see Bind).</summary>
        static GameObject Template<T>(GameObject parent, string name, MonoBehaviour target, string method, params string[] args) where T : Component
        {
            var go = Child(parent, name);
            go.SetActive(false);
            go.AddComponent<T>();
            Bind(go, target, method, args);
            return go;
        }

        /// <summary>Makes the object a button whose click calls target.method with values read off the copy (see Call).</summary>
        static void Bind(GameObject go, MonoBehaviour target, string method, params string[] args)
        {
            go.AddComponent<BoxCollider>();
            var call = go.AddComponent<Call>();
            call.target = target; call.method = method; call.args = args;
            go.AddComponent<UIButton>().onClick.Add(new EventDelegate(call, nameof(Call.Fire)));
        }

        static LevelSelectView LevelMap(Component nav)
        {
            var view = View<LevelSelectView>(nav);
            var scroll = Child(view.gameObject, "Scroll View");
            scroll.AddComponent<UIPanel>();
            scroll.AddComponent<UIScrollView>();
            scroll.AddComponent<SpringPanel>().enabled = false;
            var map = Child(scroll, "Map");
            map.AddComponent<UIDragScrollView>();
            Set(view, "scrollObject", map.AddComponent<UIWidget>());
            var nodes = Child(map, "LevelNodeRoot").AddComponent<LevelNodeRoot>();
            Set(view, "levelNodeRoot", nodes);
            var button = Template<UIMazeButton>(nodes.gameObject, "HandleMazeButtonClicked", view, nameof(LevelSelectView.HandleMazeButtonClicked), "UIMazeButton.MazeDetails");
            Set(button.GetComponent<UIMazeButton>(), "starTextures", Stars(button));
            // its friend markers, each the friend's picture, off until a friend is at that level
            Set(button.GetComponent<UIMazeButton>(), "friendIndicators", Enumerable.Range(1, 4).Select(i =>
            {
                var marker = Child(button, "Friend" + i);
                marker.SetActive(false);
                return marker.AddComponent<UITexture>().transform;
            }).ToArray());
            nodes.levelButtonPrefab = button.transform;
            view.mazeButtonPrefab = button.GetComponent<UIMazeButton>();
            // A node the scene held; the map makes its own nodes from the maze list at start.
            var node = Child(nodes.gameObject, "Node");
            node.AddComponent<UIWidget>();
            nodes.firstLevelNode = node.AddComponent<LevelNode>();
            nodes.firstLevelNode.levelNodeRoot = nodes;
            nodes.firstLevelNode.mazeButton = view.mazeButtonPrefab;
            return view;
        }

        /// <summary>Three star sprites; the view shows as many as the level's rating.</summary>
        static UISprite[] Stars(GameObject parent) => Enumerable.Range(1, 3).Select(i =>
        {
            var star = Child(parent, "Star" + i).AddComponent<UISprite>();
            star.spriteName = "Star";
            return star;
        }).ToArray();

        /// <summary>The popup shows and hides its buy (with coins, and a second one with money), ad and OK (use) buttons, and sets
        /// the OK button's caption; the wait button closes it, keeping the item for later.</summary>
        static ItemPurchasePopupView PurchasePopup(ItemPurchasePopupView view)
        {
            var use = view.transform.Find(nameof(ItemPurchasePopupView.HandleUseButtonClicked));
            Child(use.gameObject, "Label").AddComponent<UILabel>();
            Set(view, "okayButton", use.GetComponent<UIButton>());
            Set(view, "waitButton", Button(view, nameof(ItemPurchasePopupView.Hide)));
            Set(view, "purchaseWithCoinsButton", view.transform.Find(nameof(ItemPurchasePopupView.HandleBuyButtonClicked)).gameObject.AddComponent<UIWidget>());
            Set(view, "purchaseWithMoneyButton", Button(view, nameof(ItemPurchasePopupView.HandleBuyButtonClicked)).gameObject.AddComponent<UIWidget>());
            Set(view, "purchaseWithAdButton", view.transform.Find(nameof(ItemPurchasePopupView.HandleAdButtonClicked)).gameObject.AddComponent<UIWidget>());
            return view;
        }

        static T Leaderboard<T>(T view) where T : MonoBehaviour
        {
            var board = Child(view.gameObject, "Leaderboard").AddComponent<UIFriendsLeaderboardController>();
            board.gameObject.AddComponent<UIPanel>();
            Child(board.gameObject, "Grid").AddComponent<UIGrid>();
            var row = Child(board.gameObject, "Friend_Container");
            row.SetActive(false);
            row.AddComponent<UIFriendLeaderboardWidget>();
            Bind(Child(row, "SendLifeButtonClicked"), view, "SendLifeButtonClicked", "UIFriendLeaderboardWidget.UserId");
            var image = Child(row, "userImage");
            image.AddComponent<UITexture>();
            row.GetComponent<UIFriendLeaderboardWidget>().userImage = image.AddComponent<UIFacebookUserImageWidget>();
            board.fbFriendWidgetPrefab = row.GetComponent<UIFriendLeaderboardWidget>();
            Set(view, "leaderboardController", board);
            return view;
        }

        static readonly string[] Goals = { "goalStaticArtefacts", "goalTeleportingArtefact", "goalExitInTime", "goalExitInTime_TimeCapsule", "goalStaticArtefacts_TimeCapsule", "goalDefeatBoss" };

        /// <summary>The goal sprite names level info shows on its icon, whose size it takes from the atlas.</summary>
        static LevelInfoView GoalIcons(LevelInfoView view, UIAtlas atlas)
        {
            foreach (var goal in Goals)
            {
                Set(view, goal, "Goal_" + goal);
                atlas.spriteList.Add(new UISpriteData { name = "Goal_" + goal, width = 128, height = 128 });
            }
            var icon = Child(view.gameObject, "gameTypeIcon").AddComponent<UISprite>();
            icon.atlas = atlas;
            Set(view, "gameTypeIcon", icon);
            return view;
        }

        static BuyCurrencyView Store(BuyCurrencyView view)
        {
            Set(view, "iapItemList", Resources.Load("Inventory/CoinStore", typeof(ItemList)));
            Set(view, "grid", Child(view.gameObject, "Grid").AddComponent<UIGrid>());
            Set(view, "currencyButtonPrefab", Template<UICurrencyButton>(view.gameObject, "HandleItemButtonClicked", view, nameof(BuyCurrencyView.HandleItemButtonClicked), "UICurrencyButton.CurrentItemData", "UICurrencyButton.PurchasePrice").GetComponent<UICurrencyButton>());
            return view;
        }

        static MessagesView Messages(MessagesView view)
        {
            Set(view, "facebookMessageGrid", Child(view.gameObject, "Grid").AddComponent<UIGrid>());
            Set(view, "facebookMessagePrefab", Template<UIFacebookMessageButton>(view.gameObject, "HandleMessageButtonPressed", view, nameof(MessagesView.HandleMessageButtonPressed), "UIFacebookMessageButton").GetComponent<UIFacebookMessageButton>());
            return view;
        }

        /// <summary>The HUD's goal display ends in InstructionsFinished, its bonus display (shown when activated) in AwardBonus.</summary>
        static HeadsUpDisplayView Hud(HeadsUpDisplayView view)
        {
            var goal = Child(view.gameObject, "goalTween");
            goal.AddComponent<UIWidget>();
            var goalTween = goal.AddComponent<TweenAlpha>();
            goalTween.from = 1f; goalTween.to = 0f; goalTween.enabled = false;
            goalTween.onFinished.Add(new EventDelegate(view, nameof(HeadsUpDisplayView.InstructionsFinished)));
            Set(view, "goalTween", goalTween);
            var bonus = Child(view.gameObject, "bonusContainer");
            bonus.SetActive(false);
            Set(view, "bonusContainer", bonus.AddComponent<UIWidget>());
            bonus.AddComponent<TweenScale>().onFinished.Add(new EventDelegate(view, nameof(HeadsUpDisplayView.AwardBonus)));
            var slots = new[] { "itemOne", "itemTwo", "itemThree", "itemFour", "itemFive" };
            for (int i = 0; i < slots.Length; i++)
            {   // each item slot held its icon (the first three the view sets) with its highlight circle, off until a tutorial points at it
                var widget = Child(view.gameObject, slots[i] + "Widget").AddComponent<UIWidget>();
                Set(view, slots[i] + "Widget", widget);
                var icon = Child(widget.gameObject, "Icon").AddComponent<UISprite>();
                icon.width = icon.height = 96;
                if (i < 3) Set(view, slots[i] + "Texture", icon);
                Child(icon.gameObject, "Highlight").AddComponent<CircleHighlightSettings>().gameObject.SetActive(false);
            }
            return view;
        }

        // ---- helpers ----

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)) yield return f;
        }

        /// <summary>Sets an inspector field (public or [SerializeField]) by name.</summary>
        static void Set(object target, string field, object value) => Fields(target.GetType()).First(f => f.Name == field && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))).SetValue(target, value);

        // ---- the screen, read and clicked ----

        static float Alpha(Transform t)
        {
            float a = 1f;
            for (; t != null; t = t.parent) foreach (var r in t.GetComponents<UIRect>()) a *= r.alpha;
            return a;
        }

        static bool Visible(Component c) => c && c.gameObject.activeInHierarchy && Alpha(c.transform) > 0.01f;

        /// <summary>The clips heard now: playing, at a volume above 0.</summary>
        public static string[] Playing() => Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.volume > 0f).Select(s => s.clip.name).ToArray();

        /// <summary>The screen as text: the sounds playing, each visible view (and the alert), then its visible labels,
        /// buttons and named sprites and textures.</summary>
        public static string Show()
        {
            var sb = new StringBuilder("[" + Application.loadedLevelName + "]\n");
            var sounds = Playing();
            if (sounds.Length > 0) sb.Append("playing: ").Append(string.Join(", ", sounds)).Append('\n');
            var views = Object.FindObjectsOfType<MinotiaView>().Cast<MonoBehaviour>().Concat(Object.FindObjectsOfType<AlertView>()).Where(Visible);
            foreach (var view in views)
            {
                sb.Append(view.GetType().Name).Append('\n');
                Walk(view.transform, sb);
            }
            return sb.ToString();
        }

        static void Walk(Transform t, StringBuilder sb)
        {
            foreach (Transform c in t)
            {
                if (!c.gameObject.activeInHierarchy || Alpha(c) <= 0.01f || c.GetComponent<MinotiaView>() || c.GetComponent<AlertView>()) continue;
                var label = c.GetComponent<UILabel>();
                if (label && label.text.Length > 0) sb.Append("  ").Append(c.name).Append(": \"").Append(label.text.Replace("\n", " / ")).Append("\"\n");
                var button = c.GetComponent<UIButton>();
                if (button && button.isEnabled && button.onClick.Any(d => d.methodName != "PlayClickSound")) sb.Append("  [").Append(c.name).Append("]\n");
                var sprite = c.GetComponent<UISprite>();
                var art = sprite ? sprite.spriteName : c.GetComponent<UITexture>() is { mainTexture: { } texture } ? texture.name : "";
                if (!button && art.Length > 0) sb.Append("  ").Append(c.name).Append(" <").Append(art).Append(">\n");
                Walk(c, sb);
            }
        }

        /// <summary>Clicks (NGUI's OnClick message) the visible, enabled button of that object name that lies on top: in the
        /// alert, else in a popup off the navigation stack, else in the view highest on the stack. False when there is none.</summary>
        public static bool Click(string name)
        {
            var nav = Object.FindObjectOfType<MinotiaNavigationController>();
            var stack = nav ? (List<MinotiaView>)Fields(nav.GetType()).First(f => f.Name == "navigationStack").GetValue(nav) : null;
            var button = Object.FindObjectsOfType<UIButton>().Where(b => b.name == name && b.isEnabled && Visible(b))
                .OrderByDescending(b => Layer(b, stack)).FirstOrDefault();
            if (!button) return false;
            button.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            return true;
        }

        static int Layer(UIButton b, List<MinotiaView> stack)
        {
            if (b.GetComponentInParent<AlertView>()) return int.MaxValue;
            int i = stack?.IndexOf(b.GetComponentInParent<MinotiaView>()) ?? -1;
            return i < 0 ? int.MaxValue - 1 : i;
        }

        /// <summary>Holds the on-screen joystick at (x, y); (0, 0) lets go.</summary>
        public static void Stick(float x, float y)
        {
            var stick = Object.FindObjectOfType<CNJoystick>();
            if (!stick) return;
            if (x == 0f && y == 0f) stick.Release(); else stick.Hold(new Vector2(x, y));
        }
    }

    /// <summary>A parameterised click binding as NGUI kept it in a scene file: calls target.method with
    /// values read off this object's components or its parents' ("Type" or "Type.Member").</summary>
    public class Call : MonoBehaviour
    {
        public MonoBehaviour target;
        public string method;
        public string[] args;

        public void Fire()
        {
            var values = args.Select(a =>
            {
                var p = a.Split('.');
                object c = GetComponentsInParent<Component>(true).First(x => x.GetType().Name == p[0]);
                if (p.Length < 2) return c;
                var type = c.GetType();
                return type.GetProperty(p[1]) is PropertyInfo pi ? pi.GetValue(c) : type.GetField(p[1]).GetValue(c);
            }).ToArray();
            target.GetType().GetMethod(method).Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
        }
    }
}
