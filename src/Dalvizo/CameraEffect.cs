using UnityEngine;

using Zenject;

namespace Dalvizo
{
	/// <summary>
	/// Camera effect. In charge of attaching the maze's environment effect.
	/// </summary>
	public class CameraEffect : MonoBehaviour
	{

		// Set in inspector.
		[SerializeField] private Transform effectParent;

		// Current effect object.
		private Transform activeEffect;
		[Inject] IMazeController mazeController;


		/// <summary>
		/// Start this object.
		/// </summary>
		private void Start ()
		{

			// With no parent set in the inspector, the effect attaches to this object.
			if (!effectParent)
			{
				effectParent = transform;
			}

			// Start with an inactive effect.
			if(activeEffect)
			{
				Minotia.Pool.Pool.Despawn (activeEffect);
			}

			// The maze data may not be loaded yet, so wait for it if needed.
			if(mazeController.GetMazeData() == null)
			{
				// Waits for the maze data load, and the handler unsubscribes itself once it has
				// run.
				mazeController.OnMazeDataLoadedEvent += this.AttachEnvironmentEffect;
			}
			else
			{
				AttachEnvironmentEffect();
			}
		}


		/// <summary>
		/// Attaches environment effect to this object.
		/// </summary>
		public void AttachEnvironmentEffect()
		{
			// Unsubscribing first keeps a later load from attaching a second effect.
			mazeController.OnMazeDataLoadedEvent -= this.AttachEnvironmentEffect;

			if(mazeController.GetMazeData().environmentEffect)
			{
				// Spawned at the origin, then reparented and reset under effectParent.
				activeEffect = Minotia.Pool.Pool.Spawn(mazeController.GetMazeData().environmentEffect.transform, Vector3.zero, Quaternion.identity);

				TransformHelpers.ReparentAndReset(activeEffect, effectParent);
			}
		}
	}
}
