/*
 * Declares the control's result callback, which passes the entered numbers and whether entry was
 * cancelled.
 */
using System.Collections.Generic;

namespace SRDebugger.UI.Controls
{
    using UnityEngine;

	public delegate void PinEntryControlCallback(IList<int> result, bool didCancel);
}
