/*
 * Lists the three follower states, fixed at 0, 1 and 2.
 */
using Minotia.Controller;
using Dalvizo;

namespace Dalvizo {
	public enum FollowerState
	{
		Idle	= 0,
		Follow	= 1,
	 	Lead 	= 2
	}
}
