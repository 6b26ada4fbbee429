/*
 * Handles pickup of a stone that unlocks its paired gates and joins an orbit of particles around
 * the player. Trigger plays the sound, unlocks gates matching keyGateId, adds a tinted resonance
 * particle to the player's orbiter, attaches a short-lived pickup effect, raises OnCollectedEvent,
 * reports analytics and then runs the base pickup.
 */
using UnityEngine;
using Dalvizo;

namespace Dalvizo {
	public class ResonanceStone : ItemPickup {
		
		public int keyGateId;
		public ParticleSystem pickupEffect;
		public ParticleSystem resonanceEffect;

		[SerializeField]
		private AudioEvent collectSound;

		public event BasicDelegate OnCollectedEvent;

		/// <summary>
		/// Reads and writes the start color of the first ParticleSystem found on this object or its
		/// children.
		/// </summary>
		public void UpdateColor(Color col){
			GetComponentInChildren<ParticleSystem>().startColor=col;
		}

		public Color ResonanceColor(){
			return GetComponentInChildren<ParticleSystem>().startColor;
		}

		public override void Trigger (Player player, IInventoryController ic, IMazeController mc, bool silent = false, bool originalTrigger = true) {

			if (collectSound.clip) {
				collectSound.PlaySfx();
			}

			Color ResonanceColor = Color.white;
			// Every gate whose stoneGatePairId matches is unlocked and the path is recomputed; the
			// color comes from the last match and stays white if none match.
			foreach(Gate g in mazeController.GetGates()){
				if(g.stoneGatePairId==keyGateId){
					ResonanceColor = g.gateColor;
					g.UnlockGate();
					mazeController.CalculatePath(mazeController.GetPlayer().transform.position);
				}
			}

			if (resonanceEffect) {
				// The orbiter is built once per player and sized by the maze's stone count.
				if (player.stoneOrbiter == null) {
					player.stoneOrbiter = new GameObject ("Orbiter", typeof(Orbiter)).GetComponent<Orbiter> ();
					player.stoneOrbiter.transform.parent=player.transform;
					player.stoneOrbiter.transform.localPosition=new Vector3(0f,0.5f,0f);
					player.stoneOrbiter.transform.localRotation=Quaternion.identity;
					player.stoneOrbiter.Initialize(mazeController.GetStones().Count, 0.5f, 80f, 1f);
				}
				ParticleSystem particle = Minotia.Pool.Pool.Spawn<ParticleSystem> (resonanceEffect, transform.position, transform.rotation);
				player.stoneOrbiter.AddOrbiter (particle.transform);
				// Only the first stone of each color is recorded; later ones still orbit.
				if (!player.stonesInPossession.ContainsKey (ResonanceColor)) {
					player.stonesInPossession.Add(ResonanceColor,particle.transform);
				}
				particle.GetComponent<Renderer> ().material.SetColor ("_BaseColor", ResonanceColor);
			}

			if (pickupEffect) {
				ParticleSystem particle = Minotia.Pool.Pool.Spawn<ParticleSystem> (pickupEffect, transform.position, transform.rotation);
				particle.transform.parent=player.transform;
				particle.transform.localPosition = new Vector3 (0f, 0.5f, 0f);
				particle.transform.localRotation = Quaternion.identity;
				Minotia.Pool.Pool.Despawn (particle.transform, 5f);
			}

			if (OnCollectedEvent != null) {
				OnCollectedEvent ();
			}
			AnalyticsManager.OnPickUp (mazeController.GetMazeInfo ().levelId, mazeController.GetMazeAttempts(), this.GetType().ToString(),ResonanceColor);

			base.Trigger (player, ic, mc, false);
		}
	}

}
