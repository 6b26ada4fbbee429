/*
 * Lists the nine item effects after None, which is pinned at zero; the rest number upward from 1
 * in declared order.
 */
using Minotia;
using Minotia.Controller;
using UnityEngine;

namespace Dalvizo
{
	public enum ItemEffectType
	{
		None = 0,
		AriadnesString,
		EyeOfPlutus,
		MidasTouch,
		AthenasWay,
		HermesElixir,
		KronosBlessing,
		AphroditesDesire,
		TunnelVision,
		HeightenedSenses,
	}
} // namespace Dalvizo
