/*
 * Lists a view's two settled states and the two transitions between them.
 */
namespace Minotia.View
{
	public enum ViewState
	{
		Off,
		On,
		Appearing,
		Disappearing
	}
}
