/*
 * Registers the menu scene's controllers, view controllers, services and state with the Zenject
 * container. Each ToSingle<T> binding shares one T instance across all bindings of that type.
 * InventoryController, MenuController and SceneController are therefore each a single object
 * reached through several interfaces, with Initialize run at startup and Tick run every frame.
 */
using Minotia.Controller;
using Minotia.Services;
using MiniJSON;
using P31;
using Dalvizo;
using UnityEngine;
using Zenject;

public class DalvizoMenuInstaller : MonoInstaller
{
	public override void InstallBindings()
	{
		Debug.Log("DalvizoMenuInstaller starting");

        // Controller
        Container.Bind<IInventoryController>().ToSingle<InventoryController>();
        // The IInitializable and ITickable bindings make Zenject call Initialize and Tick on this
        // same InventoryController instance. Without them, its slot setup, Load and the life timer
        // would not run.
        Container.Bind<IInitializable>().ToSingle<InventoryController>();
        Container.Bind<ITickable>().ToSingle<InventoryController>();
        
        Container.Bind<IGameManager>().ToSingle<MenuController>();
        Container.Bind<IInitializable>().ToSingle<MenuController>();
        Container.Bind<IMenuController>().ToSingle<MenuController>();
        Container.Bind<ITickable>().ToSingle<MenuController>();

        Container.Bind<ApplicationController>().ToSingle<ApplicationController>();

        Container.Bind<SceneController>().ToSingle<SceneController>();
        Container.Bind<IInitializable>().ToSingle<SceneController>();
        Container.Bind<ITickable>().ToSingle<SceneController>();

        Container.Bind<BuyCurrencyViewController>().ToSingle<BuyCurrencyViewController>();

        Container.Bind<LoginViewController>().ToSingle<LoginViewController>();

        Container.Bind<LevelSelectViewController>().ToSingle<LevelSelectViewController>();

        Container.Bind<ItemPurchasePopupViewController>().ToSingle<ItemPurchasePopupViewController>();

        Container.Bind<SideMenuViewController>().ToSingle<SideMenuViewController>();

        Container.Bind<LevelInfoViewController>().ToSingle<LevelInfoViewController>();

        Container.Bind<RefillLivesViewController>().ToSingle<RefillLivesViewController>();

        Container.Bind<SplashViewController>().ToSingle<SplashViewController>();

        Container.Bind<MessagesViewController>().ToSingle<MessagesViewController>();

        Container.Bind<LoadingViewController>().ToSingle<LoadingViewController>();

        // Service
        Container.Bind<DalvizoFacebookService>().ToSingle<DalvizoFacebookService>();

        Container.Bind<PlayerLevelDataService>().ToSingle<PlayerLevelDataService>();
        Container.Bind<WebDataService>().ToSingle<WebDataService>();
        // Binding AdsService as IInitializable lets the container run its Initialize at startup,
        // while the next binding lets it be injected directly.
        Container.Bind<IInitializable>().ToSingle<AdsService>();
        Container.Bind<AdsService>().ToSingle<AdsService>();

        // State
        Container.Bind<GameState>().ToSingle<GameState>();

        Debug.Log("DalvizoMenuInstaller completed");
	}
}
