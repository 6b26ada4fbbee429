/*
 * Registers the maze scene's services with the Zenject container so that injected fields elsewhere
 * resolve to shared instances. Each ToSingle call shares one instance of the concrete type across
 * every contract bound to it. InventoryController, MazeController and SceneController are
 * therefore each one object, reached through their own interfaces as well as through
 * IInitializable and ITickable. Zenject uses those two contracts to initialize them once and to
 * tick them every frame. In this scene MazeController is the IGameManager, so game flow calls made
 * through that interface land on the maze logic.
 */
using UnityEngine;
using Zenject;
using Dalvizo;
using Minotia.Controller;
using Minotia.Services;

public class GameMenuNavigationControllerInstaller : MonoInstaller
{
	public override void InstallBindings()
	{
		Debug.Log("DalvizoMazeInstaller starting");
		
		// The three contracts for InventoryController resolve to one instance. Dropping the
		// IInitializable or ITickable binding would stop Zenject from calling its start-up or
		// per-frame hook.
		Container.Bind<IInventoryController>().ToSingle<InventoryController>();
		Container.Bind<IInitializable>().ToSingle<InventoryController>();
		Container.Bind<ITickable>().ToSingle<InventoryController>();
		
		Container.Bind<IGameManager>().ToSingle<MazeController>();
		Container.Bind<IInitializable>().ToSingle<MazeController>();
		Container.Bind<IMazeController>().ToSingle<MazeController>();
		Container.Bind<ITickable>().ToSingle<MazeController>();
		
		Container.Bind<IPathfindingPath>().ToSingle<PathfindingPath>();
		
		Container.Bind<SceneController>().ToSingle<SceneController>();
		Container.Bind<IInitializable>().ToSingle<SceneController>();
		Container.Bind<ITickable>().ToSingle<SceneController>();
		
		//controllers
		Container.Bind<HeadsUpDisplayViewController>().ToSingle<HeadsUpDisplayViewController>();
		// Among the view controllers, only the HUD and coins controllers are also registered as
		// ITickable, so only they receive per-frame ticks from the container.
		Container.Bind<ITickable>().ToSingle<HeadsUpDisplayViewController>();
		
		Container.Bind<PauseViewController>().ToSingle<PauseViewController>();
		Container.Bind<SideMenuViewController>().ToSingle<SideMenuViewController>();
		
		Container.Bind<GameOverWinViewController>().ToSingle<GameOverWinViewController>();
		Container.Bind<GameOverOutOfLivesViewController>().ToSingle<GameOverOutOfLivesViewController>();
		Container.Bind<GameOverOutOfTimeViewController>().ToSingle<GameOverOutOfTimeViewController>();
		Container.Bind<GameOverRetryViewController>().ToSingle<GameOverRetryViewController>();
		
		Container.Bind<LoadingViewController>().ToSingle<LoadingViewController>();
		
		//services
		Container.Bind<WebDataService>().ToSingle<WebDataService>();
		Container.Bind<PlayerLevelDataService>().ToSingle<PlayerLevelDataService>();
		
		//other shit
		Container.Bind<DalvizoFacebookService>().ToSingle<DalvizoFacebookService>();
		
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
		Container.Bind<ITickable>().ToSingle<CoinsViewController>();
		
		//state
		Container.Bind<GameState>().ToSingle<GameState>();
		
		Debug.Log("DalvizoMazeInstaller completed");
	}
}
