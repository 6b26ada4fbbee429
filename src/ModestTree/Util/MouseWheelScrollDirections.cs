/*
 * Lists scroll wheel directions, with None for no movement.
 */
namespace ModestTree.Util
{
	public enum MouseWheelScrollDirections
	{
	    None,
	    Up,
	    Down
	}
}
