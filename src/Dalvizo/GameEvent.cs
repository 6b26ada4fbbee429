/*
 * Numbers five game events from LEVEL_START at 0 to LEVEL_COMPLETE at 4.
 */
namespace Dalvizo
{
	public enum GameEvent
	{
		LEVEL_START 	= 0,
		ITEM_PICKUP 	= 1,
		ITEM_AVAILABLE 	= 2,
		LEVEL_INFO 		= 3,
		LEVEL_COMPLETE 	= 4
	}
}
