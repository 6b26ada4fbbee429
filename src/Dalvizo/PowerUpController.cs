/*
 * Registers with Zenject's initialise and per-tick hooks, but both methods are empty.
 */
using UnityEngine;
using Zenject;

namespace Dalvizo
{
	public class PowerUpController : IPowerUpController, IInitializable, ITickable 
	{
		public void Initialize()
		{

		}
		public void Tick()
		{

		}
	}
}
