/*
 * Base for power-ups: subclasses override Init and gate their effects on Succeeded, which rolls
 * again on every read.
 */
using UnityEngine;
using Zenject;

namespace Dalvizo
{
	public abstract class PowerUp : LootItem
	{
		[Inject]
		public IMazeController mazeController;

		public string identifier = string.Empty;
		public float duration = 30;

		[Range(0, 100)]
		public int successRate = 100;

		protected static readonly System.Random random = new System.Random();

		public virtual void Init()
		{
			Debug.LogWarning("This function should be overriden.");
		}

		public bool Succeeded
		{
			get
			{
				// Next(1, 100) yields 1 to 99. With successRate 50, a roll passes on 50 of the 99
				// values; 100 always passes and 0 never does.
				int roll = random.Next(1, 100);

                if (roll <= successRate && successRate > 0 || successRate == 100)
				{
					return true;
				}

				return false;
			}
		}
	}
}
