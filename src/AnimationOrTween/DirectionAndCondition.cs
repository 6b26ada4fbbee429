using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Which direction should the tweenable animate?
	/// </summary>

	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1, }

	/// <summary>
	/// Whether the animation should be disabled when it's done playing.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Signs match Direction: -1 goes with Reverse, 1 with Forward, and 0 with neither.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// Whether the tweenable frame should be enabled when this animation begins to play.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}
