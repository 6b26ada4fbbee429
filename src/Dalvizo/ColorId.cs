/*
 * Assigns fixed integer codes, from Unknown at 0 to RequirementTile at 16, to each colour
 * identifier, so casting an int in that range yields the matching member.
 */
namespace Dalvizo
{
	public enum ColorId
	{
		Unknown				= 0,

		StandardTile 		= 1,
		Start 				= 2,
		End 				= 3,
		Stone 				= 4,
		Gate 				= 5,
		Chest				= 6,
		ArtifactLocation 	= 7,
		RandomPath			= 8,
		AltPath				= 9,
		Unused01			= 10,
		InactiveTile		= 11,
		TimeCapsule			= 12,
		HadesCoin			= 13,
		ThunderboltLocation	= 14,
		BossLocation		= 15,
		RequirementTile		= 16
	}
}
