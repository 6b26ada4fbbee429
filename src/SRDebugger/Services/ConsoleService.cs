/*
 * Declares the handler type for IConsoleService.EntryAdded, which receives the console and the new
 * entry.
 */
using CircularBuffer;
using UnityEngine;

namespace SRDebugger.Services
{
	public delegate void ConsoleEntryAddedEventHandler(IConsoleService console, ConsoleEntry entry);
}
