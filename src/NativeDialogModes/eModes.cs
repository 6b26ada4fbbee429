/*
 * Fixes the two dialog modes at the int values 0 and 1.
 */
using UnityEngine;

namespace NativeDialogModes
{
	// Unity <--> iOS
	public enum eModes:int
	{
		WEBVIEW_DIALOG_MODE              = 0,
		FAST_APP_SWITCH_SHARE_DIALOG     = 1
	}
					
}
