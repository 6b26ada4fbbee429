using UnityEngine;

namespace Dalvizo
{
	/// <summary>
	/// Gate state machine driven by the tile's state-change event: DetectPlayer chooses a
	/// Transition state, then ManageColor settles it and updates particles.
	/// </summary>
	public class Gate : MonoBehaviour
	{

		#region Gate State
		
		public enum GateState
		{
			/// <summary>
			/// Gate is locked and closed ie. player needs a key to cross. DEFAULT
			/// </summary>
			Closed, 
			/// <summary>
			/// Gate is locked and closed, however the player is trying to walk through
			/// </summary>
			TransitionToClosed,

			/// <summary>
			/// Gate is locked and has an energy field open, due to player being within close proximity
			/// </summary>
			ExcitedClosed,
			/// <summary>
			/// Gate is locked and has an energy field open, due to player being within close proximity. 
			/// Transitioning to ExcitedClosed
			/// </summary>
			TransitionToExcitedClosed,

			/// <summary>
			/// Gate is unlocked. However, player is not close enough to pass through the gate.
			/// </summary>
			IdleOpened,
			/// <summary>
			/// Gate is unlocked however, player is not close enough to pass through the gate.
			/// Transitioning to IdleOpened
			/// </summary>
			TransitionToIdleOpened,

			/// <summary>
			/// Gate is unlocked. Player is close enough to cross and can cross at any moment.
			/// </summary>
			Open,
			/// <summary>
			/// Gate is unlocked. Player is close enough to cross and can cross at any moment.
			/// Transitioning to Open.
			/// </summary>
			TransitionToOpen,
			/// <summary>
			/// Gate is unlocked and starts as opened
			/// </summary>
			PreIdleOpened,
		}
		#endregion

		
		/// <summary>
		/// Transition states are set by DetectPlayer and replaced by their settled state in
		/// ManageColor.
		/// </summary>
		public GateState CurrentGateState
		{ 
			get;
			protected set; 
		}

		/// <summary>
		/// Locked covers the four closed states; after UnlockGate moves to PreIdleOpened, the gate
		/// stays unlocked.
		/// </summary>
		public bool isLocked
		{ 
			get
			{
				return (CurrentGateState == GateState.Closed 
						|| CurrentGateState == GateState.TransitionToClosed
						|| CurrentGateState == GateState.ExcitedClosed
						|| CurrentGateState == GateState.TransitionToExcitedClosed);
			} 
		}

		public bool isNearPlayer
		{
			get 
			{
				return (CurrentGateState == GateState.Open 
						|| CurrentGateState == GateState.TransitionToOpen 
						|| CurrentGateState == GateState.ExcitedClosed 
						|| CurrentGateState == GateState.TransitionToExcitedClosed);
			} 
		}
		private IMazeController mazeController;
		
		public int stoneGatePairId;
		private PathfindingNode mNode;


		private Animator animator;
		private Tile tile;

		public Color gateColor;

		[SerializeField]
		private AudioEvent openSound;
		[SerializeField]
		private AudioEvent closeSound;
		public float BaseParticleRateOfEmission = 15;
		public float IncreasedParticleRateOfEmission = 40;

		public void Inject(IMazeController mc)
		{ 
			mazeController = mc;
		}

		private void Start()
		{
			animator = GetComponent<Animator> ();
			// Every gate begins closed; only UnlockGate moves it into the opened states.
			if (isLocked)
				CurrentGateState = GateState.Closed;
		}
		
		public void SetTile(Tile t)
		{
			tile = t;
			// DetectPlayer is subscribed before ManageColor, so it sets the transition state that
			// ManageColor then resolves on the same event.
			tile.TileStateChangeEvent += DetectPlayer;
			tile.TileStateChangeEvent += ManageColor;
		}
		
		public void SetColor(Color col)
		{
			gateColor = col;
		}

		/// <summary>
		/// PreIdleOpened is neither locked nor near, and DetectPlayer leaves it unchanged while the
		/// player is away, so no close-up effect plays until the player comes near.
		/// </summary>
		public void UnlockGate()
		{
			CurrentGateState = GateState.PreIdleOpened;
			AnalyticsManager.OnGateUnlock(mazeController.GetMazeInfo().levelId, mazeController.GetMazeAttempts(), gateColor);
		}
		
		public void ManageColor(bool state)
		{		
			Color ps = Color.white;
			
			// Only transition states are handled; settled states return early and leave particle
			// colour unchanged.
			switch (CurrentGateState)
			{ 
			case GateState.TransitionToClosed:
				CurrentGateState = GateState.Closed;
				break;
			case GateState.TransitionToIdleOpened:
				ps = gateColor;
				CurrentGateState = GateState.IdleOpened;
				// Resizes the particles on the player's matching stone, keyed by gate colour: 0.25
				// when idle and 0.75 when open.
				if (mazeController.GetPlayer ().stonesInPossession.ContainsKey (gateColor))
				{
					mazeController.GetPlayer ().stonesInPossession [gateColor].GetComponent<ParticleSystem> ().startSize = 0.25f;
				}
				break;
			case GateState.TransitionToExcitedClosed:
				ps = gateColor;
				CurrentGateState = GateState.ExcitedClosed;

				if (closeSound.clip)
					closeSound.PlaySfx ();
				break;
			case GateState.TransitionToOpen:
				ps = gateColor;
				CurrentGateState = GateState.Open;
				if (mazeController.GetPlayer ().stonesInPossession.ContainsKey (gateColor))
				{
					mazeController.GetPlayer ().stonesInPossession [gateColor].GetComponent<ParticleSystem> ().startSize = 0.75f;
				}

				if (openSound.clip)
					openSound.PlaySfx ();
				break;
			default:
				return;
			}

			ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>(); 
			foreach(ParticleSystem particle in particles)
				particle.startColor = ps;
		}

		public void DetectPlayer(bool state)
		{
			if (isLocked) 
			{
				if (state)
				{
					// A transition is not restarted if the gate is already settled in the target
					// state, so repeated events do not replay sounds.
					if (CurrentGateState != GateState.ExcitedClosed) {
						CurrentGateState = GateState.TransitionToExcitedClosed;
					}
					animator.SetBool ("Active", true);
					animator.SetBool ("Excite", true);
				} 
				else 
				{
					if (CurrentGateState != GateState.Closed)
						CurrentGateState = GateState.TransitionToClosed;
					
					animator.SetBool ("Active", true);
					animator.SetBool ("Excite", false);
				}
			} 
			else 
			{
				if (state) 
				{
					if (CurrentGateState != GateState.Open)
						CurrentGateState = GateState.TransitionToOpen;

					animator.SetBool ("Active", false);
					animator.SetBool ("Excite", false);
				} 
				else 
				{
					if (CurrentGateState != GateState.IdleOpened && CurrentGateState != GateState.PreIdleOpened)
						CurrentGateState = GateState.TransitionToIdleOpened;

					animator.SetBool ("Active", true);
					animator.SetBool ("Excite", false);
				}
			}
		}


		// -- USED END OF ANIMATION EVENTS
		public void EmptyVoid()
		{
		}
	}
}
