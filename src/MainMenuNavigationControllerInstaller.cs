/*
 * Registers the menu scene's services with the Zenject container, following the maze installer but
 * with MenuController as the IGameManager. ToSingle shares one instance of each concrete type
 * across all of its contracts. The MenuController reached as IGameManager, IMenuController,
 * IInitializable and ITickable is therefore a single object. The view controllers, data services
 * and GameState are also bound as single shared instances, so every field injected with one of
 * them sees the same state.
 */
using UnityEngine;
using Zenject;
using Dalvizo;
using Minotia.Controller;
using Minotia.Services;

public class MainMenuNavigationControllerInstaller : MonoInstaller
{
	public override void InstallBindings()
	{
		Debug.Log("MainMenuNavigationControllerInstaller starting");
		
		Container.Bind<IInventoryController>().ToSingle<InventoryController>();
		Container.Bind<IInitializable>().ToSingle<InventoryController>();
		Container.Bind<ITickable>().ToSingle<InventoryController>();
		
		Container.Bind<IGameManager>().ToSingle<MenuController>();
		Container.Bind<IInitializable>().ToSingle<MenuController>();
		Container.Bind<IMenuController>().ToSingle<MenuController>();
		Container.Bind<ITickable>().ToSingle<MenuController>();
		
		// ApplicationController is bound only in this installer, as its own concrete type.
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
		Container.Bind<SettingsViewController>().ToSingle<SettingsViewController>();
		Container.Bind<CoinsViewController>().ToSingle<CoinsViewController>();
		// CoinsViewController gets a second contract so that the container ticks the same instance
		// the views inject.
		Container.Bind<ITickable>().ToSingle<CoinsViewController>();
		
		Container.Bind<DalvizoFacebookService>().ToSingle<DalvizoFacebookService>();
		Container.Bind<PlayerLevelDataService>().ToSingle<PlayerLevelDataService>();
		Container.Bind<WebDataService>().ToSingle<WebDataService>();
		
		//state
		Container.Bind<GameState>().ToSingle<GameState>();
		
		Debug.Log("MainMenuNavigationControllerInstaller completed");
	}
}
