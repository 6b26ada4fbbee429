/*
 * Installs the bindings for the maze scene. It keeps the same inventory, maze, scene controller,
 * path-finding and service roles as DalvizoInstaller, but uses the UI-prefixed in-game view
 * controllers and binds no menu controller. As there, ToSingle gives one shared instance per
 * concrete type, and the IInitializable and ITickable bindings put instances into start-up and
 * per-frame updates.
 */
using UnityEngine;
using Zenject;
using Dalvizo;

public class DalvizoMazeInstaller : MonoInstaller {

    public DalvizoMazeInstaller()
        : base()
    {
    }

    public override void InstallBindings()
    {
        Debug.Log("DalvizoMazeInstaller starting");
        Container.Bind<IInventoryController>().ToSingle<InventoryController>();
        Container.Bind<Zenject.IInitializable>().ToSingle<InventoryController>();
        Container.Bind<Zenject.ITickable>().ToSingle<InventoryController>();

        Container.Bind<IGameManager>().ToSingle<MazeController>();
        Container.Bind<Zenject.IInitializable>().ToSingle<MazeController>();
        Container.Bind<IMazeController>().ToSingle<MazeController>();
        Container.Bind<Zenject.ITickable>().ToSingle<MazeController>();

        Container.Bind<IPathfindingPath>().ToSingle<PathfindingPath>();

        // Controller
        Container.Bind<Minotia.Controller.SceneController>().ToSingle<Minotia.Controller.SceneController>();
        Container.Bind<Zenject.IInitializable>().ToSingle<Minotia.Controller.SceneController>();
        Container.Bind<Zenject.ITickable>().ToSingle<Minotia.Controller.SceneController>();

        // Views
        Container.Bind<UIGameHudViewController>().ToSingle<UIGameHudViewController>();
        // The in-game HUD is the only view bound here that ticks each frame.
        Container.Bind<Zenject.ITickable>().ToSingle<UIGameHudViewController>();

        Container.Bind<UIPauseViewController>().ToSingle<UIPauseViewController>();

        Container.Bind<UISideMenuViewController>().ToSingle<UISideMenuViewController>();

        Container.Bind<UIGameOverWinViewController>().ToSingle<UIGameOverWinViewController>();

        Container.Bind<UIGameOverOutOfLivesViewController>().ToSingle<UIGameOverOutOfLivesViewController>();

        Container.Bind<UIGameOverOutOfTimeViewController>().ToSingle<UIGameOverOutOfTimeViewController>();

        Container.Bind<UIGameOverRetryViewController>().ToSingle<UIGameOverRetryViewController>();

        Container.Bind<Minotia.Controller.LoadingViewController>().ToSingle<Minotia.Controller.LoadingViewController>();

        // Services
        Container.Bind<Minotia.Services.WebDataService>().ToSingle<Minotia.Services.WebDataService>();
        Container.Bind<Minotia.Services.PlayerLevelDataService>().ToSingle<Minotia.Services.PlayerLevelDataService>();
        Container.Bind<DalvizoFacebookService>().ToSingle<DalvizoFacebookService>();
        // AdsService is initialized at start-up and can also be injected directly.
        Container.Bind<Zenject.IInitializable>().ToSingle<Minotia.Services.AdsService>();
        Container.Bind<Minotia.Services.AdsService>().ToSingle<Minotia.Services.AdsService>();



        // GameState is bound with ToSingle here, not ToSingleGameObject as in DalvizoInstaller, so
        // no game object is created for it by this binding.
        Container.Bind<GameState>().ToSingle<GameState>();


        Debug.Log("DalvizoMazeInstaller completed");
    }
}
