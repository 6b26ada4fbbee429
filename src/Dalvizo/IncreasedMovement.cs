/*
 * On a successful roll, spawns the stomp particle effect at the player, parented so it moves with
 * them, and schedules its despawn after duration.
 */
using UnityEngine;

namespace Dalvizo
{
	public class IncreasedMovement : PowerUp 
	{
		public ParticleSystem stompEffect;

		public float speedBonus = 5f;

		public override void Init()
		{
			if (!Succeeded) { return; }

			if (!!stompEffect)
			{
				// The extra -90 degrees on X tilts the effect relative to the player's facing.
				Transform go = Minotia.Pool.Pool.Spawn(stompEffect.transform, mazeController.GetPlayer().Position, Quaternion.Euler(mazeController.GetPlayer().transform.eulerAngles + new Vector3(-90, 0, 0)), true);
				go.parent = mazeController.GetPlayer().transform;

				Minotia.Pool.Pool.Despawn(go, duration);
			}
		}
	}
}
