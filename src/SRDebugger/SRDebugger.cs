/*
 * Declares the callback signature for visibility changes, which passes the new visibility.
 */
namespace SRDebugger
{
	public delegate void VisibilityChangedDelegate(bool isVisible);
}
