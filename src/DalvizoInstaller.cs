/*
 * Registers the game's controllers, view controllers and services with the Zenject container. Each
 * concrete type is bound with ToSingle, so one instance per type is created and shared by every
 * interface it is bound to. Types also bound to IInitializable have Initialize called when the
 * container starts, and those bound to ITickable receive Tick each frame. The maze scene uses its
 * own, smaller installer.
 */
using UnityEngine;
using Zenject;
using Dalvizo;
using Minotia.Controller;
using Minotia.Services;

public class DalvizoInstaller : MonoInstaller {

    public DalvizoInstaller() : base()
    {
    }

    public override void InstallBindings()
    {
        Debug.Log("DalvizoInstaller starting");
        // InventoryController is one shared instance that serves as the inventory interface and
        // also takes part in start-up and per-frame ticking.
        Container.Bind<IInventoryController>().ToSingle<InventoryController>();
        Container.Bind<IInitializable>().ToSingle<InventoryController>();
        Container.Bind<ITickable>().ToSingle<InventoryController>();

        // MazeController fills four roles: game manager, maze controller, and the initialize and
        // tick hooks.
        Container.Bind<IGameManager>().ToSingle<MazeController>();
        Container.Bind<IInitializable>().ToSingle<MazeController>();
        Container.Bind<IMazeController>().ToSingle<MazeController>();
        Container.Bind<ITickable>().ToSingle<MazeController>();

        // MenuController is bound for initialization, for the menu interface and for ticking.
        Container.Bind<IInitializable>().ToSingle<MenuController>();
        Container.Bind<IMenuController>().ToSingle<MenuController>();
        Container.Bind<ITickable>().ToSingle<MenuController>();

        // Bound to its own concrete type only, so it gets no start-up or tick calls from the
        // container.
        Container.Bind<ApplicationController>().ToSingle<ApplicationController>();

        // Controller
        Container.Bind<Minotia.Controller.SceneController>().ToSingle<Minotia.Controller.SceneController>();
        Container.Bind<IInitializable>().ToSingle<Minotia.Controller.SceneController>();
        Container.Bind<ITickable>().ToSingle<Minotia.Controller.SceneController>();

        // Views
        Container.Bind<Minotia.Controller.BuyCurrencyViewController>().ToSingle<Minotia.Controller.BuyCurrencyViewController>();
        Container.Bind<Minotia.Controller.CongratulationsViewController>().ToSingle<Minotia.Controller.CongratulationsViewController>();
        Container.Bind<Minotia.Controller.FailureViewController>().ToSingle<Minotia.Controller.FailureViewController>();
        Container.Bind<Minotia.Controller.QuitterViewController>().ToSingle<Minotia.Controller.QuitterViewController>();
        Container.Bind<Minotia.Controller.ComicViewController>().ToSingle<Minotia.Controller.ComicViewController>();
        Container.Bind<Minotia.Controller.LoginViewController>().ToSingle<Minotia.Controller.LoginViewController>();
        Container.Bind<Minotia.Controller.LevelSelectViewController>().ToSingle<Minotia.Controller.LevelSelectViewController>();
        Container.Bind<Minotia.Controller.ItemPurchasePopupViewController>().ToSingle<Minotia.Controller.ItemPurchasePopupViewController>();
        Container.Bind<Minotia.Controller.SideMenuViewController>().ToSingle<Minotia.Controller.SideMenuViewController>();
        Container.Bind<Minotia.Controller.LevelInfoViewController>().ToSingle<Minotia.Controller.LevelInfoViewController>();
        Container.Bind<Minotia.Controller.RefillLivesViewController>().ToSingle<Minotia.Controller.RefillLivesViewController>();
        Container.Bind<Minotia.Controller.SplashViewController>().ToSingle<Minotia.Controller.SplashViewController>();
        Container.Bind<Minotia.Controller.MessagesViewController>().ToSingle<Minotia.Controller.MessagesViewController>();
        Container.Bind<Minotia.Controller.LoadingViewController>().ToSingle<Minotia.Controller.LoadingViewController>();
        Container.Bind<Minotia.Controller.SettingsViewController>().ToSingle<Minotia.Controller.SettingsViewController>();

        // Unlike most views here, this one is also bound to ITickable and so is updated every
        // frame.
        Container.Bind<Minotia.Controller.CoinsViewController>().ToSingle<Minotia.Controller.CoinsViewController>();
        Container.Bind<ITickable>().ToSingle<Minotia.Controller.CoinsViewController>();
        // The path-finding path object is shared under its interface.
        Container.Bind<IPathfindingPath>().ToSingle<PathfindingPath>();

        Container.Bind<Minotia.Controller.HeadsUpDisplayViewController>().ToSingle<Minotia.Controller.HeadsUpDisplayViewController>();
        // The HUD view ticks every frame as well.
        Container.Bind<ITickable>().ToSingle<Minotia.Controller.HeadsUpDisplayViewController>();
        
        Container.Bind<Minotia.Controller.PauseViewController>().ToSingle<Minotia.Controller.PauseViewController>();
        Container.Bind<Minotia.Controller.GameOverWinViewController>().ToSingle<Minotia.Controller.GameOverWinViewController>();
        Container.Bind<Minotia.Controller.GameOverOutOfLivesViewController>().ToSingle<Minotia.Controller.GameOverOutOfLivesViewController>();
        Container.Bind<Minotia.Controller.GameOverOutOfTimeViewController>().ToSingle<Minotia.Controller.GameOverOutOfTimeViewController>();
        Container.Bind<Minotia.Controller.GameOverRetryViewController>().ToSingle<Minotia.Controller.GameOverRetryViewController>();

        // Services
        Container.Bind<WebDataService>().ToSingle<WebDataService>();
        Container.Bind<PlayerLevelDataService>().ToSingle<PlayerLevelDataService>();
        Container.Bind<DalvizoFacebookService>().ToSingle<DalvizoFacebookService>();

        // AdsService is bound to IInitializable as well as to itself, so it is initialized at
        // start-up and can also be injected by its concrete type.
        Container.Bind<IInitializable>().ToSingle<AdsService>();
        Container.Bind<AdsService>().ToSingle<AdsService>();
        Container.Bind<UnibillService>().ToSingle<UnibillService>();
        
        
        // ToSingleGameObject makes GameState a component on a game object that the container
        // creates, rather than a plain constructed instance.
        Container.Bind<GameState>().ToSingleGameObject();


        Debug.Log("DalvizoInstaller completed");
    }
}
