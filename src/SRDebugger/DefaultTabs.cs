/*
 * Names the five standard debugger tabs, numbered from 0 in declared order.
 */
using System;
using SRF;
using SRF.Service;
using UnityEngine;

namespace SRDebugger
{
	public enum DefaultTabs
	{
		SystemInformation,
		Options,
		Console,
		Profiler,
		BugReporter
	}
}
