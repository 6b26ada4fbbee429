using Dalvizo;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Minotia.View
{
	// single choice request
	public delegate void ActionSingleChoiceRequestDelegate(string arg1,
	                                                       string arg2,
	                                                       Action arg3,
	                                                       string arg4);

	// double choice request
	public delegate void ActionDoubleChoiceRequestDelegate(string arg1,
	                                                       string arg2,
	                                                       Action arg3,
	                                                       Action arg4,
	                                                       string arg5,
	                                                       string arg6);

	// maze details
	public delegate void MazeDetailsDelegate(MazeDetailsVO vo);

	// selection warning
	public delegate void ItemSelectionDelegate(ItemData item);
}
