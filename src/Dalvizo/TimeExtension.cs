using UnityEngine;

namespace Dalvizo
{
	public class TimeExtension : PowerUp 
	{
		public override void Init()
		{
			if (!Succeeded) { return; }

			// we need to add time to the timer in whatever maze generator we're using!
			mazeController.AddTime(duration);
		}
	}
}
