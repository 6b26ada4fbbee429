/*
 * Passes minigame and state changes to the injected model; the static appState instead reads
 * mAppState through the instance Init stores.
 */
using UnityEngine;

public class ApplicationController : MinotiaClass {

	[Zenject.Inject] ApplicationModel model;

	public static ApplicationController instance;

	public AppState mAppState;                // The state we are in.

	public void SetCurrentMinigame(MinigameType minigame){
		model.SetActiveGame (minigame);
	}
	public MinigameType GetCurrentMinigame(){
		return model.ActiveGame;
	}


	public void SetState( AppState _state )
	{
		model.SetState (_state);
	}

	public AppState GetState()
	{
		return model.State;
	}
		

	/// <summary>
	/// Not synced with GetState; needs Init to have run.
	/// </summary>
	public static AppState appState
	{
		get { return instance.mAppState; }
		protected set { instance.mAppState = value; }
	}

	public void Init()
	{
		instance = this;
	}
}
