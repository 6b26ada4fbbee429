/*
 * Declares a console log contract that exposes entries, error, warning and info counts, an
 * entry-added event and a counter reset.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace SRDebugger.Services
{
    public interface IConsoleService
    {
        event ConsoleEntryAddedEventHandler EntryAdded;

        int ErrorCount { get; }

        int WarningCount { get; }

        int InfoCount { get; }

        IList<ConsoleEntry> Entries { get; }

        void ResetCounters();
    }
}
