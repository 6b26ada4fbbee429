/*
 * Lists item request kinds: AskFor at 0, Send at 1, Unknown at 2.
 */
using Minotia;
using Dalvizo;
using UnityEngine;

namespace Minotia
{
	public enum ItemRequestType
	{
		AskFor	= 0,
		Send	= 1,
		Unknown	= 2
	}
   
}
